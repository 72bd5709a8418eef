// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A curve drawn in a document on a sketch plane, in the Lines category, drawn in a line style:
    /// a graphics style of a Lines subcategory, held in its BUILDING_CURVE_GSTYLE parameter.
    /// </summary>
    public abstract class CurveElement : Element
    {
        private readonly LocationCurve _location;

        protected CurveElement(SketchPlane sketchPlane, Curve curve) : base(sketchPlane.Document)
        {
            SketchPlane = sketchPlane;
            Category = Document.Settings.Categories[BuiltInCategory.OST_Lines];
            _location = new LocationCurve(curve) { Element = this };
            Parameters.Add(new Parameter(this, BuiltInParameter.BUILDING_CURVE_GSTYLE, StorageType.ElementId, null));
        }

        public Curve GeometryCurve => _location.Curve;

        public SketchPlane SketchPlane { get; }

        public override Location Location => _location;

        /// <summary>The graphics style the curve is drawn in; null until one is set.</summary>
        public Element LineStyle
        {
            get => Document.GetElement(get_Parameter(BuiltInParameter.BUILDING_CURVE_GSTYLE).AsElementId());
            set
            {
                if (value is not GraphicsStyle style || style.GraphicsStyleCategory.Parent?.Id != Category.Id)
                {
                    throw new Exceptions.ArgumentException("A line style is a graphics style of a Lines subcategory.");
                }

                get_Parameter(BuiltInParameter.BUILDING_CURVE_GSTYLE).Set(style.Id);
            }
        }

        internal override Element Owner => SketchPlane;

        internal override bool SharesNamesWith(Element other) => false;
    }

    /// <summary>A curve in the model, named "Model Lines" like every other.</summary>
    public class ModelCurve : CurveElement
    {
        internal ModelCurve(SketchPlane sketchPlane, Curve curve) : base(sketchPlane, curve)
        {
        }

        internal override string GetName() => "Model Lines";

        internal override Element NewCopy() => new ModelCurve(SketchPlane, GeometryCurve);
    }

    /// <summary>How a category's elements are drawn where they are seen (projection) or cut.</summary>
    public enum GraphicsStyleType
    {
        Projection = 1,
        Cut = 2
    }

    /// <summary>The projection or cut style of a subcategory, named after it; a line style of curves when under Lines.</summary>
    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Category category, GraphicsStyleType graphicsStyleType) : base(category.Document)
        {
            GraphicsStyleCategory = category;
            GraphicsStyleType = graphicsStyleType;
        }

        public Category GraphicsStyleCategory { get; }

        public GraphicsStyleType GraphicsStyleType { get; }

        internal override Element Owner => Document.GetElement(GraphicsStyleCategory.Id);

        internal override string GetName() => GraphicsStyleCategory.Name;

        internal override bool SharesNamesWith(Element other) => false;
    }
}
