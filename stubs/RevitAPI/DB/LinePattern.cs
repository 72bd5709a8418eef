// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    public enum LinePatternSegmentType
    {
        Dash,
        Space,
        Dot
    }

    /// <summary>One dash, space or dot of a line pattern, with its length.</summary>
    public class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length)
        {
            Type = type;
            Length = length;
        }

        public LinePatternSegmentType Type { get; }

        public double Length { get; }
    }

    /// <summary>A named sequence of segments, the definition a line-pattern element holds.</summary>
    public class LinePattern
    {
        private List<LinePatternSegment> _segments = new List<LinePatternSegment>();

        public LinePattern(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IList<LinePatternSegment> GetSegments() => _segments.ToList();

        public void SetSegments(IList<LinePatternSegment> segments)
        {
            _segments = segments.ToList();
        }
    }
}
