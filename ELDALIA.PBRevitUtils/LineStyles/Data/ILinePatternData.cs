using System;
using System.Collections.Generic;

namespace ELDALIA.PBRevitUtils.LineStyles.Data
{
    /// <summary>
    /// Interface representing the data structure of a line pattern.
    /// </summary>
    public interface ILinePatternData
    {
        /// <summary>
        /// Gets or sets the long unique ID of the line pattern.
        /// </summary>
        Guid LongId { get; set; }

        /// <summary>
        /// Gets or sets the name of the line pattern.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the Element ID of the line pattern.
        /// </summary>
        int ElementId { get; set; }

        /// <summary>
        /// Gets or sets the list of segments in the line pattern.
        /// </summary>
        IList<LineSegmentData> Segments { get; set; }
    }
}
