// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>A named field of a schema and the type of value it holds.</summary>
    public class Field
    {
        internal string FieldName { get; }

        public Type ValueType { get; }

        internal Field(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }
    }
}
