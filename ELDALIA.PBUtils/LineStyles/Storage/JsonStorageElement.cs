/*
 * Holds one named line pattern for JSON storage: an identifier, a name and a segment list that
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

using ELDALIA.PBUtils.LineStyles.Data;

namespace ELDALIA.PBUtils.LineStyles.Storage
{
    public class JsonStorageElement
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IList<LineSegmentData> Segments { get; set; }

        public JsonStorageElement()
        {
            Segments = new List<LineSegmentData>();
        }

        /// <summary>
        /// Sets the empty Guid as Id and the name "Solid"; Segments is untouched, so the default
        /// element has no segments.
        /// </summary>
        public void AddDefaultData()
        {
            Id = Guid.Empty;
            Name = "Solid";
        }
    }
}
