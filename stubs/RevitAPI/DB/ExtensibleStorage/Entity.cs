// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// The values of one schema's fields, as written to an element. An entity made without a
    /// schema is invalid: it is what an element gives back for a schema it does not carry.
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal Entity()
        {
        }

        /// <summary>A new, empty entity of the registered schema with this GUID.</summary>
        public Entity(Guid schemaGuid)
            : this(Schema.Lookup(schemaGuid) ?? throw new Exceptions.ArgumentException($"No schema is registered under GUID {schemaGuid}."))
        {
        }

        private Entity(Schema schema)
        {
            Schema = schema;
        }

        internal Schema Schema { get; }

        public bool IsValid() => Schema is not null;

        /// <summary>True when the field belongs to this entity's schema.</summary>
        public bool RecognizedField(Field field) => IsValid() && field is not null && Schema.GetField(field.FieldName) == field;

        public FieldType Get<FieldType>(string fieldName) => Get<FieldType>(Schema?.GetField(fieldName));

        /// <summary>The field's value; a field never set gives its type's default, and a string field "".</summary>
        public FieldType Get<FieldType>(Field field)
        {
            Check<FieldType>(field);

            if (_values.TryGetValue(field.FieldName, out object value))
            {
                return (FieldType)value;
            }

            return typeof(FieldType) == typeof(string) ? (FieldType)(object)string.Empty : default;
        }

        public void Set<FieldType>(Field field, FieldType value)
        {
            Check<FieldType>(field);
            _values[field.FieldName] = value;
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in _values)
            {
                copy._values.Add(pair.Key, pair.Value);
            }

            return copy;
        }

        /// <summary>A value is read or written only through a field of the entity's schema, as the field's own type.</summary>
        private void Check<FieldType>(Field field)
        {
            if (!RecognizedField(field))
            {
                throw new Exceptions.ArgumentException($"The field is not part of schema \"{Schema?.SchemaName}\".");
            }

            if (typeof(FieldType) != field.ValueType)
            {
                throw new Exceptions.ArgumentException(
                    $"Field \"{field.FieldName}\" holds {field.ValueType.Name} values, not {typeof(FieldType).Name}.");
            }
        }
    }
}
