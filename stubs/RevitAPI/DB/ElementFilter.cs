// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A test a collector or an updater trigger applies to each element.</summary>
    public abstract class ElementFilter
    {
        internal abstract bool PassesElement(Element element);
    }

    /// <summary>Passes elements of the class or a class derived from it.</summary>
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;

        public ElementClassFilter(Type type)
        {
            _type = type;
        }

        internal override bool PassesElement(Element element) => _type.IsInstanceOfType(element);
    }
}
