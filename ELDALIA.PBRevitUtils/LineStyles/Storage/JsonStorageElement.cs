/*
 * The JSON shape of one stored line pattern. AddDefaultData turns an instance into the default
 * solid entry, keyed by Guid.Empty, which CreateNewFile writes into each new storage file.
 */
using ELDALIA.PBRevitUtils.LineStyles.Data;

using System;
using System.Collections.Generic;

namespace ELDALIA.PBRevitUtils.LineStyles.Storage
{
    public class JsonStorageElement
    {
        public Guid   Id       { get; set; }
        public string Name     { get; set; }

        public IList<LineSegmentData> Segments { get; set; }

        public JsonStorageElement()
        {
            Segments = new List<LineSegmentData>();
        }

        public void AddDefaultData()
        {
            Id   = Guid.Empty;
            Name = "Solid";
        }
    }
}
