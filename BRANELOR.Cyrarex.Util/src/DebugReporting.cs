using System;
using System.IO;
using System.Threading;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Debug log files, kept under CyrarexGlobalConfig.DebugLoggingRootDir while debug logging is
    /// enabled there. Each write is guarded by the caller's mutex (several processes may write to
    /// one file); a null mutex or file name makes the call do nothing.
    /// </summary>
    public static class DebugReporting
    {
        public static bool IsEnabled
        {
            get
            {
                try
                {
                    return CyrarexGlobalConfig.Default.IsEnabledDebugLogging;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The log file for a name (a file name or path; only its name is used), with an optional
        /// part after it, in the debug logging folder.
        /// </summary>
        public static string GenerateLogName(string name, string subName)
        {
            string baseName = Path.GetFileNameWithoutExtension(name);
            if (!string.IsNullOrEmpty(subName))
                baseName += "." + subName;
            return Path.Combine(CyrarexGlobalConfig.Default.DebugLoggingRootDir, baseName + ".log");
        }

        /// <summary>
        /// Makes sure the log file and its folder exist.
        /// </summary>
        public static void PrepareLogFile(Mutex fileLock, string logFile)
        {
            Write(fileLock, logFile, false, null);
        }

        /// <summary>
        /// Empties the log file.
        /// </summary>
        public static void ResetLogFile(Mutex fileLock, string logFile)
        {
            Write(fileLock, logFile, true, null);
        }

        public static void AppendToReport(Mutex fileLock, string logFile, string message, params object[] values)
        {
            string text = values == null || values.Length == 0 ? message : string.Format(message, values);
            Write(fileLock, logFile, false, Stamp(text));
        }

        /// <summary>
        /// Appends the message and the exception's type and message, with its inner exceptions and,
        /// when withStackTrace is set, its stack trace.
        /// </summary>
        public static void AppendExceptionToReport(Mutex fileLock, string logFile, string message, Exception exception, bool withStackTrace)
        {
            var text = new System.Text.StringBuilder(message);
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                text.AppendLine().Append("  ").Append(e.GetType().FullName).Append(": ").Append(e.Message);
                if (withStackTrace && e.StackTrace != null)
                    text.AppendLine().Append(e.StackTrace);
            }
            Write(fileLock, logFile, false, Stamp(text.ToString()));
        }

        private static string Stamp(string text)
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now,
                Thread.CurrentThread.ManagedThreadId, text, Environment.NewLine);
        }

        private static void Write(Mutex fileLock, string logFile, bool truncate, string text)
        {
            if (fileLock == null || string.IsNullOrEmpty(logFile))
                return;
            bool owned = false;
            try
            {
                try
                {
                    owned = fileLock.WaitOne(5000);
                }
                catch (AbandonedMutexException)
                {
                    owned = true;
                }
                if (!owned)
                    return;
                string dir = Path.GetDirectoryName(logFile);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                using (var stream = new FileStream(logFile, truncate ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream))
                {
                    if (text != null)
                        writer.Write(text);
                }
            }
            catch
            {
                // Logging never disturbs the caller.
            }
            finally
            {
                if (owned)
                    fileLock.ReleaseMutex();
            }
        }
    }
}
