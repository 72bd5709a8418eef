/*
 * Loads bundled JSON, text-encoding and memory libraries from the folder holding this assembly,
 * then hooks AppDomain.AssemblyResolve so that later failed lookups are answered from that same
 * folder. Initialize uses a double-checked lock on _initialized, so after one successful run later
 * calls return at once. Cleanup unhooks the handler and clears the flag under the same lock, which
 * lets Initialize run again. Resolution failures are logged and return null, leaving the runtime
 * to raise its usual load error.
 */
using System;
using System.IO;
using System.Reflection;
using ELDALIA.PBUtils.PBLogger;

namespace ELDALIA.PerformanceSeating
{
    /// <summary>
    /// Handles assembly resolution for dependency injection
    /// </summary>
    internal static class AssemblyResolver
    {
        /// <summary>
        /// Set only after the handler is registered; it stays false when the directory is unknown
        /// or setup throws, so a later Initialize call retries.
        /// </summary>
        private static bool _initialized = false;
        private static readonly object _lock = new object();

        /// <summary>
        /// Initializes the assembly resolver
        /// </summary>
        public static void Initialize()
        {
            // Fast unlocked check. The second check inside the lock stops two threads that both
            // passed here from registering the handler twice.
            if (_initialized)
                return;

            lock (_lock)
            {
                if (_initialized)
                    return;

                try
                {
                    LogCommands.LogInfo("Initializing assembly resolver...");

                    // Get the assembly's directory
                    var assemblyDirectory = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
                    if (string.IsNullOrEmpty(assemblyDirectory))
                    {
                        LogCommands.LogWarning("Could not determine assembly directory");
                        // Returns without marking the resolver initialized and without registering
                        // the handler.
                        return;
                    }

                    // Preload bundled dependencies
                    var preloadAssemblies = new string[]
                    {
                        "System.Text.Json.dll",
                        "System.Text.Encodings.Web.dll",
                        "System.Runtime.CompilerServices.Unsafe.dll",
                        "System.Memory.dll",
                        "System.Buffers.dll"
                    };

                    // A missing file only logs a warning, and a file that fails to load is logged
                    // and skipped, so one bad dependency stops neither the others nor the handler
                    // registration.
                    foreach (var dllName in preloadAssemblies)
                    {
                        var dllPath = Path.Combine(assemblyDirectory, dllName);
                        if (File.Exists(dllPath))
                        {
                            try
                            {
                                var loaded = Assembly.LoadFrom(dllPath);
                                LogCommands.LogInfo($"Preloaded assembly: {dllName} (v{loaded.GetName().Version})");
                            }
                            catch (Exception ex)
                            {
                                LogCommands.LogWarning($"Could not preload {dllName}: {ex.Message}");
                            }
                            // Files that exist skip the not-found warning below, whether or not
                            // they loaded.
                            continue;
                        }

                        LogCommands.LogWarning($"Assembly not found: {dllPath}");
                    }

                    // Register the assembly resolve event handler
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

                    _initialized = true;
                    LogCommands.LogInfo("Assembly resolver initialized successfully");
                }
                catch (Exception ex)
                {
                    LogCommands.LogError($"Failed to initialize assembly resolver: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Handles assembly resolution events
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Parse the assembly name
                var assemblyName = new AssemblyName(args.Name);
                
                // Skip resource assemblies
                if (assemblyName.Name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                    return null;

                var dllName = $"{assemblyName.Name}.dll";

                // Get the assembly's directory
                var assemblyDirectory = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
                if (string.IsNullOrEmpty(assemblyDirectory))
                {
                    return null;
                }

                // Try the add-in directory
                var rootPath = Path.Combine(assemblyDirectory, dllName);
                if (File.Exists(rootPath))
                {
                    LogCommands.LogInfo($"Resolving assembly: {dllName} from {rootPath}");
                    // Returns whatever assembly this file holds, even when its version differs
                    // from the one requested.
                    return Assembly.LoadFrom(rootPath);
                }

                // If we couldn't find it, log where we looked
                LogCommands.LogWarning($"Could not resolve assembly: {args.Name} (not found at {rootPath})");
            }
            catch (Exception ex)
            {
                LogCommands.LogError($"Error resolving assembly {args.Name}: {ex.Message}");
            }

            // A null return tells the runtime that this handler could not supply the assembly.
            return null;
        }

        /// <summary>
        /// Cleans up the assembly resolver (called on shutdown)
        /// </summary>
        public static void Cleanup()
        {
            lock (_lock)
            {
                if (_initialized)
                {
                    // The handler is removed and the flag reset together, so a later Initialize
                    // registers exactly one handler again.
                    AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
                    _initialized = false;
                    LogCommands.LogInfo("Assembly resolver cleaned up");
                }
            }
        }
    }
}
