// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>What a view shows: the model in plan, elevation, section or 3D, or a schedule.</summary>
    public enum ViewType
    {
        FloorPlan,
        CeilingPlan,
        Elevation,
        Section,
        ThreeD,
        Schedule
    }

    /// <summary>A view of the model, with the categories it hides and the plane the user works on in it.</summary>
    public class View : Element
    {
        private readonly HashSet<ElementId> _hidden = new HashSet<ElementId>();
        private SketchPlane _sketchPlane;

        private View(Document document) : base(document)
        {
        }

        /// <summary>What the view shows; set by the host only (a new view is a floor plan).</summary>
        public ViewType ViewType { get; set; } = ViewType.FloorPlan;

        /// <summary>The work plane of the view; the plane picked points lie on.</summary>
        public SketchPlane SketchPlane
        {
            get => _sketchPlane;
            set
            {
                SketchPlane old = _sketchPlane;
                Document.Change(() => _sketchPlane = old, this);
                _sketchPlane = value;
            }
        }

        /// <summary>Host only: adds a view of this name.</summary>
        public static View Create(Document document, string name)
        {
            var view = new View(document) { Name = name };
            document.AddElement(view);
            return view;
        }

        /// <summary>A category can be hidden when the document has it.</summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => Document.Settings.Categories.Find(categoryId) is not null;

        public bool GetCategoryHidden(ElementId categoryId) => _hidden.Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (!CanCategoryBeHidden(categoryId))
            {
                throw new Exceptions.ArgumentException($"Category {categoryId} can't be hidden in view \"{Name}\".");
            }

            bool was = GetCategoryHidden(categoryId);
            Document.Change(() => { if (was) _hidden.Add(categoryId); else _hidden.Remove(categoryId); }, this);
            if (hide) _hidden.Add(categoryId); else _hidden.Remove(categoryId);
        }
    }
}
