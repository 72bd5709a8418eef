// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Something a document holds: its id, its name, its category, the extensible-storage entities
    /// written to it (one per schema) and its parameters. Every change goes through the document,
    /// so it needs an open transaction and a roll back undoes it.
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

        /// <summary>Stays the same for the element's life, and is never given to another element.</summary>
        public string UniqueId { get; } = Guid.NewGuid().ToString();

        /// <summary>False once the element is deleted (or its addition undone).</summary>
        public bool IsValidObject => Document.GetElement(Id) == this;

        public Category Category { get; internal set; }

        /// <summary>The extent the host gave the element (host-only setter); null when it gave none.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

        /// <summary>Where the element is placed; null for elements that are not placed.</summary>
        public virtual Location Location => null;

        /// <summary>Names are unique among the elements that share a kind (see SharesNamesWith).</summary>
        public string Name
        {
            get => GetName();
            set
            {
                if (Document.Elements.Any(other => other != this && SharesNamesWith(other) && other.Name == value))
                {
                    throw new Exceptions.ArgumentException($"The name \"{value}\" is already in use.");
                }

                string old = _name;
                Document.Change(() => _name = old, this);
                _name = value;
            }
        }

        /// <summary>The parameters the element carries; filled by whatever creates the element.</summary>
        internal List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>The element this one belongs to and is deleted with, if any.</summary>
        internal virtual Element Owner => null;

        public static ChangeType GetChangeTypeAny() => ChangeType.Any;

        public static ChangeType GetChangeTypeElementAddition() => ChangeType.Addition;

        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.Deletion;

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
            }, this);
            _entities[guid] = entity.Copy();
        }

        /// <summary>Removes the element's entity of this schema; false when it had none.</summary>
        public bool DeleteEntity(Schema schema)
        {
            if (!_entities.TryGetValue(schema.GUID, out Entity old))
            {
                return false;
            }

            Document.Change(() => _entities[schema.GUID] = old, this);
            _entities.Remove(schema.GUID);
            return true;
        }

        internal bool HasEntity(Guid schemaGuid) => _entities.ContainsKey(schemaGuid);

        /// <summary>The element's parameter with this shared-parameter GUID, or null.</summary>
        public Parameter get_Parameter(Guid guid) => Parameters.FirstOrDefault(parameter => parameter.GUID == guid);

        /// <summary>The element's built-in parameter of this id, or null.</summary>
        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            Parameters.FirstOrDefault(parameter => parameter.BuiltInParameter == parameterId);

        /// <summary>Host only: the element's parameters, for printing.</summary>
        public IList<Parameter> GetOrderedParameters() => Parameters.ToList();

        internal virtual string GetName() => _name;

        /// <summary>A new element like this one, not yet in the document, for ElementTransformUtils.CopyElement.</summary>
        internal virtual Element NewCopy() => throw new Exceptions.ArgumentException($"Elements of class {GetType().Name} can't be copied.");

        /// <summary>Gives the copy this element's parameter values and entities.</summary>
        internal void CopyDataTo(Element copy)
        {
            copy.Parameters.Clear();
            copy.Parameters.AddRange(Parameters.Select(parameter => parameter.CopyFor(copy)));
            foreach (var pair in _entities)
            {
                copy._entities.Add(pair.Key, pair.Value.Copy());
            }
        }

        /// <summary>Whether the other element's name must differ from this one's: by default, elements of the same class.</summary>
        internal virtual bool SharesNamesWith(Element other) => other.GetType() == GetType();
    }
}
