/*
 * Moves line patterns between a Revit document and the data types. Reading collects each
 * LinePatternElement and copies its name, id and segments. Creating turns stored segment data back
 * into a new LinePatternElement, and lookup finds a pattern element by its name.
 */
using Autodesk.Revit.DB;

using ELDALIA.PBRevitUtils.LineStyles.Data;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PBRevitUtils.LineStyles
{
    public static class LinePatternUtility
    {
        public static IList<ILinePatternData> RetrievePatternDataFromDocument(Document doc)
        {
            // Project documents give null rather than an empty list.
            if (!doc.IsFamilyDocument)
                return null;
            
            return ConvertToPatternData(RetrievePatternElementsFromDocument(doc));
        }

        public static ElementId CreateLinePattern(Document doc, ILinePatternData pattern)
        {
            var linePattern = new LinePattern(pattern.Name);
            var segments    = new List<LinePatternSegment>();

            foreach (var segmentData in pattern.Segments)
            {
                // TypeId holds the integer value of LinePatternSegmentType as written by
                // ConvertToPatternData, so this cast restores the same segment type.
                segments.Add(new LinePatternSegment((LinePatternSegmentType)segmentData.TypeId, segmentData.Length));
            }

            linePattern.SetSegments(segments);

            // Adds an element to the document, so like other Revit document changes it needs an
            // open transaction.
            return LinePatternElement.Create(doc, linePattern).Id;
        }
        public static ElementId RetrievePatternElementFromDocument(Document doc, ILinePatternData pattern)
        {
            // Guid.Empty marks the stored default pattern, which maps to Revit's built-in solid
            // pattern rather than to a document element.
            if (pattern.LongId == Guid.Empty)
                return LinePatternElement.GetSolidPatternId();

            // Matches by pattern name only; the result is null when no element has that name.
            return RetrievePatternElementsFromDocument(doc)
                .FirstOrDefault(x => x.GetLinePattern().Name == pattern.Name)
                ?.Id;
        }

        private static List<LinePatternElement> RetrievePatternElementsFromDocument(Document doc)
        {
            return new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfType<LinePatternElement>()
                .ToList();
        }

        private static List<ILinePatternData> ConvertToPatternData(List<LinePatternElement> linePatternElements)
        {
            var patterns = new List<ILinePatternData>();
            foreach (var element in linePatternElements)
            {
                var data = new LinePatternData 
                { 
                    ElementId = element.Id.IntegerValue,
                    Name      = element.Name,
                };
                data.Segments = element.GetLinePattern().GetSegments().Select(segment => new LineSegmentData
                {
                    Length      = segment.Length,
                    Description = segment.Type.ToString(),
                    TypeId      = (int)segment.Type
                }).ToList();

                patterns.Add(data);
            }

            return patterns;
        }
    }
}
