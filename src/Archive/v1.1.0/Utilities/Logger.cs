/*
 * Formats each message with the local time, the owning Grasshopper component's name and a level
 * tag, prints it to the Rhino command line and, when file logging is on, appends it to a text file
 * on the desktop. Log checks Enabled before doing anything, then FileLoggingEnabled before writing
 * to the file. WriteLog opens and closes the file for every message under a lock and discards any
 * exception.
 */
using System;
using System.IO;

namespace BellaNex.Archive.v1._1._0.Utilities
{
    public class Logger
    {

        internal bool Enabled; internal bool FileLoggingEnabled;

        public Grasshopper.Kernel.GH_Component _Component;
        private string _logFilePath; private StreamWriter? writer; 

        private readonly object _lockObject = new object();

        internal Logger(bool enableLogging = false, bool enableFileLogging = false)
        {
            // The log path always points at the user's desktop, whatever the variable is called.
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            _logFilePath = Path.Combine(appDataFolder, @"BellaNex_log.txt");
            Enabled = enableLogging;
            FileLoggingEnabled = enableFileLogging;
        }

        internal void Log(string message, string logLevel = "DEBUG")
        {

            if (Enabled == true)
            {

                string time = DateTime.Now.ToString();
                string level = $"[{logLevel}]";
                // _Component must be assigned before Log runs with Enabled set, because its Name
                // is read here.
                string gh_text = $"[{_Component.Name}]";
                string formattedMessage = $"{time} {gh_text} {level} {message}";

                Rhino.RhinoApp.WriteLine(formattedMessage);

                if (FileLoggingEnabled == true)
                {
                    WriteLog(formattedMessage);
                }
            }
        }

        private void WriteLog(string message)
        {
            try
            {
                // The lock stops concurrent calls on this instance from appending to the file at
                // the same time; the file is reopened per message, so no handle stays open between
                // calls.
                lock (_lockObject)
                {
                    using (var writer = new StreamWriter(_logFilePath, append: true))
                    {
                        writer.WriteLine(message);
                    }
                }
            }
            catch
            {
                // Ignore errors in logging to prevent disruption
            }
        }


        private void InitializeWriter()
        {
            writer = new StreamWriter(_logFilePath, append: true) { AutoFlush = true };
        }

        private void CloseWriter()
        {
            writer?.Close();
            writer?.Dispose();
        }
    }
}
