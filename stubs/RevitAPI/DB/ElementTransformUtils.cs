// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>Copies placed elements.</summary>
    public static class ElementTransformUtils
    {
        /// <summary>
        /// Adds a copy of the element, with its parameter values and entities, moved by the
        /// translation; gives the copy's id.
        /// </summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementId, XYZ translation)
        {
            Element element = document.GetElement(elementId) ?? throw new Exceptions.ArgumentException($"The document holds no element {elementId}.");
            Element copy = element.NewCopy();
            element.CopyDataTo(copy);
            document.AddElement(copy);
            copy.Location.Move(translation);
            return new List<ElementId> { copy.Id };
        }
    }
}
