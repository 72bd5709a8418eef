// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Passes the elements that carry an entity of the schema with this GUID.</summary>
    public class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid _schemaGuid;

        public ExtensibleStorageFilter(Guid schemaGuid)
        {
            _schemaGuid = schemaGuid;
        }

        internal override bool PassesElement(Element element) => element.HasEntity(_schemaGuid);
    }
}
