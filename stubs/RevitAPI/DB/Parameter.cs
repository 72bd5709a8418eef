// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A value an element carries under a shared-parameter GUID.</summary>
    public class Parameter
    {
        internal Parameter(Guid guid)
        {
            GUID = guid;
        }

        internal Guid GUID { get; }
    }
}
