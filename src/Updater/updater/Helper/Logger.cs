/*
 * Formats log lines with a timestamp, level and logger name and writes them through Trace.
 */
using System;
using System.Diagnostics;

namespace helpdesk_updater.Helper
{
    /// <summary>
    /// Schreibt Logeinträge über System.Diagnostics.Trace (Program.Main leitet sie in die Logdatei)
    /// </summary>
    public class Logger
    {
        private readonly string name;

        public Logger(string name)
        {
            this.name = name;
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message, Exception ex = null)
        {
            // The exception is appended via ToString, so its type, message and stack trace all end
            // up in the line.
            Write("ERROR", ex == null ? message : message + ": " + ex);
        }

        private void Write(string level, string message)
        {
            // Produces, for example, a timestamp with seconds followed by "[ERROR] Form1:
            // message".
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + name + ": " + message);
        }
    }
}
