using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// A lineset: a family instance carrying the lineset shared parameters
    /// (RiggingSharedParameterSettings). Its distance is measured from its locator plane along the
    /// plane's normal; its number is text. A legacy lineset has no number parameter: its name
    /// parameter is its designation.
    /// </summary>
    public class Lineset
    {
        private readonly Document _doc;

        public Lineset(Document doc, Element e)
        {
            _doc = doc;
            LinesetElement = e;
            IsValid = IsValidLineset(e);
        }

        public Element LinesetElement { get; }

        public bool IsValid { get; }

        public double Distance => LinesetElement.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid)?.AsDouble() ?? 0;

        /// <summary>The number the lineset's text holds; 0 when it holds none.</summary>
        public int Number =>
            int.TryParse(LinesetElement.get_Parameter(IsLegacyLineset ? RiggingSharedParameterSettings.LinesetNameGuid : RiggingSharedParameterSettings.LinesetNumberGuid)?.AsString(), out int number)
                ? number
                : 0;

        public bool IsLegacyLineset => LinesetElement.get_Parameter(RiggingSharedParameterSettings.LinesetNumberGuid) == null;

        public bool UseDynamicScheduling => LinesetElement.get_Parameter(RiggingSharedParameterSettings.DynamicSchedulingGuid)?.AsInteger() == 1;

        /// <summary>The document's venue that the lineset's Venue parameter names; null when none.</summary>
        public Venue Venue =>
            RevitVenue.GetVenuesFromDocument(_doc)
                .FirstOrDefault(venue => venue.Description == LinesetElement.get_Parameter(RevitSystemSettings.VenueGuid)?.AsString());

        /// <summary>Changes the document, so a transaction must be open.</summary>
        public void SetDynamicScheduling(bool useDynamicScheduling)
        {
            LinesetElement.get_Parameter(RiggingSharedParameterSettings.DynamicSchedulingGuid).Set(useDynamicScheduling ? 1 : 0);
        }

        public static bool IsValidLineset(Element e)
        {
            return e is FamilyInstance && e.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid) != null;
        }

        /// <summary>Asks the user to pick a lineset; null when the pick is cancelled.</summary>
        public static Lineset UserSelectLineset(UIDocument uidoc)
        {
            try
            {
                Reference picked = uidoc.Selection.PickObject(ObjectType.Element, new LinesetSelectionFilter());
                return new Lineset(uidoc.Document, uidoc.Document.GetElement(picked));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        private class LinesetSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem) => IsValidLineset(elem);

            public bool AllowReference(Reference reference, XYZ position) => false;
        }
    }
}
