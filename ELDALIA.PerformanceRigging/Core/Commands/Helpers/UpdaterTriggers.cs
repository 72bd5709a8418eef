using Autodesk.Revit.DB;

namespace ELDALIA.PerformanceRigging.Core.Commands.Helpers
{
    /// <summary>
    /// Whether the updater that relocates linesets is on. This program registers no such updater,
    /// so it stays off unless it is enabled.
    /// </summary>
    public static class UpdaterTriggers
    {
        public static bool RelocateLinesetUpdaterOn { get; private set; }

        public static void DisableUpdaters()
        {
            RelocateLinesetUpdaterOn = false;
        }

        public static void EnableUpdaters(Document doc)
        {
            RelocateLinesetUpdaterOn = true;
        }
    }
}
