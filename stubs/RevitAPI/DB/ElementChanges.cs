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
        private readonly HashSet<Element> _modified = new HashSet<Element>();
        private readonly List<Element> _deleted = new List<Element>();

        public bool IsEmpty => _added.Count == 0 && _modified.Count == 0 && _deleted.Count == 0;

        public void Added(Element element) => _added.Add(element);

        public ElementChanges Copy()
        {
            var copy = new ElementChanges();
            copy._added.AddRange(_added);
            copy._deleted.AddRange(_deleted);
            copy._modified.UnionWith(_modified);
            return copy;
        }

        public void Modified(Element element)
        {
            if (element.Id is not null && !_added.Contains(element))
            {
                _modified.Add(element);
            }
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
            ICollection<ElementId> Triggered(IEnumerable<Element> elements, ChangeType change) => elements
                .Where(element => triggers.Any(trigger => trigger.Change == change && trigger.Filter.PassesElement(element)))
                .Select(element => element.Id).ToList();

            return (Triggered(_added, ChangeType.Addition), Triggered(_modified, ChangeType.Any), Triggered(_deleted, ChangeType.Deletion));
        }
    }
}
