using System;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
    /// <summary>
    /// Builds and registers an Extensible Storage schema field by field, and finds a registered
    /// one by GUID or by name.
    /// </summary>
    public class RevitSchema
    {
        private readonly SchemaBuilder _builder;

        /// <summary>The registered schema; null until <see cref="Create"/> has run.</summary>
        public Schema Schema { get; private set; }

        public RevitSchema(Guid guid, string name)
        {
            _builder = new SchemaBuilder(guid);
            _builder.SetSchemaName(name);
        }

        private RevitSchema(Schema schema)
        {
            Schema = schema;
        }

        /// <summary>Adds a field holding one value of the given type.</summary>
        public void RegisterSimpleField(string name, Type type, string documentation)
        {
            _builder.AddSimpleField(name, type).SetDocumentation(documentation);
        }

        /// <summary>Registers the schema. Throws when its GUID is already registered.</summary>
        public void Create()
        {
            Schema = _builder.Finish();
        }

        /// <summary>The schema registered under this GUID, or null.</summary>
        public static RevitSchema GetRevitSchema(Guid guid)
        {
            Schema schema = Schema.Lookup(guid);
            return schema is null ? null : new RevitSchema(schema);
        }

        /// <summary>The first schema registered under this name, whatever its GUID, or null.</summary>
        public static RevitSchema GetRevitSchema(string name)
        {
            Schema schema = Schema.ListSchemas().FirstOrDefault(registered => registered.SchemaName == name);
            return schema is null ? null : new RevitSchema(schema);
        }
    }
}
