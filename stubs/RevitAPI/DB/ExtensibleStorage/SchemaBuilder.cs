// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Collects a schema's name and fields, then registers it under its GUID.</summary>
    public class SchemaBuilder
    {
        /// <summary>The types a simple field can hold; anything else (a char, an enum) must be converted first.</summary>
        private static readonly Type[] SimpleTypes =
        {
            typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double),
            typeof(string), typeof(Guid), typeof(ElementId), typeof(Entity)
        };

        private readonly Guid _guid;
        private readonly List<FieldBuilder> _fields = new List<FieldBuilder>();
        private string _schemaName;

        public SchemaBuilder(Guid guid)
        {
            _guid = guid;
        }

        public void SetSchemaName(string schemaName)
        {
            _schemaName = schemaName;
        }

        /// <summary>The stand-in runs one add-in at a time, so it keeps no vendor and checks no access level.</summary>
        public void SetVendorId(string vendorId)
        {
        }

        public void SetReadAccessLevel(AccessLevel accessLevel)
        {
        }

        public void SetWriteAccessLevel(AccessLevel accessLevel)
        {
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(fieldName, null, fieldType);

        /// <summary>A field holding a dictionary; keys can't be doubles, floats or entities.</summary>
        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType)
        {
            if (!SimpleTypes.Contains(keyType) || keyType == typeof(double) || keyType == typeof(float) || keyType == typeof(Entity))
            {
                throw new Exceptions.ArgumentException($"A map can't have keys of type {keyType}.");
            }

            return Add(fieldName, keyType, valueType);
        }

        /// <summary>Registers the schema; fails when it has no name or its GUID is taken.</summary>
        public Schema Finish()
        {
            if (string.IsNullOrEmpty(_schemaName))
            {
                throw new Exceptions.InvalidOperationException("A schema needs a name.");
            }

            var schema = new Schema(_guid, _schemaName, _fields.Select(field => field.Build()));
            Schema.Register(schema);
            return schema;
        }

        private FieldBuilder Add(string fieldName, Type keyType, Type valueType)
        {
            if (!SimpleTypes.Contains(valueType))
            {
                throw new Exceptions.ArgumentException($"A field can't hold values of type {valueType}.");
            }

            if (_fields.Any(field => field.FieldName == fieldName))
            {
                throw new Exceptions.ArgumentException($"The schema already has a field named \"{fieldName}\".");
            }

            var builder = new FieldBuilder(fieldName, keyType, valueType);
            _fields.Add(builder);
            return builder;
        }
    }

    /// <summary>Who may read or write a schema's entities.</summary>
    public enum AccessLevel
    {
        Public,
        Vendor
    }

    /// <summary>One field of a schema being built.</summary>
    public class FieldBuilder
    {
        private readonly Type _keyType;
        private readonly Type _valueType;
        private Guid _subSchemaGuid;

        internal FieldBuilder(string fieldName, Type keyType, Type valueType)
        {
            FieldName = fieldName;
            _keyType = keyType;
            _valueType = valueType;
        }

        internal string FieldName { get; }

        /// <summary>The stand-in keeps no documentation: nothing reads it back.</summary>
        public FieldBuilder SetDocumentation(string documentation) => this;

        /// <summary>For a field of entities: the schema its entities must be of.</summary>
        public FieldBuilder SetSubSchemaGUID(Guid guid)
        {
            if (_valueType != typeof(Entity))
            {
                throw new Exceptions.InvalidOperationException($"Field \"{FieldName}\" does not hold entities.");
            }

            _subSchemaGuid = guid;
            return this;
        }

        internal Field Build() => new Field(FieldName, _keyType, _valueType, _subSchemaGuid);
    }
}
