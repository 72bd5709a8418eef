// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.

namespace Autodesk.Revit.DB
{
    /// <summary>The parameters a family document defines for its types and instances.</summary>
    public class FamilyManager
    {
        private readonly Document _document;
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();

        internal FamilyManager(Document document)
        {
            _document = document;
        }

        public IEnumerable<FamilyParameter> Parameters => _parameters.ToList();

        /// <summary>Adds a shared parameter from a shared-parameter file; its name must be new to the family.</summary>
        public FamilyParameter AddParameter(ExternalDefinition definition, ForgeTypeId groupTypeId, bool isInstance)
        {
            if (_parameters.Any(parameter => parameter.Definition.Name == definition.Name))
            {
                throw new Exceptions.ArgumentException($"The family already has a parameter named \"{definition.Name}\".");
            }

            var added = new FamilyParameter(new InternalDefinition(definition.Name, groupTypeId), definition.GUID, isInstance);
            _document.Change(() => _parameters.Remove(added));
            _parameters.Add(added);
            return added;
        }
    }

    /// <summary>A parameter of a family; shared when it was added from a shared-parameter file.</summary>
    public class FamilyParameter
    {
        internal FamilyParameter(Definition definition, Guid guid, bool isInstance)
        {
            Definition = definition;
            GUID = guid;
            IsInstance = isInstance;
        }

        public Definition Definition { get; }

        public Guid GUID { get; }

        public bool IsShared => GUID != Guid.Empty;

        public bool IsInstance { get; }
    }
}
