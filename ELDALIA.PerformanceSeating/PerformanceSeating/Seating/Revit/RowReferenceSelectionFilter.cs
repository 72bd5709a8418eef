using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit
{
    public class RowReferenceSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Admits model lines drawn in the centre or end reference line style.
        /// </summary>
        public bool AllowElement(Element e)
        {
            return RowReference.IsValidReferenceLine(e);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
