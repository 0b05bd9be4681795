/*
 * Holds app-wide static state and helpers: a settable hook for running an action on some context,
 * a first-letter capitalizer, and the screen size with a Resized event. Screen.Height and Width
 * are set from outside; OnResize raises Resized with whatever values are stored at that moment, so
 * they must be updated before it is called.
 */
using System;
using System.Collections.Generic;

namespace PhoneGapSharpCore
{
    public static class TaskContext
    {
        public static Action<Action> RunOnContext { get; set; }
    }

    public static class Capitalize
    {
        public static string With(this string s)
        {
            // Null or empty input is returned as is. Otherwise only the first character is
            // upper-cased, so "name" becomes "Name".
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            return s[0].ToString().ToUpper() + s.Remove(0, 1);

        }

        /// <summary>
        /// () => this.Property のプロパティ名
        /// </summary>
        public static string With<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            // The lambda body must be a member access such as () => this.Title; any other body
            // makes the cast throw.
            return With(((System.Linq.Expressions.MemberExpression)propertyExpression.Body).Member.Name);
        }
    }

    public class ResizeEnvetArgs : EventArgs
    {
        public ResizeEnvetArgs(double height, double width)
        {
            this.Height = height;
            this.Width = width;
        }

        public double Height { get; private set; }

        public double Width { get; private set; }
    }

    public static class Screen
    {
        public static double Height { get; set; }

        public static double Width { get; set; }

        public static event EventHandler<ResizeEnvetArgs> Resized;

        internal static void OnResize()
        {
            if (Resized != null)
            {
                // The sender is null because the event is static.
                Resized(null, new ResizeEnvetArgs(Height, Width));
            }
        }
    }
}
