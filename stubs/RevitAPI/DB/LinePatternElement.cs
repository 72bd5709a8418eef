// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A line pattern held in a document, named after its pattern.</summary>
    public class LinePatternElement : Element
    {
        /// <summary>Ids below zero belong to what Revit itself provides, such as the solid pattern.</summary>
        private static readonly ElementId SolidPatternId = new ElementId(-2);

        private LinePattern _pattern;

        private LinePatternElement(Document document) : base(document)
        {
        }

        /// <summary>Adds the pattern to the document; its name must not be in use by another pattern.</summary>
        public static LinePatternElement Create(Document document, LinePattern linePattern)
        {
            var element = new LinePatternElement(document) { Name = linePattern.Name };
            element._pattern = new LinePattern(linePattern.Name);
            element._pattern.SetSegments(linePattern.GetSegments());
            document.AddElement(element);
            return element;
        }

        /// <summary>The id of the built-in solid pattern, which no document holds as an element.</summary>
        public static ElementId GetSolidPatternId() => SolidPatternId;

        public LinePattern GetLinePattern()
        {
            var pattern = new LinePattern(_pattern.Name);
            pattern.SetSegments(_pattern.GetSegments());
            return pattern;
        }
    }
}
