using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Logging
{
    /// <summary>
    /// Trace log written to one file once InitializeFile has been called; before that nothing is
    /// written. Static members only; the protected constructor lets eTiling.Logging.TraceLog
    /// reach the same members under its own name.
    /// </summary>
    public class TraceLog
    {
        private static readonly object sync = new object();
        private static StreamWriter writer;

        protected TraceLog()
        {
        }

        public static bool IsOutput
        {
            get { return writer != null; }
        }

        /// <summary>
        /// Opens the log file for appending; a file opened earlier is closed.
        /// </summary>
        public static void InitializeFile(string path)
        {
            lock (sync)
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                writer = new StreamWriter(path, true) { AutoFlush = true };
            }
        }

        public static void WriteLine(string format, params object[] args)
        {
            if (writer != null)
            {
                Write(args == null || args.Length == 0 ? format : string.Format(format, args));
            }
        }

        public static void WriteExceptionInfo(Exception ex)
        {
            Write(ex.ToString());
        }

        /// <summary>
        /// Writes the caller's stack, leaving out the innermost skipFrames frames.
        /// </summary>
        public static void WriteStackTrace(int skipFrames)
        {
            if (writer != null)
            {
                Write(new StackTrace(skipFrames, true).ToString());
            }
        }

        private static void Write(string text)
        {
            lock (sync)
            {
                if (writer != null)
                {
                    writer.WriteLine("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, text);
                }
            }
        }
    }
}

namespace eTiling.Logging
{
    /// <summary>
    /// The same log as <see cref="global::Logging.TraceLog"/>, for code inside namespace eTiling.
    /// </summary>
    public class TraceLog : global::Logging.TraceLog
    {
        protected TraceLog()
        {
        }
    }
}
