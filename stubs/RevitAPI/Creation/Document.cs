// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    /// <summary>Makes new elements in a document (Document.Create).</summary>
    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document)
        {
            _document = document;
        }

        /// <summary>Places an instance on the host's plane (a sketch plane), its X axis along the plane's.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) =>
            NewFamilyInstance(location, symbol, PlaneOf(host).XVec, host, structuralType);

        /// <summary>
        /// Places an instance on the host's plane (a sketch plane), at the location's foot on it, its
        /// X axis along the reference direction.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            Plane plane = PlaneOf(host);
            XYZ inPlane = referenceDirection - plane.Normal * referenceDirection.DotProduct(plane.Normal);
            return FamilyInstance.Place(symbol, location - plane.Normal * plane.SignedDistanceTo(location), inPlane.Normalize());
        }

        /// <summary>Draws the curve on the sketch plane, which it must lie in.</summary>
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            Plane plane = sketchPlane.GetPlane();
            if (geometryCurve.Tessellate().Any(point => Math.Abs(plane.SignedDistanceTo(point)) > 1e-6))
            {
                throw new Exceptions.ArgumentException("The curve does not lie in the sketch plane.");
            }

            var curve = new ModelCurve(sketchPlane, geometryCurve);
            _document.AddElement(curve);
            return curve;
        }

        /// <summary>
        /// Host only: adds a reference plane of the model, through the line from the bubble end to
        /// the free end, standing along the cut vector; the view is where the user drew it.
        /// </summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            var referencePlane = new ReferencePlane(_document, Plane.Through(bubbleEnd, freeEnd - bubbleEnd, cutVec));
            _document.AddElement(referencePlane);
            return referencePlane;
        }

        private static Plane PlaneOf(Element host) =>
            (host as SketchPlane)?.GetPlane() ?? throw new Exceptions.ArgumentException("An instance is placed on a sketch plane.");
    }
}
