using Autodesk.Revit.DB;

namespace ELDALIA.PerformanceRigging.Core.Commands.Helpers
{
    /// <summary>
    /// The reference plane that linesets are located from. A lineset's distance is measured from
    /// the plane along its normal, so a negative distance lies behind the plane. A lineset names its
    /// locator plane in its reference plane parameter.
    /// </summary>
    public class LinesetLocator
    {
        private readonly ReferencePlane _referencePlane;

        public LinesetLocator(ReferencePlane referencePlane)
        {
            _referencePlane = referencePlane;
        }

        public string LocatorName => _referencePlane.Name;

        /// <summary>The locator of the plane the lineset names; null when it names none the document has.</summary>
        public static LinesetLocator GetLocator(Lineset lineset)
        {
            Element e = lineset.LinesetElement;
            string name = e.get_Parameter(RiggingSharedParameterSettings.LinesetReferencePlaneGuid)?.AsString();
            ReferencePlane rp = new FilteredElementCollector(e.Document).OfClass(typeof(ReferencePlane))
                .Cast<ReferencePlane>()
                .FirstOrDefault(plane => !string.IsNullOrEmpty(name) && plane.Name == name);
            return rp == null ? null : new LinesetLocator(rp);
        }

        /// <summary>The move that takes a lineset from one distance from the plane to another.</summary>
        public XYZ GetTranslation(double fromDistance, double toDistance)
        {
            return _referencePlane.GetPlane().Normal * (toDistance - fromDistance);
        }

        /// <summary>The document's linesets no further from the plane than the distance, on either side.</summary>
        public IList<Lineset> GetLinesetsWithinDistance(double distance)
        {
            return LinesetHelper.RetreiveLinesets(_referencePlane.Document)
                .Where(ls => Math.Abs(DistanceFrom(_referencePlane, ls)) <= distance)
                .ToList();
        }

        /// <summary>Writes the lineset's distance from the plane to its distance parameter; a transaction must be open.</summary>
        public void UpdateLinesetDistanceParameter(Lineset lineset, ReferencePlane referencePlane)
        {
            lineset.LinesetElement.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).Set(DistanceFrom(referencePlane, lineset));
        }

        private static double DistanceFrom(ReferencePlane referencePlane, Lineset lineset)
        {
            Plane plane = referencePlane.GetPlane();
            XYZ point = ((LocationPoint)lineset.LinesetElement.Location).Point;
            return (point - plane.Origin).DotProduct(plane.Normal);
        }
    }
}
