// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Collections;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// The values of one schema's fields, as written to an element. An entity made without a
    /// schema is invalid: it is what an element gives back for a schema it does not carry. Values
    /// are copied in and out, so a changed dictionary or entity changes nothing stored until it is
    /// set again.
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

        /// <summary>A new, empty entity of the schema.</summary>
        public Entity(Schema schema)
        {
            Schema = schema ?? throw new Exceptions.ArgumentNullException(nameof(schema));
        }

        /// <summary>The entity's schema; null for an invalid entity.</summary>
        public Schema Schema { get; }

        public bool IsValid() => Schema is not null;

        /// <summary>True when the field belongs to this entity's schema.</summary>
        public bool RecognizedField(Field field) => IsValid() && field is not null && Schema.GetField(field.FieldName) == field;

        public FieldType Get<FieldType>(string fieldName) => Get<FieldType>(Schema?.GetField(fieldName));

        /// <summary>
        /// The field's value; a field never set gives its type's default, a string field "", an
        /// entity field an invalid entity and a map field an empty dictionary.
        /// </summary>
        public FieldType Get<FieldType>(Field field)
        {
            Check<FieldType>(field);

            if (_values.TryGetValue(field.FieldName, out object value))
            {
                return (FieldType)CopyOf(value);
            }

            if (field.KeyType is not null)
            {
                return (FieldType)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
            }

            return typeof(FieldType) == typeof(string) ? (FieldType)(object)string.Empty
                : typeof(FieldType) == typeof(Entity) ? (FieldType)(object)new Entity()
                : default;
        }

        public void Set<FieldType>(Field field, FieldType value)
        {
            Check<FieldType>(field);
            IEnumerable<Entity> entities = value switch
            {
                Entity entity => new[] { entity },
                IDictionary map when field.ValueType == typeof(Entity) => map.Values.Cast<Entity>(),
                _ => Enumerable.Empty<Entity>()
            };
            if (field.SubSchemaGuid != Guid.Empty && entities.Any(entity => entity.Schema?.GUID != field.SubSchemaGuid))
            {
                throw new Exceptions.ArgumentException($"Field \"{field.FieldName}\" holds entities of schema {field.SubSchemaGuid} only.");
            }

            _values[field.FieldName] = CopyOf(value);
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in _values)
            {
                copy._values.Add(pair.Key, CopyOf(pair.Value));
            }

            return copy;
        }

        /// <summary>Entities and dictionaries are copied; other values are values already.</summary>
        private static object CopyOf(object value)
        {
            switch (value)
            {
                case Entity entity:
                    return entity.IsValid() ? entity.Copy() : new Entity();
                case IDictionary map:
                    var copy = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(map.GetType().GetGenericArguments()));
                    foreach (DictionaryEntry entry in map)
                    {
                        copy.Add(entry.Key, CopyOf(entry.Value));
                    }

                    return copy;
                default:
                    return value;
            }
        }

        /// <summary>A value is read or written only through a field of the entity's schema, as the field's own type.</summary>
        private void Check<FieldType>(Field field)
        {
            if (!RecognizedField(field))
            {
                throw new Exceptions.ArgumentException($"The field is not part of schema \"{Schema?.SchemaName}\".");
            }

            if (typeof(FieldType) != field.AccessType)
            {
                throw new Exceptions.ArgumentException(
                    $"Field \"{field.FieldName}\" holds {field.AccessType.Name} values, not {typeof(FieldType).Name}.");
            }
        }
    }
}
