using Autodesk.Revit.DB;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;

namespace ELDALIA.PerformanceRigging.Core
{
    public static class LinesetHelper
    {
        /// <summary>The linesets of the document.</summary>
        public static IEnumerable<Lineset> RetreiveLinesets(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                .Where(Lineset.IsValidLineset)
                .Select(e => new Lineset(doc, e));
        }

        /// <summary>Stores the locator plane's name on the lineset; a transaction must be open.</summary>
        public static void SetReferencePlaneParameter(Element e, string referencePlaneName)
        {
            e.get_Parameter(RiggingSharedParameterSettings.LinesetReferencePlaneGuid).Set(referencePlaneName);
        }
    }
}
