using System;
using System.Linq;
using System.Reflection;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;

namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// Provides information about the application assembly
    /// </summary>
    public static class ApplicationAssembly
    {
        /// <summary>
        /// Get the file location of this assembly
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyLocation()
        {
            // This is the path of the loaded add-in file. It is an empty string if the assembly
            // was loaded from memory.
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// Logs the name and version of every assembly loaded in the current domain
        /// </summary>
        public static void LogLoadedAssemblies()
        {
            // Sorting by simple name makes the listing deterministic and puts several versions of
            // the same assembly next to each other.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name))
            {
                AssemblyName assemblyName = assembly.GetName();
                PBLogger.LogCommands.LogInfo($"Assembly: {assemblyName.Name}, Version: {assemblyName.Version}");
            }
        }
    }
}
