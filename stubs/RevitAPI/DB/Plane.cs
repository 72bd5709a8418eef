// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A plane through an origin, with two perpendicular unit axes in it and its normal.</summary>
    public class Plane
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = xVec.CrossProduct(yVec);
        }

        public XYZ Origin { get; }

        public XYZ XVec { get; }

        public XYZ YVec { get; }

        public XYZ Normal { get; }

        /// <summary>
        /// The plane through the origin with this normal. Its X axis is the model's X axis where
        /// that lies in the plane, else the horizontal direction in the plane.
        /// </summary>
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ horizontal = XYZ.BasisZ.CrossProduct(n);
            XYZ xVec = Math.Abs(XYZ.BasisX.DotProduct(n)) < XYZ.Tolerance || horizontal.Length < XYZ.Tolerance
                ? XYZ.BasisX
                : horizontal.Normalize();
            return new Plane(origin, xVec, n.CrossProduct(xVec));
        }

        /// <summary>The plane through the origin spanned by the direction and a second direction not along it.</summary>
        internal static Plane Through(XYZ origin, XYZ direction, XYZ across)
        {
            XYZ xVec = direction.Normalize();
            XYZ yVec = (across - xVec * across.DotProduct(xVec)).Normalize();
            return new Plane(origin, xVec, yVec);
        }

        /// <summary>The distance of the point from the plane, on the side the normal points to when positive.</summary>
        internal double SignedDistanceTo(XYZ point) => (point - Origin).DotProduct(Normal);
    }

    /// <summary>A plane held in a document, that curves are drawn and instances placed on.</summary>
    public class SketchPlane : Element
    {
        private readonly Plane _plane;

        private SketchPlane(Document document, Plane plane) : base(document)
        {
            _plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane)
        {
            var sketchPlane = new SketchPlane(document, plane);
            document.AddElement(sketchPlane);
            return sketchPlane;
        }

        public Plane GetPlane() => _plane;

        /// <summary>Sketch planes are not told apart by name.</summary>
        internal override bool SharesNamesWith(Element other) => false;
    }

    /// <summary>A named plane the user draws between a bubble end and a free end, standing along a cut direction.</summary>
    public class ReferencePlane : Element
    {
        private readonly Plane _plane;

        internal ReferencePlane(Document document, Plane plane) : base(document)
        {
            _plane = plane;
        }

        public Plane GetPlane() => _plane;
    }
}
