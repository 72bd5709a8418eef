// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A rigid motion (a rotation about an axis through a point, then a translation) that moves
    /// elements' points and directions.
    /// </summary>
    internal class Transform
    {
        private readonly XYZ _axis;
        private readonly double _angle;
        private readonly XYZ _center;
        private readonly XYZ _translation;

        private Transform(XYZ axis, double angle, XYZ center, XYZ translation)
        {
            _axis = axis;
            _angle = angle;
            _center = center;
            _translation = translation;
        }

        public static Transform CreateTranslation(XYZ translation) => new Transform(XYZ.BasisZ, 0, translation * 0, translation);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point) =>
            new Transform(axis.Normalize(), angle, point, point * 0);

        public XYZ OfPoint(XYZ point) => _center + OfVector(point - _center) + _translation;

        /// <summary>Rodrigues' rotation of the vector about the axis.</summary>
        public XYZ OfVector(XYZ vector)
        {
            double cos = Math.Cos(_angle);
            double sin = Math.Sin(_angle);
            return vector * cos + _axis.CrossProduct(vector) * sin + _axis * (_axis.DotProduct(vector) * (1 - cos));
        }
    }
}
