/*
 * Animates progress bars. Setting the attached Value runs a short eased animation of the bar's own
 * Value toward the new number, and SetPercent does the same with a duration the caller chooses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace OfficeToolPlus.Extensions
{
    public static class ProgressBarExtension
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(double), typeof(ProgressBarExtension), new PropertyMetadata(0.0, Changing));

        /// <summary>
        /// 获取滚动条值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetValue(DependencyObject obj)
        {
            return (double)obj.GetValue(ValueProperty);
        }

        /// <summary>
        /// 设置滚动条值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetValue(DependencyObject obj, double value)
        {
            obj.SetValue(ValueProperty, value);
        }

        /// <summary>
        /// 值更改时,添加动画
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void Changing(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null)
            {
                // The bar reaches the new value in 300 ms and slows down over the last 60 percent
                // of that time. Compose starts from any animation still running, so quick updates
                // glide instead of jumping, and targets that are not a ProgressBar are ignored.
                var doubleAnimation = new DoubleAnimation((double)e.NewValue, TimeSpan.FromMilliseconds(300))
                {
                    AccelerationRatio = 0,
                    DecelerationRatio = 0.6
                };
                (d as ProgressBar)?.BeginAnimation(RangeBase.ValueProperty, doubleAnimation, HandoffBehavior.Compose);
            }
        }

        public static void SetPercent(this ProgressBar progressBar, double percentage, Duration duration)
        {
            var animation = new DoubleAnimation(percentage, duration);
            // The default handoff replaces any running animation, and after it ends the animation
            // keeps holding its final value over the bar's base Value.
            progressBar.BeginAnimation(RangeBase.ValueProperty, animation);
        }
    }
}
