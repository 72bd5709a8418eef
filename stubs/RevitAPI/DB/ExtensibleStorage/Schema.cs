// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// A registered layout of named, typed fields under a GUID. Schemas belong to the session, not
    /// to a document: once registered, a GUID keeps its schema until the session ends, or until
    /// Document.EraseSchemaAndAllEntities erases it.
    /// </summary>
    public class Schema : IDisposable
    {
        private static readonly List<Schema> Registered = new List<Schema>();

        private readonly Dictionary<string, Field> _fields;

        internal Schema(Guid guid, string schemaName, IEnumerable<Field> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            _fields = fields.ToDictionary(field => field.FieldName);
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        /// <summary>The field of this name, or null.</summary>
        public Field GetField(string fieldName)
        {
            return _fields.TryGetValue(fieldName, out Field field) ? field : null;
        }

        /// <summary>The schema's fields; read by the host as it prints what is stored.</summary>
        public IList<Field> ListFields() => _fields.Values.ToList();

        /// <summary>The schema registered under this GUID, or null.</summary>
        public static Schema Lookup(Guid guid)
        {
            lock (Registered)
            {
                return Registered.FirstOrDefault(schema => schema.GUID == guid);
            }
        }

        /// <summary>Every registered schema, in the order they were registered.</summary>
        public static IList<Schema> ListSchemas()
        {
            lock (Registered)
            {
                return Registered.ToList();
            }
        }

        /// <summary>A schema holds nothing to release; it stays registered.</summary>
        public void Dispose()
        {
        }

        internal static void Unregister(Schema schema)
        {
            lock (Registered)
            {
                Registered.Remove(schema);
            }
        }

        internal static void Register(Schema schema)
        {
            lock (Registered)
            {
                if (Registered.Any(registered => registered.GUID == schema.GUID))
                {
                    throw new Exceptions.InvalidOperationException($"A schema with GUID {schema.GUID} is already registered.");
                }

                Registered.Add(schema);
            }
        }
    }
}
