/*
 * Writes messages and exceptions to System.Diagnostics.Trace, flushing after each write. The
 * level-filtered overloads write only when every bit of the given level is also set in LogerLevel,
 * which is fixed at Error. Those overloads, and Write(Exception), swallow any exception thrown by
 * the trace listeners.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    public static class Loger
    {
        public static void WriteLine(string message, LogerLevel level)
        {
            if ((LogerLevel & level) == level)
            {
                try
                {
                    System.Diagnostics.Trace.WriteLine(message);
                    System.Diagnostics.Trace.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        public static void Write(Exception ex)
        {
            try
            {
                System.Diagnostics.Trace.Write(ex);
                System.Diagnostics.Trace.Flush();
            }
            catch (Exception)
            {
            }
        }

        public static void Write(string message, LogerLevel level)
        {
            if ((LogerLevel & level) == level)
            {
                try
                {
                    System.Diagnostics.Trace.Write(message);
                    System.Diagnostics.Trace.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A fixed filter. Which levels besides Error pass depends on the bit values of the
        /// LogerLevel members.
        /// </summary>
        public static LogerLevel LogerLevel
        {
            get
            {
                return LogerLevel.Error;
            }
        }

        /// <summary>
        /// Not filtered by level and not wrapped in try/catch, so listener exceptions propagate. A
        /// null ex throws NullReferenceException.
        /// </summary>
        public static void WriteLine(Exception ex, bool needStack, string remarkText)
        {
            if (String.IsNullOrEmpty(remarkText))
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(remarkText + ": " + ex.Message);
            }
            if (needStack)
            {
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
            System.Diagnostics.Trace.Flush();
        }
    }
}
