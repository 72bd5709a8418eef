// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A curve in model space between two end points.</summary>
    public abstract class Curve
    {
        public abstract bool IsBound { get; }

        public abstract double Length { get; }

        /// <summary>End point 0 or 1.</summary>
        public abstract XYZ GetEndPoint(int index);

        /// <summary>Points along the curve, from end 0 to end 1, close enough to draw it with straight segments.</summary>
        public abstract IList<XYZ> Tessellate();

        /// <summary>The same curve moved by the transform.</summary>
        internal abstract Curve Transformed(Transform transform);
    }

    /// <summary>A straight segment.</summary>
    public class Line : Curve
    {
        private readonly XYZ _start;
        private readonly XYZ _end;

        private Line(XYZ start, XYZ end)
        {
            _start = start;
            _end = end;
        }

        public override bool IsBound => true;

        public override double Length => _start.DistanceTo(_end);

        /// <summary>The segment from start to end; they must be apart.</summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.IsAlmostEqualTo(endpoint2))
            {
                throw new Exceptions.ArgumentException("The end points of a line must be apart.");
            }

            return new Line(endpoint1, endpoint2);
        }

        public override XYZ GetEndPoint(int index) => index switch
        {
            0 => _start,
            1 => _end,
            _ => throw new Exceptions.ArgumentException("A curve has end points 0 and 1.")
        };

        public override IList<XYZ> Tessellate() => new List<XYZ> { _start, _end };

        internal override Curve Transformed(Transform transform) =>
            new Line(transform.OfPoint(_start), transform.OfPoint(_end));

        internal XYZ Direction => (_end - _start).Normalize();
    }
}
