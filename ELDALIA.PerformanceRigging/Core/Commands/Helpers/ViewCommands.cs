using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceRigging.Core.Commands.Helpers
{
    public static class ViewCommands
    {
        /// <summary>True when the active view shows the model: a plan, elevation, section or 3D view.</summary>
        public static bool IsViewValid(UIDocument uidoc)
        {
            return uidoc.ActiveView?.ViewType is ViewType.FloorPlan or ViewType.CeilingPlan or ViewType.Elevation
                or ViewType.Section or ViewType.ThreeD;
        }
    }
}
