/*
 * Lets a Revit pick operation accept only elements that SeatFamily.IsValidSeatFamily approves, and
 * rejects every reference such as faces or edges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit
{
    public class SeatSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element e)
        {
            return SeatFamily.IsValidSeatFamily(e);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
