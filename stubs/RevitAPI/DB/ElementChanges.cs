// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A kind of change to an element that an updater can be triggered by.</summary>
    public class ChangeType
    {
        internal static readonly ChangeType Addition = new ChangeType();
        internal static readonly ChangeType Deletion = new ChangeType();

        /// <summary>Any modification of an element that stays in the document.</summary>
        internal static readonly ChangeType Any = new ChangeType();

        /// <summary>A modification that moves or reshapes an element.</summary>
        internal static readonly ChangeType Geometry = new ChangeType();

        private ChangeType()
        {
        }
    }

    /// <summary>
    /// The elements a transaction (or an updater run inside it) added, modified and deleted. An
    /// element added and then changed or deleted in the same batch counts only as what it ends as.
    /// </summary>
    internal class ElementChanges
    {
        private readonly List<Element> _added = new List<Element>();
        private readonly Dictionary<Element, bool> _modified = new Dictionary<Element, bool>();
        private readonly List<Element> _deleted = new List<Element>();

        public bool IsEmpty => _added.Count == 0 && _modified.Count == 0 && _deleted.Count == 0;

        public void Added(Element element) => _added.Add(element);

        public ElementChanges Copy()
        {
            var copy = new ElementChanges();
            copy._added.AddRange(_added);
            copy._deleted.AddRange(_deleted);
            foreach (KeyValuePair<Element, bool> pair in _modified)
            {
                copy._modified.Add(pair.Key, pair.Value);
            }
            return copy;
        }

        /// <summary>Records a modification; geometry tells whether the element moved or changed shape.</summary>
        public void Modified(Element element, bool geometry)
        {
            if (element.Id is null || _added.Contains(element))
            {
                return;
            }

            _modified[element] = geometry || _modified.TryGetValue(element, out bool moved) && moved;
        }

        public void Deleted(Element element)
        {
            _modified.Remove(element);
            if (!_added.Remove(element))
            {
                _deleted.Add(element);
            }
        }

        /// <summary>The ids of the changes that one of the triggers, a filter with a change type, covers.</summary>
        public (ICollection<ElementId> Added, ICollection<ElementId> Modified, ICollection<ElementId> Deleted) Matching(
            IList<(ElementFilter Filter, ChangeType Change)> triggers)
        {
            bool Triggered(Element element, Func<ChangeType, bool> change) =>
                triggers.Any(trigger => change(trigger.Change) && trigger.Filter.PassesElement(element));

            return (
                _added.Where(element => Triggered(element, change => change == ChangeType.Addition)).Select(element => element.Id).ToList(),
                _modified.Where(pair => Triggered(pair.Key, change => change == ChangeType.Any || change == ChangeType.Geometry && pair.Value))
                    .Select(pair => pair.Key.Id).ToList(),
                _deleted.Where(element => Triggered(element, change => change == ChangeType.Deletion)).Select(element => element.Id).ToList());
        }
    }
}
