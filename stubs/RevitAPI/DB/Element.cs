// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Something a document holds: its id, its name, the extensible-storage entities written to it
    /// (one per schema) and its parameters. Every change goes through the document, so it needs an
    /// open transaction and a roll back undoes it.
    /// </summary>
    public abstract class Element
    {
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();
        private string _name = string.Empty;

        protected Element(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>Given when the element is added to its document.</summary>
        public ElementId Id { get; internal set; }

        /// <summary>Names are unique among the document's elements of the same kind.</summary>
        public string Name
        {
            get => _name;
            set
            {
                if (Document.Elements.Any(other => other != this && other.GetType() == GetType() && other.Name == value))
                {
                    throw new Exceptions.ArgumentException($"The name \"{value}\" is already in use.");
                }

                string old = _name;
                Document.Change(() => _name = old);
                _name = value;
            }
        }

        /// <summary>The parameters the element carries; filled by whatever creates the element.</summary>
        internal List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>A copy of the element's entity of this schema; an invalid entity when it has none.</summary>
        public Entity GetEntity(Schema schema)
        {
            if (schema is null)
            {
                throw new Exceptions.ArgumentNullException(nameof(schema));
            }

            return _entities.TryGetValue(schema.GUID, out Entity entity) ? entity.Copy() : new Entity();
        }

        /// <summary>Stores a copy of the entity, replacing the element's entity of the same schema.</summary>
        public void SetEntity(Entity entity)
        {
            if (entity is null || !entity.IsValid())
            {
                throw new Exceptions.ArgumentException("Only a valid entity can be set on an element.");
            }

            Guid guid = entity.Schema.GUID;
            bool had = _entities.TryGetValue(guid, out Entity old);
            Document.Change(() =>
            {
                if (had) _entities[guid] = old;
                else _entities.Remove(guid);
            });
            _entities[guid] = entity.Copy();
        }

        /// <summary>Removes the element's entity of this schema; false when it had none.</summary>
        public bool DeleteEntity(Schema schema)
        {
            if (!_entities.TryGetValue(schema.GUID, out Entity old))
            {
                return false;
            }

            Document.Change(() => _entities[schema.GUID] = old);
            _entities.Remove(schema.GUID);
            return true;
        }

        internal bool HasEntity(Guid schemaGuid) => _entities.ContainsKey(schemaGuid);

        /// <summary>The element's parameter with this shared-parameter GUID, or null.</summary>
        public Parameter get_Parameter(Guid guid) => Parameters.FirstOrDefault(parameter => parameter.GUID == guid);
    }
}
