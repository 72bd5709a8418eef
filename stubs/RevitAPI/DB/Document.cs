// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A project or family document: its elements by id, and the transaction that is open on it.
    /// While a transaction is open every change records how to undo itself, so a roll back restores
    /// the document as it was when the transaction started.
    /// </summary>
    public class Document
    {
        private readonly SortedDictionary<ElementId, Element> _elements = new SortedDictionary<ElementId, Element>();
        private long _nextId = 1;
        private List<Action> _undo;

        /// <summary>Host and tests only: a new empty document, as Revit opens or creates one.</summary>
        public Document(Application application, string title, bool isFamilyDocument = false)
        {
            Application = application;
            Title = title;
            IsFamilyDocument = isFamilyDocument;
            FamilyManager = isFamilyDocument ? new FamilyManager(this) : null;
        }

        public Application Application { get; }

        public string Title { get; }

        public bool IsFamilyDocument { get; }

        /// <summary>Set by the host only, for a document opened as a link.</summary>
        public bool IsLinked { get; set; }

        /// <summary>Set by the host only, for a document opened read-only.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>True while a transaction is open.</summary>
        public bool IsModifiable => _undo is not null;

        /// <summary>The family's parameters; null in a project document.</summary>
        public FamilyManager FamilyManager { get; }

        internal IEnumerable<Element> Elements => _elements.Values;

        /// <summary>
        /// Loads the family of a file the host made available (Application.FamilyFiles); a family
        /// file itself can't be read here. False when there is no such file. A family already
        /// loaded stays as it is.
        /// </summary>
        public bool LoadFamily(string filename)
        {
            if (!Application.FamilyFiles.TryGetValue(Path.GetFileName(filename), out Document familyDocument))
            {
                return false;
            }

            if (Elements.OfType<Family>().All(family => family.Name != familyDocument.Title))
            {
                AddElement(new Family(this) { Name = familyDocument.Title });
            }

            return true;
        }

        internal void AddElement(Element element)
        {
            Change(() => _elements.Remove(element.Id));
            element.Id = new ElementId(_nextId++);
            _elements.Add(element.Id, element);
        }

        /// <summary>Every change to the document passes its undo here first.</summary>
        internal void Change(Action undo)
        {
            if (!IsModifiable)
            {
                throw new Exceptions.InvalidOperationException(
                    $"Document \"{Title}\" can't be changed: no transaction is open.");
            }

            _undo.Add(undo);
        }

        internal void StartTransaction()
        {
            if (IsModifiable || IsReadOnly || IsLinked)
            {
                throw new Exceptions.InvalidOperationException(IsModifiable
                    ? $"Document \"{Title}\" already has an open transaction."
                    : $"Document \"{Title}\" can't be modified.");
            }

            _undo = new List<Action>();
        }

        internal void EndTransaction(bool commit)
        {
            if (!commit)
            {
                for (int i = _undo.Count - 1; i >= 0; i--)
                {
                    _undo[i]();
                }
            }

            _undo = null;
        }
    }
}
