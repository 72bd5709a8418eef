// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// A named field of a schema: a simple field holds one value of its value type, a map field
    /// a dictionary from its key type to its value type. A field of entities holds entities of its
    /// sub-schema, when one is set.
    /// </summary>
    public class Field
    {
        internal Field(string fieldName, Type keyType, Type valueType, Guid subSchemaGuid)
        {
            FieldName = fieldName;
            KeyType = keyType;
            ValueType = valueType;
            SubSchemaGuid = subSchemaGuid;
        }

        public string FieldName { get; }

        public Type ValueType { get; }

        /// <summary>The key type of a map field; null for a simple field.</summary>
        public Type KeyType { get; }

        internal Guid SubSchemaGuid { get; }

        /// <summary>The type values are read and written as.</summary>
        internal Type AccessType => KeyType is null ? ValueType : typeof(IDictionary<,>).MakeGenericType(KeyType, ValueType);
    }
}
