/*
 * Gives plan-view geometry helpers: an approximate midpoint of a curve with a following point,
 * angles measured counterclockwise about the Z axis, picking the nearer or farther of two points,
 * and a family instance's insertion point. GetApproximateMidPoint's two points can be passed to
 * GetRotationAngle to orient something along the curve at its middle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{

    public static class PlanCommands
    {
        /// <summary>
        /// The curve is tessellated to choose the middle point. With two points, as for a line, the
        /// endpoints are averaged. With three, the middle one is used. With five points, indexes 2
        /// and 3 are returned.
        /// </summary>
        public static XYZ GetApproximateMidPoint(Curve curve, out XYZ nextPoint)
        {
            XYZ midPoint;
            XYZ firstEndPoint = curve.GetEndPoint(0);
            XYZ secondEndPoint = curve.GetEndPoint(1);

            IList<XYZ> points = curve.Tessellate();
            if (points.Count == 2)
            {
                midPoint = ((secondEndPoint + firstEndPoint) / 2);
                nextPoint = secondEndPoint;
            }
            else if (points.Count == 3)
            {
                midPoint = points[points.Count() / 2];
                nextPoint = secondEndPoint;
            }
            else
            {
                midPoint = points[points.Count() / 2];
                nextPoint = points[points.Count() / 2 + 1];
            }
            return midPoint;
        }

        public static double GetRotationAngle(XYZ pt1, XYZ pt2)
        {
            var vector = pt2 - pt1;
            // Angles are in radians from 0 up to 2π. For pt1 (0,0,0) and pt2 (0,1,0), the result
            // is π/2.
            return XYZ.BasisX.AngleOnPlaneTo(vector, XYZ.BasisZ);
        }

        public static double GetAngleFromReferenceVector(XYZ ctrPt, XYZ vectorPt1, XYZ vectorPt2)
        {
            var vector1 = vectorPt1 - ctrPt;
            var vector2 = vectorPt2 - ctrPt;
            // The angle is measured counterclockwise from the first vector to the second, both
            // taken from ctrPt.
            return vector1.AngleOnPlaneTo(vector2, XYZ.BasisZ);
        }

        /// <summary>
        /// Compares two points for closest to base point. Returns closest point
        /// </summary>
        /// <param name="basePoint"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public static XYZ GetClosestPoint(XYZ basePoint, XYZ pt1, XYZ pt2)
        {

            // On equal distances pt1 is returned.
            return basePoint.DistanceTo(pt1) <= basePoint.DistanceTo(pt2) ? pt1 : pt2;
        }

        /// <summary>
        /// Compares two points for furthest from base point. Returns furthest point
        /// </summary>
        /// <param name="basePoint"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public static XYZ GetFurthestPoint(XYZ basePoint, XYZ pt1, XYZ pt2)
        {
            // On equal distances pt2 is returned, unlike GetClosestPoint.
            return basePoint.DistanceTo(pt1) > basePoint.DistanceTo(pt2) ? pt1 : pt2;
        }

        public static XYZ GetFamilyLocation(FamilyInstance fi)
        {
            // Null when the instance is null or is not placed by a single point.
            return (fi?.Location as LocationPoint)?.Point;
        }
    }
}
