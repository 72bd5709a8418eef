using System;

namespace ELDALIA.PBUtils.PBLogger
{
    /// <summary>
    /// A log writer that LogCommands keeps per calling assembly.
    /// </summary>
    public interface ILoggerImplementation
    {
        bool IsVerbose { get; }
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(Exception ex);
        void Error(string message, Exception ex);
        void SetDocumentHashCode(string hashCode);
        void SetVerboseLogging(bool isVerbose);
    }
}
