/*
 * Gives static logging calls that send each message to a FileLogger chosen by the name of the
 * calling assembly, so each assembly that calls InitializeLogger gets its own log file.
 * LoggerRegistry holds these loggers in a concurrent dictionary keyed by assembly name, and
 * initialising the same assembly again replaces its logger. Each logging method throws
 * InvalidOperationException when the assembly it looks up has no logger; GetIsVerbose and
 * GetIsLoggingEnabled catch that instead. The startup and document methods write banner blocks
 * framed by blank lines, and the document methods also set the hash code that FileLogger puts on
 * every later line.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ELDALIA.PBUtils.PBLogger
{
    public static class LogCommands
    {
        /// <summary>
        /// Rewraps the registry's exception with a message telling the caller to initialise first,
        /// and keeps the original as the inner exception.
        /// </summary>
        private static ILoggerImplementation GetLogger(string assemblyName)
        {
            try
            {
                return LoggerRegistry.GetLogger(assemblyName);
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException(
                    $"Logger has not been initialized for the assembly '{assemblyName}'. Ensure you call LogCommands.InitializeLogger() before using any logging methods.", ex);
            }
        }

        public static void InitializeLogger(string logFilePath, bool isVerbose = false)
        {
            // The key is the name of the assembly whose code called this method, so later calls
            // from that assembly find this logger and calls from other assemblies do not.
            LoggerRegistry.InitializeLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name, logFilePath, isVerbose);
        }

        public static void SetVerbose(bool isVerbose)
        {
            string assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            GetLogger(assemblyName).SetVerboseLogging(isVerbose);
            // Passes the name already found, because LogInfo(string) would look up its own calling
            // assembly, which from here is this library.
            LogInfo($"Verbose logging set to {isVerbose}", assemblyName);
        }

        public static bool GetIsVerbose()
        {
            // A missing logger, or any other failure, reads as not verbose instead of throwing.
            try
            {
                string assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
                return GetLogger(assemblyName).IsVerbose;
            }
            catch
            {
                return false;
            }
        }

        public static bool GetIsLoggingEnabled()
        {
            string assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            // Only tests whether a logger is registered for the calling assembly; the lookup's
            // exception is what signals false.
            try
            {
                GetLogger(assemblyName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void LogApplicationStartup(string buildVersion, string addinVersion, string applicationName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            // Blank Info lines still carry the time stamp, hash code and level, so the banner is
            // framed by lines with an empty message.
            logger.Info(string.Empty);
            logger.Info("********** " + applicationName + " **********");
            logger.Info("********** Revit Version: " + buildVersion +"**********");
            logger.Info("********** AddIn Version: " + addinVersion + " **********");
            logger.Info("********** Windows Version: " + Environment.Version.ToString() + " **********");
            logger.Info("*************************************************");
            logger.Info(string.Empty);
        }

        public static void LogRevitDocumentStartup(string docName, string hashcode)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            // Set before the banner, so the banner lines already carry the new document's hash
            // code.
            logger.SetDocumentHashCode(hashcode);
            logger.Info(string.Empty);
            logger.Info("********** Document Load: " + docName + " **********");
            logger.Info("********** HashCode: " + hashcode + " **********");
            logger.Info(string.Empty);
        }

        public static void LogRevitDocumentChange(string docName, string hashcode)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            // Same order as at document load: later lines, including this banner, are tagged with
            // the changed document's hash code.
            logger.SetDocumentHashCode(hashcode);
            logger.Info(string.Empty);
            logger.Info("********** Document Change: " + docName + " **********");
            logger.Info("********** HashCode: " + hashcode + " **********");
            logger.Info(string.Empty);
        }

        public static void LogCommandStart(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info(string.Empty);
            logger.Info("Command Transaction Start: " + commandName);
        }

        public static void LogCommandComplete(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("Command Transaction Complete: " + commandName);
        }

        public static void LogCommandCancel(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("Command Transaction Cancelled: " + commandName);
        }

        public static void LogSubCommand(string commandName, string action)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("SubCommand: " + commandName + " - " + action);
        }

        public static void LogSubCommandStart(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("SubCommand Start: " + commandName);
        }

        public static void LogSubCommandComplete(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("SubCommand Complete: " + commandName);
        }

        public static void LogSubCommandCancel(string commandName)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info("SubCommand Cancelled: " + commandName);
        }

        public static void LogError(string message, Exception ex)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Error(message, ex);
        }

        public static void LogError(string message)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Error(message);
        }

        public static void LogError(Exception ex)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Error(ex);
        }

        public static void LogWarning(string message)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Warn(message);
        }

        public static void LogInfo(string message)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.Info(message);
        }

        /// <summary>
        /// Takes the assembly name from the caller for use inside this library, where
        /// GetCallingAssembly would name the library itself; SetVerbose uses it this way.
        /// </summary>
        public static void LogInfo(string message, string assemblyName)
        {
            var logger = GetLogger(assemblyName);
            logger.Info(message);
        }

        public static void LogVerbose(string message)
        {
            var assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            var logger = GetLogger(assemblyName);
            // Verbose messages are dropped unless the logger's flag is set, and are written at
            // INFO level with a "Verbose: " prefix.
            if (logger.IsVerbose)
            {
                logger.Info("Verbose: " + message);
            }
        }

        public static void LogVerbose(string commandName, string action)
        {
            var assemblyName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            var logger = GetLogger(assemblyName);
            if (logger.IsVerbose)
            {
                logger.Info("Verbose: " + commandName + " - " + action);
            }
        }

        /// <summary>
        /// Lets later lines carry a hash code without writing a document banner.
        /// </summary>
        public static void SetDocumentHashCode(string hashCode)
        {
            var logger = GetLogger(System.Reflection.Assembly.GetCallingAssembly().GetName().Name);
            logger.SetDocumentHashCode(hashCode);
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is the method that
        /// called it; if it were inlined, frame 1 would be one level higher.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod()
        {
            var st = new StackTrace();
            // Frame 0 is GetCurrentMethod itself; only the bare method name of frame 1 is
            // returned, without type or parameters.
            var sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }
    }

    /// <summary>
    /// Holds one FileLogger per assembly name for the life of the process; ConcurrentDictionary
    /// lets several threads register and look up loggers.
    /// </summary>
    internal static class LoggerRegistry
    {
        private static readonly ConcurrentDictionary<string, FileLogger> _loggers = new();

        internal static void InitializeLogger(string assemblyName, string logFilePath, bool isVerbose = false)
        {
            // The indexer replaces any logger already held for this name; the FileLogger
            // constructor also creates the log file's directory.
            _loggers[assemblyName] = new FileLogger(logFilePath, isVerbose);
        }

        internal static ILoggerImplementation GetLogger(string assemblyName)
        {
            if (_loggers.TryGetValue(assemblyName, out var logger))
            {
                return logger;
            }

            throw new InvalidOperationException($"Logger for assembly '{assemblyName}' has not been initialized. Call InitializeLogger first.");
        }
    }
}
