/*
 * One pattern segment: its length, its segment type as an integer, and a readable type name.
 */
namespace ELDALIA.PBRevitUtils.LineStyles.Data
{
    public class LineSegmentData : ILineSegmentData
    {
        public double Length { get; set; }

        public int TypeId { get; set; }

        public string Description { get; set; }
    }
}
