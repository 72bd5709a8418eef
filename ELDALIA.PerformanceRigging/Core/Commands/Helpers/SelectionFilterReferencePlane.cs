/*
 * Restricts a pick to ReferencePlane elements: AllowElement admits only those, and AllowReference
 * rejects every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ELDALIA.PerformanceRigging.Core.Commands.Helpers
{
    /// <summary>Lets the user pick reference planes only.</summary>
    public class SelectionFilterReferencePlane : ISelectionFilter
    {
        public bool AllowElement(Element elem) => elem is ReferencePlane;

        public bool AllowReference(Reference reference, XYZ position) => false;
    }
}
