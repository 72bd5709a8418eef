// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A category of elements, built in (its id is the BuiltInCategory's value) or a subcategory a
    /// document holds (its id is that of the element standing for it, which carries its name, and
    /// it has a projection and a cut graphics style). Each has a line colour and line weights.
    /// </summary>
    public class Category
    {
        private readonly string _builtInName;
        private readonly Dictionary<GraphicsStyleType, int> _lineWeights = new Dictionary<GraphicsStyleType, int>();
        private Color _lineColor = new Color(0, 0, 0);

        internal Category(Document document, BuiltInCategory builtInCategory, string name)
        {
            Document = document;
            Id = new ElementId((long)builtInCategory);
            _builtInName = name;
        }

        private Category(Category parent)
        {
            Document = parent.Document;
            Parent = parent;
        }

        public ElementId Id { get; private set; }

        public string Name => _builtInName ?? Document.GetElement(Id)?.Name;

        /// <summary>The category this is a subcategory of; null for a built-in category.</summary>
        internal Category Parent { get; }

        public IEnumerable<Category> SubCategories =>
            Document.Elements.OfType<SubcategoryElement>().Select(element => element.Category).Where(category => category.Parent == this).ToList();

        public Color LineColor
        {
            get => _lineColor;
            set
            {
                Color old = _lineColor;
                Document.Change(() => _lineColor = old, Document.GetElement(Id));
                _lineColor = value;
            }
        }

        internal Document Document { get; }

        /// <summary>The weight (1 to 16) lines of this category are drawn with; null when none is set.</summary>
        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) =>
            _lineWeights.TryGetValue(graphicsStyleType, out int weight) ? weight : null;

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType)
        {
            if (lineWeight < 1 || lineWeight > 16)
            {
                throw new Exceptions.ArgumentException("A line weight is from 1 to 16.");
            }

            int? old = GetLineWeight(graphicsStyleType);
            Document.Change(() =>
            {
                if (old is int weight) _lineWeights[graphicsStyleType] = weight;
                else _lineWeights.Remove(graphicsStyleType);
            }, Document.GetElement(Id));
            _lineWeights[graphicsStyleType] = lineWeight;
        }

        /// <summary>The subcategory's projection or cut style; null for a built-in category.</summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) =>
            Document.Elements.OfType<GraphicsStyle>().FirstOrDefault(style => style.GraphicsStyleCategory == this && style.GraphicsStyleType == graphicsStyleType);

        /// <summary>Adds a subcategory of the parent, with its element and its two graphics styles.</summary>
        internal static Category NewSubcategory(Category parent, string name)
        {
            var category = new Category(parent);
            var element = new SubcategoryElement(category) { Name = name };
            parent.Document.AddElement(element);
            category.Id = element.Id;
            parent.Document.AddElement(new GraphicsStyle(category, GraphicsStyleType.Projection));
            parent.Document.AddElement(new GraphicsStyle(category, GraphicsStyleType.Cut));
            return category;
        }
    }

    /// <summary>The element a document holds for a subcategory: renaming it renames the subcategory.</summary>
    internal class SubcategoryElement : Element
    {
        public SubcategoryElement(Category category) : base(category.Document)
        {
            Category = category;
        }

        /// <summary>Subcategory names are unique under their parent.</summary>
        internal override bool SharesNamesWith(Element other) =>
            other is SubcategoryElement sibling && sibling.Category.Parent == Category.Parent;
    }

    /// <summary>The categories of a document: the built-in ones, each made when first asked for, and their subcategories.</summary>
    public class Categories
    {
        private readonly Document _document;
        private readonly Dictionary<BuiltInCategory, Category> _builtIn = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document)
        {
            _document = document;
        }

        public Category this[BuiltInCategory builtInCategory]
        {
            get
            {
                if (!_builtIn.TryGetValue(builtInCategory, out Category category))
                {
                    category = new Category(_document, builtInCategory, BuiltInCategoryNames.Of(builtInCategory));
                    _builtIn.Add(builtInCategory, category);
                }

                return category;
            }
        }

        /// <summary>Adds a subcategory of a built-in category; its name must be new under that category.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (parentCategory.Parent is not null)
            {
                throw new Exceptions.ArgumentException("A subcategory can't have subcategories.");
            }

            return Category.NewSubcategory(parentCategory, name);
        }

        /// <summary>The category of this id, built in or a subcategory; null when the document has none.</summary>
        internal Category Find(ElementId id) =>
            _document.GetElement(id) is SubcategoryElement element
                ? element.Category
                : Enum.IsDefined(typeof(BuiltInCategory), (int)id.Value) ? this[(BuiltInCategory)(int)id.Value] : null;
    }

    /// <summary>A document's settings: its categories.</summary>
    public class Settings
    {
        internal Settings(Document document)
        {
            Categories = new Categories(document);
        }

        public Categories Categories { get; }
    }

    /// <summary>A colour by its red, green and blue parts.</summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }
    }
}
