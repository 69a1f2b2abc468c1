// Stand-in for the Lantedor core assembly (argument guards, export marker, event raising),
// which can't be had here. Only the members this library calls.
using System;

namespace Lantedor
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void NotNull(object value, string name)
        {
            ArgumentNotNull(value, name);
        }

        public static void ArgumentNotNegative(int value, string name)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(name, value, "The value must not be negative.");
            }
        }

        public static void ArgumentNotNullOrEmptyString(string value, string name)
        {
            ArgumentNotNull(value, name);
            if (value.Length == 0)
            {
                throw new ArgumentException("The string must not be empty.", name);
            }
        }
    }

    /// <summary>
    /// Marks a type as exported to other processes; it carries no behaviour.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NetExportAttribute : Attribute
    {
    }

    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Invokes the handler when it has subscribers.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
