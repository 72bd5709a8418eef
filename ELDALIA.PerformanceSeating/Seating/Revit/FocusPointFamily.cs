/*
 * Describes the loaded focus-point family: its Revit Family, name and the version text read from a
 * type parameter. Static helpers load the default family file from a folder, delete the family,
 * find the single focus-point family and list its qualifying types, with errors written to the
 * console and rethrown. IsCurrentFocusPointFamily compares the stored version with the configured
 * minimum and logs the outcome.
 */
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBUtils.PBLogger;
using Autodesk.Revit.DB;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public class FocusPointFamily
{
    #region Properties
    public Family Family { get; private set; }
    public string FamilyName { get; private set; }
    public string Version { get; private set; }
    #endregion

    #region Constructors
    /// <summary>
    /// Creates a new FocusPointFamily by copying the variables from the given FamilySymbol.
    /// </summary>
    /// <param name="fs"></param>
    public FocusPointFamily(FamilySymbol fs)
    {
        Family = fs.Family;
        FamilyName = fs.FamilyName;
        // Version stays null when the symbol lacks the version parameter, which
        // IsCurrentFocusPointFamily then treats as not current.
        if (fs.GetTypeParameter(RevitSystemSettings.FamilyVersionGuid) is { } p)
        {
            Version = p.AsString();
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// This method will attempt to load the FocusPoint family into the document.
    /// The method will utilize a hard-coded .fam file name.
    /// </summary>
    /// <exception cref="Exception"></exception>
    public static bool LoadDefaultFocusPointFamily(string filePath, Document doc)
    {
        try
        {
            // The file name is the default family name followed by the family file extension, so
            // only that one file in filePath is loaded.
            string fileName = $"{RevitSystemSettings.DefaultFocusPointFamilyName}{RevitSystemSettings.FamExtension}";
            if (!FamilyCommands.LoadFamily(doc, filePath, fileName))
                return false;

            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// This method will attempt to delete the FocusPoint family from the document.
    /// </summary>
    /// <exception cref="Exception"></exception>
    public static bool DeleteFocusPointFamilyFromDocument(Document doc)
    {
        try
        {
            // Takes the first qualifying type only; deleting its Family removes the family as a
            // whole, and like any Revit model change this must run inside an open transaction.
            var fs = FocusPointFamilyDocumentFilter(doc).FirstOrDefault();
            if (fs is not null)
            {
                doc.Delete(fs.Family.Id);
                return true;
            }

            // False when no focus-point type is loaded, so nothing was deleted.
            return false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }
    public static FocusPointFamily GetFocusPointFamilyFromDocument(Document doc)
    {
        try
        {
            if (doc is not null)
            {
                // Collapses the colour types of one family into one entry, e.g. Blue and Red types
                // of the same family give a single symbol.
                var fss = FocusPointFamilyDocumentFilter(doc)
                    .GroupBy(x => x.FamilyName)
                    .Select(g => g.First())
                    .ToList();

                if (fss.Count() > 1)
                {
                    throw new ArgumentException("Focus Point Family Error - Multiple Families of Same Name Found", fss.ToString());
                }
                if (fss.Count() == 1)
                {
                    return new FocusPointFamily(fss.First());
                }
            }
            // Null both for a null document and when no focus-point family is loaded.
            return null;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    public static IList<FamilySymbol> FocusPointFamilyDocumentFilter(Document doc)
    {
        // A symbol qualifies only when its type name is a colour and its family name equals the
        // default focus-point family name; a null document gives null.
        return doc is not null
            ? new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilySymbol>()
                .Where(FocusPointFamilyType.IsValidFocusPointFamily)
                .ToList()
            : null;
    }

    public bool IsCurrentFocusPointFamily()
    {
        try
        {
            System.Version.TryParse(RevitSystemSettings.MinimumFPFamilyVersion, out System.Version minVers);
            
            // A null or unparsable version fails, and versions compare part by part, e.g. with a
            // minimum of 1.10 a family at 1.2 fails because minor 2 is below 10.
            if (!System.Version.TryParse(Version, out System.Version fpFamVers) ||
                    minVers > fpFamVers)
            {
                // The null-conditional calls keep the message buildable when a version did not
                // parse.
                LogCommands.LogWarning("Focus Point Version " + fpFamVers?.ToString() + " is not compatible with Current Version " + minVers?.ToString());
                return false;
            }

            LogCommands.LogVerbose("Validate Focus Point Version Successful");
            return true;
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            throw;
        }
    }
    #endregion
}
