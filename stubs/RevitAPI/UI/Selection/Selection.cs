// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>What the user is asked to pick.</summary>
    public enum ObjectType
    {
        Element
    }

    /// <summary>Decides which elements the user may pick.</summary>
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The user's selection in a document: the elements selected before a command runs, and the
    /// picks the command asks for. The host selects elements and queues the user's answers to
    /// the picks to come; each pick takes the next answer, and a pick with no answer of its kind
    /// next is cancelled, as by Esc.
    /// </summary>
    public class Selection
    {
        private static readonly ConditionalWeakTable<Document, Selection> Selections = new ConditionalWeakTable<Document, Selection>();

        private readonly Document _document;
        private readonly Queue<object> _answers = new Queue<object>();
        private List<ElementId> _selected = new List<ElementId>();

        private Selection(Document document)
        {
            _document = document;
        }

        public ICollection<ElementId> GetElementIds() => _selected.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => _selected = elementIds.ToList();

        /// <summary>Host only: the user will pick these elements at the next element pick.</summary>
        public void QueueElements(params ElementId[] elementIds) => _answers.Enqueue(elementIds);

        /// <summary>Host only: the user will click this point at the next point pick.</summary>
        public void QueuePoint(XYZ point) => _answers.Enqueue(point);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) =>
            PickObjects(objectType, selectionFilter).FirstOrDefault() ?? throw Cancelled();

        /// <summary>The elements of the next answer that the filter allows; the user can't pick the others.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) =>
            Next<ElementId[]>()
                .Where(id => _document.GetElement(id) is Element element && selectionFilter.AllowElement(element))
                .Select(id => new Reference(id))
                .ToList();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) =>
            PickObjects(objectType, selectionFilter);

        public XYZ PickPoint(string statusPrompt) => Next<XYZ>();

        internal static Selection Of(Document document) => Selections.GetValue(document, key => new Selection(key));

        private T Next<T>()
        {
            if (_answers.Count == 0 || _answers.Peek() is not T)
            {
                throw Cancelled();
            }

            return (T)_answers.Dequeue();
        }

        private static Exceptions.OperationCanceledException Cancelled() => new Exceptions.OperationCanceledException("The user cancelled the pick.");
    }
}
