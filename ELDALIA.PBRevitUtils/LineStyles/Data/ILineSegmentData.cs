namespace ELDALIA.PBRevitUtils.LineStyles.Data
{
    /// <summary>
    /// Interface representing the data structure of a line segment.
    /// </summary>
    public interface ILineSegmentData
    {
        /// <summary>
        /// Gets or sets the length of the line segment.
        /// </summary>
        double Length { get; set; }

        /// <summary>
        /// Gets or sets the type ID of the line segment.
        /// </summary>
        int TypeId { get; set; }

        /// <summary>
        /// Gets or sets the description of the line segment.
        /// </summary>
        string Description { get; set; }
    }
}
