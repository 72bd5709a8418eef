using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// A command availability pre-check class.
    /// </summary>
    public class AvailabilityFam : IExternalCommandAvailability
    {
        /// <summary>
        /// Revit calls this repeatedly to refresh button state, so it must be quick and must never
        /// throw.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            // ActiveUIDocument is null when no document is open. The resulting exception is caught
            // below and the command is treated as unavailable.
            try
            {
                // If we are not in a family document, return false
                if (!uiApp.ActiveUIDocument.Document.IsFamilyDocument)
                {
                    return false;
                }
                else // in a family document
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get the path to this class and namespace
        /// </summary>
        /// <returns></returns>
        public static string GetPath()
        {
            // The full type name is the form expected for AvailabilityClassName.
            return typeof(AvailabilityFam).FullName;
        }
    }


    /// <summary>
    /// A command availability pre-check class.
    /// </summary>
    public class AvailabilityProj : IExternalCommandAvailability
    {
        /// <summary>
        /// This is the inverse of AvailabilityFam: it enables commands in any document that is not
        /// a family document.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            try
            {
                // If we are in a family document, return false
                if (uiApp.ActiveUIDocument.Document.IsFamilyDocument)
                {
                    return false;
                }
                else // in any other Revit Model
                {
                    return true;
                }
            }
            catch
            {
                // With no document open this also returns false, so project-only commands are
                // disabled.
                return false;
            }
        }

        /// <summary>
        /// Get the path to this class and namespace
        /// </summary>
        /// <returns></returns>
        public static string GetPath()
        {
            return typeof(AvailabilityProj).FullName;
        }
    }
}
