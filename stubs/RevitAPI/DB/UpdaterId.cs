// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>Identifies an add-in.</summary>
    public class AddInId
    {
        public AddInId(Guid guid)
        {
            Guid = guid;
        }

        internal Guid Guid { get; }
    }

    /// <summary>Identifies one updater of an add-in; ids with the same add-in and GUID are equal.</summary>
    public class UpdaterId : IEquatable<UpdaterId>
    {
        private readonly Guid _addInGuid;
        private readonly Guid _guid;

        public UpdaterId(AddInId addInId, Guid guid)
        {
            _addInGuid = addInId.Guid;
            _guid = guid;
        }

        public bool Equals(UpdaterId other) => other is not null && _addInGuid == other._addInGuid && _guid == other._guid;

        public override bool Equals(object obj) => Equals(obj as UpdaterId);

        public override int GetHashCode() => _addInGuid.GetHashCode() ^ _guid.GetHashCode();
    }
}
