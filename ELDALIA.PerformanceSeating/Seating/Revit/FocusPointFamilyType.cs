/*
 * Represents one type of the focus-point family, identified by its type name being one of eight
 * colour names. The IsValidFocusPointFamily overloads decide which symbols and instances count as
 * focus points, and the FocusPoint and FocusPointFamily collectors pass them as filters.
 * GetFocusPointFamilyTypes wraps each qualifying symbol, and GetFocusPointFamilyType picks one by
 * colour.
 */
using ELDALIA.PBRevitUtils.Families;
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public class FocusPointFamilyType
{
    public FocusPointFamily Family { get; private set; }
    public FamilySymbol Symbol { get; private set; }
    public FocusPointTypeColor Color { get; private set; }
    public string TypeName { get; private set; }
    public bool IsSelected { get; private set; }

    public FocusPointFamilyType(FamilySymbol fs)
    {
        // Colour is assigned and tested in one step; a type name outside the colour list throws
        // before any other property is set.
        if ((Color = GetTypeColor(fs)) == FocusPointTypeColor.None)
        {
            throw new ArgumentException("Invalid Family Type", fs.Name);
        }

        Family = new FocusPointFamily(fs);
        Symbol = fs;
        TypeName = fs.Name;
    }
    
    private static FocusPointTypeColor GetTypeColor(FamilySymbol fs)
    {
        // Exact, case-sensitive match, so a type named "blue" maps to None.
        return fs.Name switch
        {
            "Blue" => FocusPointTypeColor.Blue,
            "Cyan" => FocusPointTypeColor.Cyan,
            "Green" => FocusPointTypeColor.Green,
            "Magenta" => FocusPointTypeColor.Magenta,
            "Orange" => FocusPointTypeColor.Orange,
            "Red" => FocusPointTypeColor.Red,
            "Violet" => FocusPointTypeColor.Violet,
            "Yellow" => FocusPointTypeColor.Yellow,
            _ => FocusPointTypeColor.None,
        };
    }
    /// <summary>
    /// Checks the instance through its type, and that it carries the instance parameter
    /// FocusPointNameGuid, which only instances have.
    /// </summary>
    public static bool IsValidFocusPointFamily(FamilyInstance fi)
    {
        return IsValidFocusPointFamily(fi.Symbol) && fi.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid) is not null;
    }
    /// <summary>
    /// Dispatches on the runtime type; any element that is neither an instance nor a symbol is
    /// rejected.
    /// </summary>
    public static bool IsValidFocusPointFamily(Element ele)
    {
        if (ele is FamilyInstance)
            return IsValidFocusPointFamily(ele as FamilyInstance);
        if (ele is FamilySymbol)
            return IsValidFocusPointFamily(ele as FamilySymbol);
        return false;
    }
    /// <summary>
    /// Both the type name and the family name must match; a colour-named type in another family is
    /// rejected.
    /// </summary>
    public static bool IsValidFocusPointFamily(FamilySymbol fs)
    {
        // Ensures the Family Type Name aligns with constant FocusPointTypeColor
        if (GetTypeColor(fs) == FocusPointTypeColor.None) 
            return false;

        // Ensures the Family Name aligns with constant DefaultFocusPointFamilyName
        if (fs.FamilyName != RevitSystemSettings.DefaultFocusPointFamilyName)
            return false;

        return true;
    }

    public static ObservableCollection<FocusPointFamilyType> GetFocusPointFamilyTypes(Document doc)
    {
        if (doc is null)
            return null;

        // Each symbol from this filter already has a colour name, so the constructor below does
        // not throw for them.
        var fss = FocusPointFamily.FocusPointFamilyDocumentFilter(doc);
        ObservableCollection<FocusPointFamilyType> values = new ObservableCollection<FocusPointFamilyType>();
        
        foreach (var fs in fss)
        {
            values.Add(new FocusPointFamilyType(fs));
        }

        return values;
    }
    public static FocusPointFamilyType GetFocusPointFamilyType(Document doc, FocusPointTypeColor color)
    {
        // First throws InvalidOperationException when no type of that colour is loaded, and a null
        // document throws as well.
        return 
            GetFocusPointFamilyTypes(doc)
            .First(t => t.Color == color);
    }
}
