// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A test a collector applies to each element.</summary>
    public abstract class ElementFilter
    {
        internal abstract bool PassesElement(Element element);
    }
}
