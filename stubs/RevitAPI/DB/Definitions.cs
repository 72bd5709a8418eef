// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>What a parameter is called and, once in a family, the group it shows under.</summary>
    public abstract class Definition
    {
        private readonly ForgeTypeId _groupTypeId;

        protected Definition(string name, ForgeTypeId groupTypeId)
        {
            Name = name;
            _groupTypeId = groupTypeId;
        }

        public string Name { get; }

        public ForgeTypeId GetGroupTypeId() => _groupTypeId;
    }

    /// <summary>The definition of a parameter added to a family or project.</summary>
    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ForgeTypeId groupTypeId) : base(name, groupTypeId)
        {
        }
    }

    /// <summary>A parameter as the shared-parameter file defines it, under its GUID, with the kind of value it holds.</summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, Guid guid, StorageType storageType) : base(name, null)
        {
            GUID = guid;
            StorageType = storageType;
        }

        public Guid GUID { get; }

        internal StorageType StorageType { get; }
    }

    /// <summary>A group of the shared-parameter file and the definitions in it.</summary>
    public class DefinitionGroup
    {
        internal DefinitionGroup()
        {
        }

        public IList<Definition> Definitions { get; } = new List<Definition>();
    }
}
