/*
 * Sends log messages to Unity's console only while running in the editor and while a global switch
 * is on, with optional color tagging and a way to join a sequence into one line. Every logging
 * path checks enableDebug and Application.isEditor first, then forwards to UnityEngine.Debug. The
 * shorter enumerable overloads fill in defaults and hand off to a four-argument form, which builds
 * its text in one shared StringBuilder. The static constructor finds the editor's console-clearing
 * method by reflection, but only in the editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace alviRa.Unity
{
    public static class Debug
    {
        /// <summary>
        /// Assigned only in the editor and stays null in a player, which is why ClearLog checks
        /// isEditor again before invoking it.
        /// </summary>
        private static readonly MethodInfo clearConsole;
        private const string defaultSeparator = ", ";
        /// <summary>
        /// One buffer reused by every enumerable call; LogEnumerableInternal resets it at the start
        /// of each use instead of allocating a new one.
        /// </summary>
        private static readonly StringBuilder stringBuilder;

        /// <summary>
        /// Read by every Log method; it has no effect on ClearLog or OutputLog.
        /// </summary>
        public static bool enableDebug { get; set; } = true;

        static Debug()
        {
            stringBuilder = new StringBuilder();

            // The UnityEditor assembly is not available outside the editor, so the lookup is
            // skipped there.
            if (!Application.isEditor)
            {
                return;
            }

            // Resolved once through an assembly-qualified type name and cached for every later
            // ClearLog call.
            clearConsole = Type.GetType("UnityEditor.LogEntries,UnityEditor.dll").GetMethod("Clear", BindingFlags.Public | BindingFlags.Static);
        }

        public static void OutputLog(string path, string log)
        {
            // Replaces any existing file at path and runs whether or not logging is enabled or the
            // editor is running.
            File.WriteAllText(path, log);
        }

        public static void ClearLog()
        {
            if (Application.isEditor)
            {
                // Clear is static, so both the target and the argument array are null.
                clearConsole.Invoke(null, null);
            }
        }

        public static void Log(object message)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            UnityEngine.Debug.Log(message);
        }

        public static void Log(object message, Color color)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            // The color overloads call ToString on the message directly, so a null message throws
            // NullReferenceException here.
            UnityEngine.Debug.Log(RichtextUtility.AddColorTag(message.ToString(), color));
        }

        public static void LogWarning(object message)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarning(object message, Color color)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            UnityEngine.Debug.LogWarning(RichtextUtility.AddColorTag(message.ToString(), color));
        }

        public static void LogError(object message)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(object message, Color color)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            UnityEngine.Debug.LogError(RichtextUtility.AddColorTag(message.ToString(), color));
        }

        public static void LogEnumerable<T>(IEnumerable<T> enumerable)
        {
            // The identity selector passes each element through unchanged, so
            // StringBuilder.Append(object) formats it with its own ToString.
            LogEnumerable(enumerable, element => element, defaultSeparator);
        }

        public static void LogEnumerable<T>(IEnumerable<T> enumerable, string separator)
        {
            LogEnumerable(enumerable, element => element, separator);
        }

        public static void LogEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction)
        {
            LogEnumerable(enumerable, logFunction, defaultSeparator);
        }

        public static void LogEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction, string separator)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            var result = LogEnumerableInternal(enumerable, logFunction, separator);

            // Nothing is logged when the joined text is empty, as for an empty sequence.
            if (result == string.Empty)
            {
                return;
            }

            UnityEngine.Debug.Log(result);
        }

        public static void LogWarningEnumerable<T>(IEnumerable<T> enumerable)
        {
            LogWarningEnumerable(enumerable, element => element, defaultSeparator);
        }

        public static void LogWarningEnumerable<T>(IEnumerable<T> enumerable, string separator)
        {
            LogWarningEnumerable(enumerable, element => element, separator);
        }

        public static void LogWarningEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction)
        {
            LogWarningEnumerable(enumerable, logFunction, defaultSeparator);
        }

        public static void LogWarningEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction, string separator)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            var result = LogEnumerableInternal(enumerable, logFunction, separator);

            if (result == string.Empty)
            {
                return;
            }

            UnityEngine.Debug.LogWarning(result);
        }

        public static void LogErrorEnumerable<T>(IEnumerable<T> enumerable)
        {
            LogErrorEnumerable(enumerable, element => element, defaultSeparator);
        }

        public static void LogErrorEnumerable<T>(IEnumerable<T> enumerable, string separator)
        {
            LogErrorEnumerable(enumerable, element => element, separator);
        }

        public static void LogErrorEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction)
        {
            LogErrorEnumerable(enumerable, logFunction, defaultSeparator);
        }

        public static void LogErrorEnumerable<T>(IEnumerable<T> enumerable, Func<T, object> logFunction, string separator)
        {
            if (!enableDebug || !Application.isEditor)
            {
                return;
            }

            var result = LogEnumerableInternal(enumerable, logFunction, separator);

            if (result == string.Empty)
            {
                return;
            }

            UnityEngine.Debug.LogError(result);
        }

        private static string LogEnumerableInternal<T>(IEnumerable<T> enumerable, Func<T, object> logFunction, string separator)
        {
            // Setting Length to zero discards text left from the previous call but keeps the
            // allocated capacity.
            stringBuilder.Length = 0;

            foreach (var element in enumerable)
            {
                // Append(object) adds nothing for a null value, yet the separator after it is
                // still appended.
                stringBuilder.Append(logFunction(element));
                stringBuilder.Append(separator);
            }

            // Length is zero only when nothing was appended, for example an empty sequence.
            // Returning here avoids subtracting the separator length from zero, which would set a
            // negative Length and throw ArgumentOutOfRangeException.
            if (stringBuilder.Length == 0)
            {
                return string.Empty;
            }

            // Removes the trailing separator. For elements 1, 2, 3 with ", " the buffer holds "1,
            // 2, 3, " (9 characters), and trimming 2 leaves "1, 2, 3".
            stringBuilder.Length -= separator.Length;

            return stringBuilder.ToString();
        }
    }
}
