/*
 * Keeps a text log in memory. Each WriteLine joins its values with spaces, adds a millisecond
 * timestamp in front and appends a newline, until Clear empties the log.
 */
using System;

namespace Invent
{
    public static class SysLog
    {
        public static string Log { get; private set; } = "";

        public static void WriteLine(params string[] values)
        {
            var str = $"[Invent][{DateTime.Now:HH:mm:ss.fff}] {String.Join(" ", values)}";
            Log += str + '\n';
        }

        public static void Clear()
        {
            Log = "";
        }
    }
}
