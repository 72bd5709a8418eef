// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>The parameters and types a family document defines for its types and instances.</summary>
    public class FamilyManager
    {
        private readonly Document _document;
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();
        private readonly List<FamilyType> _types = new List<FamilyType>();

        internal FamilyManager(Document document)
        {
            _document = document;
        }

        public IEnumerable<FamilyParameter> Parameters => _parameters.ToList();

        /// <summary>Host only: the category the family's types and instances are in.</summary>
        public BuiltInCategory FamilyCategory { get; set; } = BuiltInCategory.OST_GenericModel;

        internal IEnumerable<FamilyType> Types => _types.ToList();

        /// <summary>Adds a shared parameter from a shared-parameter file; its name must be new to the family.</summary>
        public FamilyParameter AddParameter(ExternalDefinition definition, ForgeTypeId groupTypeId, bool isInstance) =>
            Add(new FamilyParameter(new InternalDefinition(definition.Name, groupTypeId), definition.GUID, definition.StorageType, isInstance));

        /// <summary>Host only: adds a shared parameter, as the family file the host stands for holds it.</summary>
        public FamilyParameter AddParameter(string name, Guid guid, StorageType storageType, bool isInstance) =>
            Add(new FamilyParameter(new InternalDefinition(name, null), guid, storageType, isInstance));

        /// <summary>
        /// Host only: adds a type with its values by parameter name: the type parameters' values,
        /// and the values its instances' parameters start with. A parameter not named starts empty.
        /// </summary>
        public FamilyType NewType(string typeName, IDictionary<string, object> values)
        {
            if (_types.Any(type => type.Name == typeName))
            {
                throw new Exceptions.ArgumentException($"The family already has a type named \"{typeName}\".");
            }

            var added = new FamilyType(typeName, values);
            _document.Change(() => _types.Remove(added));
            _types.Add(added);
            return added;
        }

        private FamilyParameter Add(FamilyParameter added)
        {
            if (_parameters.Any(parameter => parameter.Definition.Name == added.Definition.Name))
            {
                throw new Exceptions.ArgumentException($"The family already has a parameter named \"{added.Definition.Name}\".");
            }

            _document.Change(() => _parameters.Remove(added));
            _parameters.Add(added);
            return added;
        }
    }

    /// <summary>A parameter of a family; shared when it was added from a shared-parameter file.</summary>
    public class FamilyParameter
    {
        internal FamilyParameter(Definition definition, Guid guid, StorageType storageType, bool isInstance)
        {
            Definition = definition;
            GUID = guid;
            StorageType = storageType;
            IsInstance = isInstance;
        }

        public Definition Definition { get; }

        public Guid GUID { get; }

        public bool IsShared => GUID != Guid.Empty;

        public bool IsInstance { get; }

        internal StorageType StorageType { get; }

        /// <summary>This parameter on an element of a family loaded into a project, with the type's value for it.</summary>
        internal Parameter NewParameter(Element element, FamilyType type) =>
            new Parameter(element, Definition.Name, GUID, StorageType, type.Value(Definition.Name, StorageType));
    }

    /// <summary>A type of a family document, with its parameter values by name.</summary>
    public class FamilyType
    {
        private readonly Dictionary<string, object> _values;

        internal FamilyType(string name, IDictionary<string, object> values)
        {
            Name = name;
            _values = new Dictionary<string, object>(values);
        }

        public string Name { get; }

        /// <summary>The value given for the parameter, as its storage type; null when none is given.</summary>
        internal object Value(string parameterName, StorageType storageType)
        {
            if (!_values.TryGetValue(parameterName, out object value))
            {
                return null;
            }

            return storageType switch
            {
                StorageType.Integer => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                StorageType.Double => Convert.ToDouble(value, CultureInfo.InvariantCulture),
                StorageType.String => Convert.ToString(value, CultureInfo.InvariantCulture),
                _ => value
            };
        }
    }
}
