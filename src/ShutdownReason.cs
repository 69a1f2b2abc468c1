/*
 * Classifies shutdown reasons for the crash handler, formats them for logs, and carries them in
 * the event arguments the handler raises.
 */
using System;

namespace Lantedor.Media.Common
{
    public static class ShutdownReasonExtensions
    {
        /// <summary>
        /// Refresh, Destroyed and HardwareDecodingDriverFailure are the only non-fatal reasons; any
        /// other value counts as fatal.
        /// </summary>
        public static bool IsFatal(this ShutdownReason reason)
        {
            switch (reason)
            {
                case ShutdownReason.Refresh:
                case ShutdownReason.Destroyed:
                case ShutdownReason.HardwareDecodingDriverFailure:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Unlike IsFatal, this does not list HardwareDecodingDriverFailure, so that reason is
        /// non-fatal yet still makes the process unusable.
        /// </summary>
        public static bool MakesProcessUnusable(this ShutdownReason reason)
        {
            switch (reason)
            {
                case ShutdownReason.Refresh:
                case ShutdownReason.Destroyed:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Example: ThreadFreeze with details "x" gives "[ThreadFreeze, x]", while null or empty
        /// details give just "ThreadFreeze".
        /// </summary>
        public static string ToStringWithDetails(this ShutdownReason reason, string optionalDetails)
        {
            if (!string.IsNullOrEmpty(optionalDetails))
            {
                return $"[{reason}, {optionalDetails}]";
            }

            return reason.ToString();
        }

        /// <summary>
        /// Only ThreadFreeze is a timeout, and for it the crash handler requests a dump through a
        /// different overload.
        /// </summary>
        public static bool IsTimeout(this ShutdownReason reason)
        {
            switch (reason)
            {
                case ShutdownReason.ThreadFreeze:
                    return true;
                default:
                    return false;
            }
        }
    }

    public class ShutdownEventArgs : EventArgs
    {
        internal ShutdownEventArgs(Exception exception, ShutdownReason reason)
        {
            Exception = exception;
            Reason = reason;
        }

        public Exception Exception { get; }
        public ShutdownReason Reason { get; }
    }
}
