// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>A family loaded into a project, from a family document: its types are FamilySymbols.</summary>
    public class Family : Element
    {
        private Family(Document document, FamilyManager definitions) : base(document)
        {
            Definitions = definitions;
        }

        /// <summary>The parameters of the family document it was loaded from.</summary>
        internal FamilyManager Definitions { get; }

        /// <summary>Adds the family, in its category, with a symbol for each of its types.</summary>
        internal static void Load(Document document, Document familyDocument)
        {
            FamilyManager definitions = familyDocument.FamilyManager;
            var family = new Family(document, definitions) { Name = familyDocument.Title };
            family.Category = document.Settings.Categories[definitions.FamilyCategory];
            document.AddElement(family);
            foreach (FamilyType type in definitions.Types)
            {
                FamilySymbol.Add(family, type);
            }
        }
    }

    /// <summary>
    /// A type of a family: it carries the family's type parameters, with this type's values. A
    /// symbol must be activated before instances of it can be placed.
    /// </summary>
    public class FamilySymbol : ElementType
    {
        private bool _isActive;

        private FamilySymbol(Family family, FamilyType type) : base(family.Document)
        {
            Family = family;
            Type = type;
            Category = family.Category;
        }

        public Family Family { get; }

        public string FamilyName => Family.Name;

        public bool IsActive => _isActive;

        /// <summary>The type as the family document defines it, with the values its instances start with.</summary>
        internal FamilyType Type { get; }

        internal override Element Owner => Family;

        public void Activate()
        {
            if (!_isActive)
            {
                Document.Change(() => _isActive = false, this);
                _isActive = true;
            }
        }

        internal static void Add(Family family, FamilyType type)
        {
            var symbol = new FamilySymbol(family, type) { Name = type.Name };
            symbol.Parameters.AddRange(family.Definitions.Parameters.Where(parameter => !parameter.IsInstance)
                .Select(parameter => parameter.NewParameter(symbol, type)));
            family.Document.AddElement(symbol);
        }

        /// <summary>Type names are unique within their family.</summary>
        internal override bool SharesNamesWith(Element other) => other is FamilySymbol symbol && symbol.Family == Family;
    }

    /// <summary>
    /// A placed instance of a family symbol: a point with the direction of the family's X axis
    /// (its hand), on a work plane; it carries the family's instance parameters.
    /// </summary>
    public class FamilyInstance : Element
    {
        private readonly LocationPoint _location;
        private bool _isWorkPlaneFlipped;

        private FamilyInstance(FamilySymbol symbol, LocationPoint location) : base(symbol.Document)
        {
            Symbol = symbol;
            Category = symbol.Category;
            _location = location;
            location.Element = this;
        }

        public FamilySymbol Symbol { get; }

        public override Location Location => _location;

        /// <summary>The direction of the family's X axis as placed.</summary>
        public XYZ HandOrientation => _location.Hand;

        public bool IsWorkPlaneFlipped
        {
            get => _isWorkPlaneFlipped;
            set
            {
                bool old = _isWorkPlaneFlipped;
                Document.Change(() => _isWorkPlaneFlipped = old, this);
                _isWorkPlaneFlipped = value;
            }
        }

        internal override Element Owner => Symbol;

        /// <summary>The instances nested in this one: none, as the stand-in's families hold no nested families.</summary>
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();

        /// <summary>An instance is named after its type.</summary>
        internal override string GetName() => Symbol.Name;

        internal override bool SharesNamesWith(Element other) => false;

        /// <summary>Places an instance of the active symbol at the point, its hand along the direction.</summary>
        internal static FamilyInstance Place(FamilySymbol symbol, XYZ point, XYZ hand)
        {
            if (!symbol.IsActive)
            {
                throw new Exceptions.ArgumentException($"Type \"{symbol.Name}\" must be activated before it is placed.");
            }

            var instance = new FamilyInstance(symbol, new LocationPoint(point, hand));
            instance.Parameters.AddRange(symbol.Family.Definitions.Parameters.Where(parameter => parameter.IsInstance)
                .Select(parameter => parameter.NewParameter(instance, symbol.Type)));
            symbol.Document.AddElement(instance);
            return instance;
        }

        internal override Element NewCopy() => new FamilyInstance(Symbol, new LocationPoint(_location.Point, _location.Hand));
    }
}
