using System;
using System.IO;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends the message, with the time, to the log file beside the program.
        /// </summary>
        public static void WriteLogs(string message)
        {
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Synapse3.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
