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

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (!SimpleTypes.Contains(fieldType))
            {
                throw new Exceptions.ArgumentException($"A field can't hold values of type {fieldType}.");
            }

            if (_fields.Any(field => field.FieldName == fieldName))
            {
                throw new Exceptions.ArgumentException($"The schema already has a field named \"{fieldName}\".");
            }

            var builder = new FieldBuilder(fieldName, fieldType);
            _fields.Add(builder);
            return builder;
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
    }

    /// <summary>One field of a schema being built.</summary>
    public class FieldBuilder
    {
        private readonly Type _valueType;

        internal FieldBuilder(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            _valueType = valueType;
        }

        internal string FieldName { get; }

        /// <summary>The stand-in keeps no documentation: nothing reads it back.</summary>
        public FieldBuilder SetDocumentation(string documentation) => this;

        internal Field Build() => new Field(FieldName, _valueType);
    }
}
