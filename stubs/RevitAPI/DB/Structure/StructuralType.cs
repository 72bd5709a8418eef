// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>What structural role a placed instance plays; the project places none but non-structural ones.</summary>
    public enum StructuralType
    {
        NonStructural
    }
}
