/*
 * Converts colors between System.Drawing and the Revit API, either directly or through HTML color
 * strings. The string methods go through System.Drawing.Color, so red, green and blue survive each
 * round trip but any alpha value is dropped.
 */
using Autodesk.Revit.DB;
using System.Drawing;
using Color = System.Drawing.Color;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class Converters
    {
        public static Autodesk.Revit.DB.Color ConvertColorToRevitColor(Color color)
        {
            // Alpha is ignored, so a half-transparent color comes back from Revit fully opaque.
            return new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
        }

        public static Color ConvertRevitColorToColor(Autodesk.Revit.DB.Color color)
        {
            return Color.FromArgb(color.Red, color.Green, color.Blue);

        }

        public static string ConvertRevitColorToString(Autodesk.Revit.DB.Color revitColor)
        {
            // A Revit color of Red 255, Green 0, Blue 0 becomes an opaque color here and is
            // written as "#FF0000".
            return ColorTranslator.ToHtml(ConvertRevitColorToColor(revitColor));
        }

        public static Autodesk.Revit.DB.Color ConvertStringToRevitColor(string colorValue)
        {
            // FromHtml takes hex forms or color names; it throws on text it cannot parse, and this
            // method does not catch that.
            return ConvertColorToRevitColor(ColorTranslator.FromHtml(colorValue));
        }

    }
}
