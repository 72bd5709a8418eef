// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A project or family document: its elements by id, and the transaction that is open on it.
    /// While a transaction is open every change records how to undo itself, so a roll back restores
    /// the document as it was when the transaction started; the changes also record which elements
    /// were added, modified or deleted, for the updaters that run on commit.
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
            Settings = new Settings(this);
            Create = new Creation.Document(this);
        }

        public Application Application { get; }

        public string Title { get; }

        public bool IsFamilyDocument { get; }

        /// <summary>True for a document opened as a link; the host opens none so.</summary>
        public bool IsLinked { get; }

        /// <summary>True for a document opened read-only; the host opens none so.</summary>
        public bool IsReadOnly { get; }

        /// <summary>True while a transaction is open.</summary>
        public bool IsModifiable => _undo is not null;

        /// <summary>
        /// True once the host has opened the document; what the host builds before, as Revit loads
        /// a document, runs no updaters.
        /// </summary>
        internal bool IsOpen { get; set; }

        /// <summary>The family's parameters; null in a project document.</summary>
        public FamilyManager FamilyManager { get; }

        /// <summary>The document's categories.</summary>
        public Settings Settings { get; }

        /// <summary>Makes new elements such as family instances and model curves.</summary>
        public Creation.Document Create { get; }

        /// <summary>The units lengths are shown in; set by the host only.</summary>
        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.IMPERIAL;

        /// <summary>The view shown to the user; set by the host only.</summary>
        public View ActiveView { get; set; }

        internal IEnumerable<Element> Elements => _elements.Values;

        /// <summary>Where the changes of the open transaction, or of the updater running in it, are recorded.</summary>
        internal ElementChanges Changes { get; set; }

        public Element GetElement(ElementId id) =>
            id is not null && _elements.TryGetValue(id, out Element element) ? element : null;

        public Element GetElement(Reference reference) => GetElement(reference?.ElementId);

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
                Family.Load(this, familyDocument);
            }

            return true;
        }

        /// <summary>
        /// Deletes the element and every element that depends on it (a family's types and their
        /// instances, a subcategory's graphics styles); gives the ids of all deleted.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element element = GetElement(elementId) ?? throw new Exceptions.ArgumentException($"The document holds no element {elementId}.");
            var deleted = new List<Element> { element };
            for (int i = 0; i < deleted.Count; i++)
            {
                deleted.AddRange(Elements.Where(other => other.Owner == deleted[i] && !deleted.Contains(other)));
            }

            foreach (Element gone in deleted)
            {
                Change(() => _elements.Add(gone.Id, gone));
                _elements.Remove(gone.Id);
                Changes.Deleted(gone);
            }

            return deleted.Select(gone => gone.Id).ToList();
        }

        /// <summary>The stand-in keeps every element's geometry current as it changes, so there is nothing to regenerate.</summary>
        public void Regenerate()
        {
        }

        /// <summary>Removes every entity of the schema from the document's elements, and the schema from the session.</summary>
        public void EraseSchemaAndAllEntities(Schema schema)
        {
            foreach (Element element in Elements.Where(element => element.HasEntity(schema.GUID)).ToList())
            {
                element.DeleteEntity(schema);
            }

            Change(() => Schema.Register(schema));
            Schema.Unregister(schema);
        }

        internal void AddElement(Element element)
        {
            Change(() => _elements.Remove(element.Id));
            element.Id = new ElementId(_nextId++);
            _elements.Add(element.Id, element);
            Changes.Added(element);
        }

        /// <summary>Every change to the document passes its undo here first, with the element it modifies.</summary>
        internal void Change(Action undo, Element modified = null)
        {
            if (!IsModifiable)
            {
                throw new Exceptions.InvalidOperationException(
                    $"Document \"{Title}\" can't be changed: no transaction is open.");
            }

            _undo.Add(undo);
            if (modified is not null)
            {
                Changes.Modified(modified);
            }
        }

        /// <summary>Where a sub-transaction starts: the undo steps so far and a copy of the changes.</summary>
        internal (int Undo, ElementChanges Changes) Mark()
        {
            if (!IsModifiable)
            {
                throw new Exceptions.InvalidOperationException($"Document \"{Title}\" has no open transaction.");
            }

            return (_undo.Count, Changes.Copy());
        }

        /// <summary>Undoes the changes made since the mark.</summary>
        internal void UndoTo((int Undo, ElementChanges Changes) mark)
        {
            for (int i = _undo.Count - 1; i >= mark.Undo; i--)
            {
                _undo[i]();
            }

            _undo.RemoveRange(mark.Undo, _undo.Count - mark.Undo);
            Changes = mark.Changes;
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
            Changes = new ElementChanges();
        }

        internal void EndTransaction(bool commit)
        {
            if (commit && IsOpen)
            {
                UpdaterRegistry.Run(this, Changes);
            }
            else if (!commit)
            {
                UndoTo((0, null));
            }

            _undo = null;
            Changes = null;
        }
    }
}
