using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;


using PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.UI;

namespace ELDALIA.PerformanceSeating
{
    #region Application

    class App : IExternalApplication
    {
        public static RibbonInterface Ribbon;

        // Application Startup
        public Result OnStartup(UIControlledApplication uiApp)
        {
            try 
            {
                // Initialize logger with file path from SupportFileSettings and verbose logging setting
                // Errors will always be logged regardless of verbose setting
                var logFilePath = SupportFileSettings.GetLogFilePath();
                bool verboseLogging = RevitSystemSettings.VerboseLoggingEnabled;
                // The logger is set up first so every later startup step, and the catch below, can
                // log.
                LogCommands.InitializeLogger(logFilePath, verboseLogging);

                // The session the commands and the log lines below read.
                RevitControlledApplication.SetCurrentApplication(uiApp);

                // Set addon version number
                var addinAssembly = Assembly.GetExecutingAssembly();
                // Must run before GetAddinVersion below, which reads the value set here.
                RevitControlledApplication.SetAddinVersion(addinAssembly);

                // Log startup info
                var build    = RevitControlledApplication.GetRevitBuildVersion();
                var version = RevitControlledApplication.GetAddinVersion();
                LogCommands.LogApplicationStartup(build, version, "Performance Seating");

                // Initialize assembly resolver (fallback for dependency issues)
                AssemblyResolver.Initialize();

                // Initialize license manager (validates license on startup)
                LicenseManager.Initialize();
                LogCommands.LogInfo($"License Status: {LicenseManager.Status} - {LicenseManager.StatusMessage}");

                // Initialize update checker (background update check - non-blocking)
                UpdateChecker.Initialize();

                // Register events and event handlers
                EventFactory.Startup(uiApp);
                LogCommands.LogInfo("Event Factory Complete");
                
                // Set ribbon tab
                String tabName = "P-Seating";

                // Set help URL
                String url = RevitSystemSettings.HelpUrl.AbsoluteUri;
                // An empty help URL only logs a warning; the ribbon is still built with it.
                if (url == String.Empty)
                {
                    LogCommands.LogWarning("Help File Not Found");
                }

                // Initialize ribbon panel
                RibbonInterface ribbon = RibbonInterface.Instance;
                ribbon.Initialize(uiApp, tabName, url);
                // Stored only after Initialize returns, so Ribbon stays null if building the
                // ribbon throws.
                Ribbon = ribbon;
                LogCommands.LogInfo("Initialize Ribbon Panel Complete");

                // Log successful completion
                LogCommands.LogCommandComplete(typeof(App).FullName + ".OnStartup");

                // Result
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Log error if logger is available
                try
                {
                    // Guarded because the failure may be in the logger itself; a logging error
                    // must not hide the original exception.
                    LogCommands.LogError(ex);
                }
                catch
                {
                }
                // Also write to console
                Console.WriteLine(ex);
                // Rethrown with its original stack rather than returning Result.Failed.
                throw;
            }
        }

        // Shutdown activities
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            LogCommands.LogInfo("Application Shutdown");

            // Unregisters the handlers added by EventFactory.Startup.
            EventFactory.ShutDown(uiApp);
            AssemblyResolver.Cleanup();

            return Result.Succeeded;
        } // OnShutdown
    }
    #endregion Application

}
