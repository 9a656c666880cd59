/*
 * Keeps command switches and their parameters in one static dictionary shared by every instance.
 * Constructing with reset true empties it, while instances built with false see what earlier ones
 * added.
 */
using System.Collections.Generic;

namespace OfficeToolPlus.Functions
{
    public class CommandLine
    {
        private static readonly Dictionary<string, string> dictionary = new();
        
        public CommandLine(bool reset)
        {
            if (reset) { dictionary.Clear(); }
        }

        public void AddCommand(string command, string commandParameter)
        {
            // Dictionary.Add throws ArgumentException if the same command is added twice.
            dictionary.Add(command, commandParameter);
        }

        public Dictionary<string, string>.KeyCollection GetKeys()
        {
            return dictionary.Keys;
        }

        public string GetValue(string key)
        {
            // A missing key gives an empty string, not null.
            if (dictionary.TryGetValue(key, out var str)) { return str; }
            else { return string.Empty; }
        }
    }
}
