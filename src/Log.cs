/*
 * Wraps a BepInEx ManualLogSource so that every message is prefixed with the calling source file's
 * name and line, which the compiler fills in through caller-info attributes. Init must run before
 * any logging call, because each wrapper uses the stored source directly.
 */
using BepInEx.Logging;
using System.IO;
using System.Runtime.CompilerServices;

namespace FensaNia
{
    internal static class Log
    {
        /// <summary>
        /// This is null until Init assigns it, so a log call made earlier throws a
        /// NullReferenceException.
        /// </summary>
        private static ManualLogSource _logSource;

        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        private static string Format(object data, string file, int line)
        {
            var filename = Path.GetFileName(file);
            return $"[{filename}:{line}] {data}";
        }

        /// <summary>
        /// Callers pass only data. Passing file or line explicitly replaces the caller's location
        /// in the prefix.
        /// </summary>
        internal static void Debug(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogDebug(Format(data, file, line));

        internal static void Error(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogError(Format(data, file, line));

        internal static void Fatal(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogFatal(Format(data, file, line));

        internal static void Info(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogInfo(Format(data, file, line));

        internal static void Message(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogMessage(Format(data, file, line));

        internal static void Warning(object data, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
            => _logSource.LogWarning(Format(data, file, line));
    }
}
