// Stand-ins for small helpers of Lantedor.Utils, Lantedor.Patterns and the Utilities assembly,
// which can't be had here. Only the members this library calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Lantedor.Utils
{
    public static class LogFormatExtensions
    {
        public static string ToLogTime(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 250 ms, 12.5 s, or hours:minutes:seconds from one minute on.
        /// </summary>
        public static string ToLogSpan(this TimeSpan span)
        {
            if (span.TotalSeconds < 1)
            {
                return span.TotalMilliseconds.ToString("0", CultureInfo.InvariantCulture) + " ms";
            }

            if (span.TotalMinutes < 1)
            {
                return span.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture) + " s";
            }

            return ((int)span.TotalHours).ToString(CultureInfo.InvariantCulture) + span.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture);
        }
    }
}

namespace Lantedor.Patterns
{
    public static class EnumerableExtras
    {
        public static bool Contains<T>(IEnumerable<T> sequence, T value)
        {
            return sequence.Contains(value);
        }
    }
}

namespace Utilities
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The full name with generic arguments written out, e.g. System.Func&lt;System.Int32&gt;.
        /// </summary>
        public static string GetFriendlyTypeFullName(this Type type)
        {
            var name = type.FullName ?? type.Name;
            if (!type.IsGenericType)
            {
                return name;
            }

            name = type.GetGenericTypeDefinition().FullName;
            return name.Substring(0, name.IndexOf('`')) + "<" +
                   type.GetGenericArguments().Select(GetFriendlyTypeFullName).StringJoin(", ") + ">";
        }
    }

    public static class StringEnumerableExtensions
    {
        public static string StringJoin(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
