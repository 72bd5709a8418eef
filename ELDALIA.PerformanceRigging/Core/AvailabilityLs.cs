using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ELDALIA.PBUtils;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// A command availability pre-check class.
    /// </summary>
    public class AvailabilityLs : IExternalCommandAvailability
    {
        /// <summary>
        /// Every availability query retrieves and filters all linesets, so the cost of each check
        /// grows with the model size.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            try
            {
                // If no dynamically scheduled, non-legacy linesets exist in the model return false
                IList<Lineset> lineSets = LinesetHelper.RetreiveLinesets(uiApp.ActiveUIDocument.Document)
                                                        .Where(ls => ls.UseDynamicScheduling == true
                                                        && ls.IsLegacyLineset == false).ToList();

                // Legacy linesets and linesets without dynamic scheduling do not count, so a model
                // that holds only those keeps the buttons disabled.
                if(lineSets.Count ==0)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                // A missing active document or a failed lineset retrieval disables the command
                // rather than throwing.
                return false;
            }
        }

        /// <summary>
        /// Get the path to this class and namespace
        /// </summary>
        /// <returns></returns>
        public static string GetPath()
        {
            return typeof(AvailabilityLs).FullName;
        }


    }
}
