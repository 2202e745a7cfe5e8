/*
 * Formats messages with a timestamp, the owning component's name and a level, then prints them to
 * the Rhino command line. If file logging is turned on, it also appends each message to
 * sim_log.txt on the user's desktop. Log does the work, and Write and Add simply pass their
 * arguments to it. Each file write opens the file, appends one line and closes it again. Nothing
 * is printed or written while Enabled is false.
 */
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex;
using BellaNex.Components;
using BellaNex.Components.Network;
using BellaNex.Components.Physics;
using Rhino;
using System;
using System.Collections.Concurrent;
using System.IO;

namespace BellaNex.Infrastructure.Diagnostics
{
    /// <summary>
    /// Logger with console output and optional log file saving
    /// </summary>
    public class Logger
    {
        #region Fields

        internal bool Enabled = false;
        internal bool FileLoggingEnabled = false;
        private string logFilePath;
        public GH_Component _Component = null;
        private StreamWriter _streamWriter;
        private object _lock = new object();

        #endregion

        #region Public Methods
        internal Logger(bool enableLogging = false, bool enableFileLogging = false)
        {
            // The file path is worked out once, when the object is built, and is not changed
            // afterwards.
            string logsDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            logFilePath = Path.Combine(logsDir, "sim_log.txt");
            Enabled = enableLogging;
            FileLoggingEnabled = enableFileLogging;
        }

        internal void Log(string message, string logLevel = "DEBUG")
        {
            if (!Enabled)
                return;

            // _Component must be set before any message is logged while Enabled is true, because
            // this line reads its Name. DateTime.Now.ToString() formats the timestamp using the
            // current culture.
            string logMsg = DateTime.Now.ToString() + " | " + this._Component.Name + " | " + logLevel + " | " + message;
            RhinoApp.WriteLine(logMsg);
            if (this.FileLoggingEnabled)
            {
                this.WriteToFile(logMsg);
            }
        }
        internal void Write(string message, string logLevel = "DEBUG") => Log(message, logLevel);

        internal void Add(string message, string logLevel = "DEBUG") => Log(message, logLevel);

        private void WriteToFile(string logMessage)
        {
            try
            {
                // The lock on this instance's _lock stops its callers from writing to the file at
                // the same time. The empty catch discards any file error, so a failed write does
                // not throw into the caller.
                lock (_lock)
                {
                    using (var writer = new StreamWriter(logFilePath, append: true))
                    {
                        writer.WriteLine(logMessage);
                    }
                }
            }
            catch { }
        }
        private void InitializeKeepOpen()
        {
            _streamWriter = new StreamWriter(logFilePath, append: true);
            _streamWriter.AutoFlush = true;
        }
        private void CloseWriter()
        {
            if (_streamWriter != null)
            { _streamWriter.Close(); }
            if (_streamWriter != null)

                _streamWriter.Dispose();
        }
        #endregion
    }
}
