using ELDALIA.PerformanceSeating.Seating.Settings.Json;

namespace ELDALIA.PerformanceSeating.Seating
{
    // Since this is a static class, the whole class is not serialized into a project file.

    // System settings are global (project independent). The values are stored in 
    // the JSON settings file.
    public static class SystemSettings
    {
        /// <summary>
        /// Read from the settings file data on every access. It is not cached here.
        /// </summary>
        public static int PlanRound => JsonSettingsManager.Settings.System.PlanRound;

        static SystemSettings() { }

        /// <summary>
        /// Saves the settings file at once.
        /// </summary>
        public static void SetPlanRound(int value)
        { 
            JsonSettingsManager.Settings.System.PlanRound = value;
            JsonSettingsManager.Save();
        }
        public static void ResetToDefaults()
        {
            // The factory rounding value is 3.
            SetPlanRound(3);
        }   
    }
}
