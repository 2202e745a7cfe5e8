/*
 * Formats messages with a timestamp, a level and the owning Grasshopper component's name, and
 * writes them to the Rhino command line, optionally appending them to a log file on the desktop as
 * well. Both outputs depend on the flags set in the constructor. _Component must be assigned
 * before Log runs with logging on, because the tag reads its Name.
 */
using Grasshopper.Kernel;
using System;
using Rhino;
using System.IO;

namespace BellaNex.Utilities
{
    public class Logger
    {
        /// <summary>
        /// When false, Log returns at once, so nothing goes to either the console or the file.
        /// </summary>
        internal bool logging;
        internal bool logToFile;
        public GH_Component _Component;
        private string logFilePath;
        private StreamWriter logWriter;
        private readonly object lockObject = new object();

        internal Logger(
            bool logging = false, 
            bool fileLogging = false) // hard disable default message
        {
            this.logging = logging;
            this.logToFile = fileLogging;

            // Set up log file path in user's desktop directory
            string logDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // This is a fixed file name, so every Logger instance appends to the same file.
            logFilePath = Path.Combine(logDir, "BellaNex_Debug.log");
        }

    
        internal void Log(string message, string level = "DEBUG")
        {
            if(logging == false)
                return;
    
            DateTime timestamp = DateTime.Now;
            string levelStr = $"[{level}]";
            string instanceStr = $"[{_Component.Name}]";
            // For example, level "WARN" and message "x" produce "<local time> [ComponentName]
            // [WARN] x".
            string output = $"{timestamp.ToString()} {instanceStr} {levelStr} {message}";
            bool doLogToFile = logToFile;

            // Console output
            Rhino.RhinoApp.WriteLine(output);


            // File output
            if (doLogToFile) { LogToFile(output); }
            

        }

        #region File Logging Methods
        private void LogToFile(string message)
        {
            try
            {
                // The file is reopened in append mode and closed for each line. The lock keeps
                // this instance's writes from interleaving, and any IO exception is swallowed so
                // the caller keeps running.
                lock (lockObject)
                {
                    using (StreamWriter writer = new StreamWriter(logFilePath, append: true))
                    {
                        writer.WriteLine(message);
                    }
                }
            }
            catch { }

        }

        private void InitializeLogWriter()
        {
            logWriter = new StreamWriter(logFilePath, append: true)
            {
                AutoFlush = true // This ensures logs are written immediately
            };
        }

        private void CloseLogWriter()
        {
            if (logWriter != null)
            {
                logWriter.Close();
                logWriter.Dispose();
            }
        }
        #endregion
    }
}
