using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Enables the seating tools in an open project document (not a family being edited, as
    /// CommandValidations last found it) while the licence or trial is active.
    /// </summary>
    public class AvailabilitySeatCommand : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            return uiApp.ActiveUIDocument != null
                   && CommandValidations.Instance.UIReady
                   && CommandValidations.Instance.LicenseActive;
        }

        public static string GetPath()
        {
            return typeof(AvailabilitySeatCommand).FullName;
        }
    }

    /// <summary>
    /// Keeps a button disabled: its command is not available in this version.
    /// </summary>
    public class AvailabilityNo : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            return false;
        }

        public static string GetPath()
        {
            return typeof(AvailabilityNo).FullName;
        }
    }
}
