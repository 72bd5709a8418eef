// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Collections;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The document's elements, in id order, that pass every filter applied. At least one filter
    /// must be applied before the elements are read.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document _document;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            _document = document ?? throw new Exceptions.ArgumentNullException(nameof(document));
        }

        /// <summary>Elements of this class or a class derived from it.</summary>
        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(element => element.Category?.Id.Value == (long)category);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesElement);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(element => element is not ElementType);

        /// <summary>The first element that passes, or null.</summary>
        public Element FirstElement() => this.FirstOrDefault();

        public IEnumerator<Element> GetEnumerator()
        {
            if (_filters.Count == 0)
            {
                throw new Exceptions.InvalidOperationException("The collector has no filter applied.");
            }

            return _document.Elements.Where(element => _filters.All(filter => filter(element))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private FilteredElementCollector Where(Func<Element, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }
    }
}
