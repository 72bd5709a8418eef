// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>The categories Revit defines; each value is the id of the category in every document.</summary>
    public enum BuiltInCategory
    {
        OST_GenericModel = -1001,
        OST_Lines = -1002,
        OST_Floors = -1003,
        OST_SpecialityEquipment = -1004
    }

    /// <summary>The parameters Revit defines on its own elements.</summary>
    public enum BuiltInParameter
    {
        /// <summary>A curve element's line style (the id of a graphics style).</summary>
        BUILDING_CURVE_GSTYLE = -1001
    }

    internal static class BuiltInCategoryNames
    {
        public static string Of(BuiltInCategory category) => category switch
        {
            BuiltInCategory.OST_GenericModel => "Generic Models",
            BuiltInCategory.OST_Lines => "Lines",
            _ => category.ToString()
        };
    }

    /// <summary>The unit system a document shows lengths in.</summary>
    public enum DisplayUnit
    {
        IMPERIAL,
        METRIC
    }
}
