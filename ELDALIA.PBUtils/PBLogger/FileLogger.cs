using System;
using System.IO;

using ELDALIA.PBUtils.Strings;

namespace ELDALIA.PBUtils.PBLogger
{
    /// <summary>
    /// Appends timestamped lines to one file, each tagged with the current document hash code.
    /// </summary>
    public class FileLogger : ILoggerImplementation
    {
        private readonly string _logFilePath;
        private bool _isVerbose;
        public bool IsVerbose { get => _isVerbose; }
        private string _documentHashCode = string.Empty;
        // One for every logger, so lines from the add-in's and the update check's threads take turns.
        private static readonly object WriteLock = new object();

        public FileLogger(string logFilePath, bool isVerbose = false)
        {
            // A bare file name (or a root path) has no directory part to create.
            _logFilePath = logFilePath ?? throw new ArgumentNullException(nameof(logFilePath));
            _isVerbose = isVerbose;
            var directory = Path.GetDirectoryName(_logFilePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        }

        public void Info(string message) => WriteLog("INFO", message);

        public void Warn(string message) => WriteLog("WARN", message);

        public void Error(string message) => WriteLog("ERROR", message);

        public void Error(Exception ex) => WriteLog("ERROR", $"Exception: {ex.ToString()}");

        public void Error(string message, Exception ex) => WriteLog("ERROR", $"{message}\nException: {ex.ToString()}");

        public void WriteLog(string level, string message)
        {
            // The hash code segment stays empty until SetDocumentHashCode is called.
            var logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {_documentHashCode} - [{level}]: {message}";
            // Opens and closes the file on every line.
            lock (WriteLock)
            {
                File.AppendAllText(_logFilePath, logMessage + Environment.NewLine);
            }
        }

        public void SetDocumentHashCode(string hashCode)
        {
            _documentHashCode = hashCode;
        }

        public void SetVerboseLogging(bool isVerbose)
        {
            _isVerbose = isVerbose;
        }
    }
}
