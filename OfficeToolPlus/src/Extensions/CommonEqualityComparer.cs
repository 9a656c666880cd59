/*
 * Compares items by a key taken from each one. Two items are equal when their keys are equal under
 * the key type's default comparer, and the hash comes from the same key so hash-based sets stay
 * consistent.
 */
using System;
using System.Collections.Generic;

namespace OfficeToolPlus.Extensions
{
    public class CommonEqualityComparer<T, V> : IEqualityComparer<T>
    {
        private readonly Func<T, V> keySelector;

        public CommonEqualityComparer(Func<T, V> keySelector)
        {
            this.keySelector = keySelector;
        }

        public bool Equals(T x, T y)
        {
            return EqualityComparer<V>.Default.Equals(keySelector.Invoke(x), keySelector.Invoke(y));
        }

        public int GetHashCode(T obj)
        {
            return EqualityComparer<V>.Default.GetHashCode(keySelector.Invoke(obj));
        }
    }
}
