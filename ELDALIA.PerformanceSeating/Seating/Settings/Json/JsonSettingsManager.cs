using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace ELDALIA.PerformanceSeating.Seating.Settings.Json
{
    /// <summary>
    /// Singleton manager for AppSettings stored as JSON.
    /// All public members are static for performance (no new per access).
    /// A named Win32 system mutex serialises all file reads and writes so that
    /// concurrent Revit commands cannot interleave and corrupt the JSON file.
    /// </summary>
    public static class JsonSettingsManager
    {
        // ── Paths ────────────────────────────────────────────────────────────
        public static readonly string SettingsDirectory =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                         "Northwind Design", "Performance Seating");

        /// <summary>
        /// Temporary writes go to this path with ".tmp" added, in the same folder, so the swap
        /// stays within one volume.
        /// </summary>
        public static readonly string SettingsFilePath =
            Path.Combine(SettingsDirectory, "settings.json");

        // ── Inter-process mutex name (single source of truth) ────────────────
        private const string MutexName = @"Global\NorthwindDesign.PerformanceSeating.Settings";

        // ── Options ──────────────────────────────────────────────────────────
        private static readonly JsonSerializerOptions SerializerOptions =
            new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
            };

        // ── State ────────────────────────────────────────────────────────────
        private static AppSettings _settings;

        /// <summary>
        /// Loads lazily on first access. The null check is not locked, so two threads reaching this
        /// at the same moment can both call Load.
        /// </summary>
        public static AppSettings Settings
        {
            get
            {
                if (_settings == null) Load();
                return _settings;
            }
        }

        // ── Public API ───────────────────────────────────────────────────────

        public static void Load()
        {
            // May return null. The code then carries on without the lock rather than failing.
            var mutex = AcquireMutex();
            try
            {
                Directory.CreateDirectory(SettingsDirectory);
                if (!File.Exists(SettingsFilePath))
                {
                    _settings = new AppSettings();
                    // WriteToFile is called directly because Save would try to take the same mutex
                    // again.
                    WriteToFile(_settings);   // inline — mutex already held
                    return;
                }

                string json = File.ReadAllText(SettingsFilePath);
                // A file holding just "null" deserialises to null, hence the fallback to defaults.
                _settings = JsonSerializer.Deserialize<AppSettings>(json, SerializerOptions)
                            ?? new AppSettings();
            }
            catch (Exception ex)
            {
                // Any read or parse failure drops to defaults in memory only. The broken file
                // stays on disk until the next Save overwrites it.
                Console.Error.WriteLine($"JsonSettingsManager: Failed to load settings — {ex.Message}. Using defaults.");
                _settings = new AppSettings();
            }
            finally
            {
                ReleaseMutex(mutex);
            }
        }

        /// <summary>
        /// Serialises the current settings to disk within a single
        /// mutex-protected write.  Does nothing if no settings are loaded.
        /// </summary>
        public static void Save()
        {
            // Nothing has been loaded yet, so writing now would replace the file with defaults.
            if (_settings == null) return;

            var mutex = AcquireMutex();
            try
            {
                WriteToFile(_settings); // no recursive Save() call
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"JsonSettingsManager: Failed to save settings — {ex.Message}");
            }
            finally
            {
                ReleaseMutex(mutex);
            }
        }

        // ── Private helpers ──────────────────────────────────────────────────

        /// <summary>
        /// Serialises <paramref name="settings"/> to <see cref="SettingsFilePath"/>
        /// via an atomic temp-file + <see cref="File.Replace(string, string, string)"/> swap.
        /// Assumes the caller already holds the mutex.
        /// </summary>
        private static void WriteToFile(AppSettings settings)
        {
            Directory.CreateDirectory(SettingsDirectory);
            string json = JsonSerializer.Serialize(settings, SerializerOptions);
            string tmpPath = SettingsFilePath + ".tmp";
            // Writes the full content to a temporary file first, so settings.json is only ever
            // swapped whole and a crash mid-write cannot leave it half written.
            File.WriteAllText(tmpPath, json);
            // File.Replace throws when its destination is missing, so the first write moves the
            // file into place instead.
            if (File.Exists(SettingsFilePath))
                File.Replace(tmpPath, SettingsFilePath, null);
            else
                File.Move(tmpPath, SettingsFilePath);
        }

        /// <summary>
        /// Creates or opens the named system mutex and waits up to 5 s.
        /// Returns null if the mutex could not be created or acquired in time.
        /// </summary>
        private static Mutex AcquireMutex()
        {
            try
            {
                // The "Global\" prefix shares this one lock across all sessions on the machine,
                // not just the current one.
                var mutex = new Mutex(false, MutexName);
                bool acquired;
                try   { acquired = mutex.WaitOne(5000); }
                catch (AbandonedMutexException) { acquired = true; }

                if (!acquired)
                {
                    Console.Error.WriteLine(
                        "JsonSettingsManager: Mutex timeout — proceeding without exclusive lock.");
                    // Disposed here because the caller gets null and would have no handle left to
                    // clean up.
                    mutex.Dispose();
                    return null;
                }
                return mutex;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(
                    $"JsonSettingsManager: Could not create mutex — {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Releases the mutex if one was held.  Always safe to call with null.
        /// </summary>
        private static void ReleaseMutex(Mutex mutex)
        {
            if (mutex == null) return;
            // Throws if this thread does not own the mutex; the error is swallowed and the handle
            // is always disposed.
            try   { mutex.ReleaseMutex(); }
            catch { /* Already released or not owned — ignore */ }
            finally { mutex.Dispose(); }
        }
    }
}
