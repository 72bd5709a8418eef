// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>What the user picked: an element.</summary>
    public class Reference
    {
        internal Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }
    }

    /// <summary>The elements Revit hands a command; the stand-in's host hands an empty set.</summary>
    public class ElementSet
    {
    }

    /// <summary>The categories of the selection, handed to an availability check; the stand-in's host hands an empty set.</summary>
    public class CategorySet
    {
    }
}
