/*
 * Holds one line pattern: a GUID key for storage, a name, a Revit element id number and its
 * ordered segments.
 */
using ELDALIA.PBRevitUtils.LineStyles.Data;

using System;
using System.Collections.Generic;

namespace ELDALIA.PBRevitUtils.LineStyles.Data
{
    public class LinePatternData : ILinePatternData
    {
        public Guid LongId { get; set; }
        public string Name { get; set; }
        public int ElementId { get; set; }
        public IList<LineSegmentData> Segments { get; set; }

        public LinePatternData()
        {
            // Each new instance gets a fresh key; storage marks the default pattern with
            // Guid.Empty instead.
            LongId = Guid.NewGuid();
        }

        public LinePatternData(Guid longId)
        {
            LongId = longId;
        }
    }
}
