// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>An element that is a type of other elements (a family symbol, a line style's type, ...).</summary>
    public abstract class ElementType : Element
    {
        protected ElementType(Document document) : base(document)
        {
        }
    }
}
