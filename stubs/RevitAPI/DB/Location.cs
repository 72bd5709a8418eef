// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>Where an element is placed; moving or rotating it moves the element.</summary>
    public abstract class Location
    {
        /// <summary>The element placed here; set when the element is made.</summary>
        internal Element Element { get; set; }

        /// <summary>Rotates the element by the angle (radians, counter-clockwise) about the axis.</summary>
        public bool Rotate(Line axis, double angle) =>
            Apply(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.GetEndPoint(0)));

        public bool Move(XYZ translation) => Apply(Transform.CreateTranslation(translation));

        internal abstract bool Apply(Transform transform);
    }

    /// <summary>A location by a point, with the direction of the element's X axis there.</summary>
    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point, XYZ hand)
        {
            Point = point;
            Hand = hand;
        }

        public XYZ Point { get; private set; }

        internal XYZ Hand { get; private set; }

        internal override bool Apply(Transform transform)
        {
            (XYZ point, XYZ hand) = (Point, Hand);
            Element.Document.Change(() => (Point, Hand) = (point, hand), Element);
            Point = transform.OfPoint(point);
            Hand = transform.OfVector(hand);
            return true;
        }
    }

    /// <summary>A location by a curve, as of a model line.</summary>
    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; private set; }

        internal override bool Apply(Transform transform)
        {
            Curve curve = Curve;
            Element.Document.Change(() => Curve = curve, Element);
            Curve = curve.Transformed(transform);
            return true;
        }
    }
}
