// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A family loaded into a project.</summary>
    public class Family : Element
    {
        internal Family(Document document) : base(document)
        {
        }
    }
}
