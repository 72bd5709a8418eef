// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The number a document gives an element. Ids compare by number, so collections of elements
    /// can be ordered by id.
    /// </summary>
    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        private readonly long _value;

        internal ElementId(long value)
        {
            _value = value;
        }

        /// <summary>The id no element has.</summary>
        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public int IntegerValue => (int)_value;

        public long Value => _value;

        public int CompareTo(ElementId other) => other is null ? 1 : _value.CompareTo(other._value);

        public bool Equals(ElementId other) => other is not null && _value == other._value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString();

        public static bool operator ==(ElementId left, ElementId right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }
}
