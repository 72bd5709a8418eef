/*
 * Wraps Revit family types that are flagged as seat families. It finds them in a document, reads
 * each one's version from a type parameter, and decides whether it is usable by comparing that
 * version with a configured minimum. Discovery runs through SeatFamilyFilter, which keeps one type
 * per family name among Generic Model types whose valid-seat flag is set, and
 * GetSeatFamiliesFromDocument wraps each as a SeatFamily. Other static helpers load default or
 * named families from a folder. Another deletes every seat family together with the nested
 * non-seat families gathered from placed seat instances before the parents are removed.
 */
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBUtils.PBLogger;
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.Revit.DB;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// Holds one seat family type with its name and version text, and records whether it passes both
/// the valid-seat flag and the minimum-version check; it is the item type of the collection
/// returned by GetSeatFamiliesFromDocument.
/// </summary>
public class SeatFamily
{
    #region Properties
    public FamilySymbol? Family { get; set; }
    public string? FamilyName { get; set; }
    /// <summary>
    /// True only when the FamilySymbol constructor found the type flagged as a valid seat with a
    /// version at or above the minimum; the parameterless constructor and GetInvalidSeatFamily
    /// leave it false.
    /// </summary>
    public bool IsEnabled { get; set; }
    /// <summary>
    /// Raw string read from the family-version type parameter; it stays null when that parameter is
    /// missing, and IsCurrentSeatFamily then returns false.
    /// </summary>
    public string? Version { get; private set; }
    #endregion
    #region Constructors

    /// <summary>
    /// Used by GetInvalidSeatFamily to build a placeholder that has no symbol.
    /// </summary>
    public SeatFamily()
    {
    }

    public SeatFamily(FamilySymbol fs)
    {
        // Collects data 
        this.Family = fs;
        this.FamilyName = fs.FamilyName;
        // Collect version
        Parameter? parameter = FamilyCommands.GetTypeParameter(fs, RevitSystemSettings.FamilyVersionGuid);

        if (parameter != null) this.Version = parameter.AsString();
        // Determine if 'Can be used as a Seat'
        if (IsValidSeatFamily(fs) && IsCurrentSeatFamily()) this.IsEnabled = true;
    }
    #endregion

    /// <summary>
    /// Returns null for a null doc, otherwise one SeatFamily per distinct family name found by
    /// SeatFamilyFilter. With currentOnly set, families whose version is below the minimum or
    /// cannot be parsed are logged and left out; without it every filtered family is returned,
    /// enabled or not.
    /// </summary>
    public static ObservableCollection<SeatFamily>? GetSeatFamiliesFromDocument(Document doc, bool currentOnly = false)
    {
        try
        {
            if (doc != null)
            {
                // collect the seat families in the document
                IList<FamilySymbol>? seatFamilySymbols = SeatFamilyFilter(doc);
                ObservableCollection<SeatFamily> families = new ObservableCollection<SeatFamily>();
                foreach (FamilySymbol fs in seatFamilySymbols)
                {
                    SeatFamily sf = new SeatFamily(fs);
                    if (currentOnly)
                    {
                        if (sf.IsCurrentSeatFamily())
                        {
                            families.Add(sf);
                        }
                        else LogCommands.LogVerbose("Seat Family " + sf.FamilyName +
                                                    " Version " + sf.Version +
                                                    " is not compatible with Current Version " +
                                                    RevitSystemSettings.MinimumSeatFamilyVersion);
                    }
                    else families.Add(new SeatFamily(fs));
                    }
                
                
                return families;
            }
            else return null;
        }
        catch (Exception e)
        {
            // Writes the exception to the console and rethrows, so callers still see the failure.
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Reads the valid-seat type parameter by its shared GUID and treats it as an integer flag: a
    /// missing parameter or 0 gives false, and any nonzero value gives true.
    /// </summary>
    public static bool IsValidSeatFamily(FamilySymbol fs)
    {
        return fs.get_Parameter(RevitSystemSettings.IsValidSeatGuid) == null
            ? false
            : Convert.ToBoolean(fs.get_Parameter(RevitSystemSettings.IsValidSeatGuid).AsInteger());
    }

    /// <summary>
    /// Overload used as a collector predicate: anything that is not a FamilyInstance is rejected,
    /// and otherwise the check is made on the instance's type.
    /// </summary>
    public static bool IsValidSeatFamily(Element ele) =>
        ele is FamilyInstance && IsValidSeatFamily((ele as FamilyInstance).Symbol);

    /// <summary>
    /// Tries to load the three default families (fixed, portable, removable) from filePath in turn.
    /// A failure on one does not stop the others; it adds that name to familyNotFound and makes the
    /// result false. An exception returns false, and familyNotFound keeps the names collected up to
    /// that point.
    /// </summary>
    public static bool LoadDefaultSeatFamilies(string filePath, Document doc, out List<string>? familyNotFound)
    {
        bool IsComplete = true;
        familyNotFound = new List<string>();
        try
        {
            // Load Fixed Seat Families
            string fam = RevitSystemSettings.DefaultFixedSeatFamilyName;
            if (!FamilyCommands.LoadFamily(doc, filePath, fam))
            {
                IsComplete = false;
                familyNotFound.Add(fam);
            }

            // Load Portable Seat Families 
            fam = RevitSystemSettings.DefaultPortableSeatFamilyName;
            if (!FamilyCommands.LoadFamily(doc, filePath, fam))
            {
                IsComplete = false;
                familyNotFound.Add(fam);
            }


            // Load Removable Seat Families 
            fam = RevitSystemSettings.DefaultRemovableSeatFamilyName;
            if (!FamilyCommands.LoadFamily(doc, filePath, fam))
            {
                IsComplete = false;
                familyNotFound.Add(fam);
            }

            return IsComplete;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return false;
        }
    }

    /// <summary>
    /// Loads each named family from filePath under a progress form sized to the number of names. A
    /// name whose file is missing or whose load fails goes into familyNotFound and makes the result
    /// false. An empty filePath, null names or a null doc returns false with an empty list.
    /// </summary>
    public static bool ReloadSeatFamilies(string filePath, List<string>? familyNames, Document doc,
        out List<string>? familyNotFound)
    {
        try
        {
            // Load Seat Families
            bool allLoaded = true;
            familyNotFound = new List<string>();
            if (filePath != string.Empty && familyNames != null && doc != null)
            {
                using (ELDALIA.MVVMToolkit.ProgressForms.ProgressForm pb =
                       new("Load Seat Families", 100))
                {
                    pb.Reset(familyNames.Count, "");
                    foreach (string fam in familyNames)
                    {
                        pb.Update(String.Concat("Loading Seat Family ", fam), 1);
                        
                        // Cancelling in the progress form returns false at once without loading
                        // the remaining names; familyNotFound then lists only the failures seen
                        // before cancelling.
                        if (pb.GetAbortFlag()) return false;
                        
                        // Because of Path.Combine(filePath, fam), each name must be a file name,
                        // including its extension, relative to filePath.
                        if (System.IO.File.Exists(Path.Combine(filePath, fam)))
                        {
                            if (!FamilyCommands.LoadFamily(doc, filePath, fam))
                            {
                                allLoaded = false;
                                familyNotFound.Add(fam);
                            }
                        }
                        else
                        {
                            allLoaded = false;
                            familyNotFound.Add(fam);
                        }
                    }
                    
                }

                LogCommands.LogVerbose(typeof(SeatFamily).FullName +
                                       ".ReloadSeatFamilies: Load Family Complete");
                return allLoaded;
            }
            else
            {
                LogCommands.LogVerbose(typeof(SeatFamily).FullName +
                                       ".ReloadSeatFamilies: Invalid or null Parameters");
                return false;
            }
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Deletes every seat family found by GetSeatFamiliesFromDocument, then the nested non-seat
    /// families found inside placed seat instances. The nested IDs are gathered first because
    /// deleting a parent family also removes its placed instances, and with them the subcomponents
    /// the IDs come from. Revit requires an open transaction for doc.Delete.
    /// </summary>
    public static bool DeleteSeatFamiliesFromDocument(Document doc)
    {
        try
        {
            // Collect shared subfamily IDs BEFORE deleting parent families
            IList<ElementId> sharedSubFamIds = CollectSharedSubFamilyIds(doc);

            foreach (SeatFamily? seatFamily in GetSeatFamiliesFromDocument(doc, false))
            {
                FamilySymbol? fs = seatFamily.Family;
                if (fs != null)
                {
                    // Deleting the Family element rather than the symbol removes all of its types
                    // and placed instances.
                    ElementId famId = fs.Family.Id;
                    doc.Delete(famId);
                }
            }

            // Delete shared subfamilies that were referenced by the parent families
            foreach (var subFamId in sharedSubFamIds)
            {
                try
                {
                    // The ID may no longer resolve to a Family, for example if it was removed
                    // along with a parent; such entries are skipped.
                    if (doc.GetElement(subFamId) is not Family subFam) continue;
                    // Skip subfamilies that still have instances in the document

                    if (new FilteredElementCollector(doc)?.OfClass(typeof(FamilyInstance))?.Cast<FamilyInstance>()?.Any(fi => fi.Symbol?.Family?.Id == subFamId) == true) continue;
                    // Reached only when no FamilyInstance of any type of this family remains, so a
                    // subfamily that is still placed elsewhere in the model is kept.
                    doc.Delete(subFamId);
                    LogCommands.LogVerbose(typeof(SeatFamily).FullName, $"DeleteSeatFamiliesFromDocument: Deleted shared subfamily '{subFam.Name}'");
                }
                catch (Exception ex)
                {
                    // Each subfamily failure is logged on its own, so one failed delete neither
                    // stops the rest nor fails the method.
                    LogCommands.LogError($"SeatFamily.DeleteSeatFamiliesFromDocument: Failed to delete shared subfamily {subFamId?.ToString()}", ex);
                }
            }

            // Returns true even when some subfamily deletes failed, since those errors are only
            // logged.
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Utility function to fill the observable collection when no seat families exist. This is to prevent the UI from not rendering until a valid seat family is added to the project.
    /// </summary>
    /// <returns></returns>
    public static SeatFamily GetInvalidSeatFamily()
    {
        return new SeatFamily
        {
            FamilyName = "[No Valid Seat Families]",
            IsEnabled = false
        };
    }
    /// <summary>
    /// Compares Version with the configured minimum using System.Version ordering, whose parts
    /// compare as numbers, not text: for example, version 2.10 against minimum 2.9 counts as
    /// current. A Version that is null or cannot be parsed returns false.
    /// </summary>
    public bool IsCurrentSeatFamily()
    {
        try
        {
            // If the minimum setting does not parse, minimumVersion is null and minimumVersion >
            // version evaluates to false, so any parseable version counts as current.
            System.Version.TryParse(RevitSystemSettings.MinimumSeatFamilyVersion, out Version minimumVersion);
            if (System.Version.TryParse(this.Version, out Version version))
            {
                if (minimumVersion > version) return false;
                return true;                
            }
            return false;
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            throw;
        }
    }
    /// <summary>
    /// Collects Generic Model family types flagged as valid seats and keeps the first type of each
    /// family name, so a family with several types appears once; returns null only for a null doc.
    /// </summary>
    private static IList<FamilySymbol>? SeatFamilyFilter(Document doc)
    {
        if (doc != null)
           return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilySymbol>()
                .Where(IsValidSeatFamily)
                .GroupBy(x => x.FamilyName)
                .Select(g => g.First())
                .ToList();
       
       return null;
    }
    /// <summary>
    /// <para>Helper that scans all valid seat-family instances in the document,
    /// finds any nested subfamily families that are not seat families themselves,
    /// and returns their element IDs so they can be deleted after the parent
    /// seat families.</para>
    /// </summary>
    private static IList<ElementId> CollectSharedSubFamilyIds(Document doc)
    {
        // The HashSet drops duplicates when many seat instances nest the same family.
        HashSet<ElementId> sharedSubFamIds = new HashSet<ElementId>();

        IList<FamilyInstance>? seatInstances = SeatFamilyInstanceFilter(doc);
        if (seatInstances == null) return sharedSubFamIds.ToList();

        foreach (FamilyInstance seatInstance in seatInstances)
        {
            try
            {
                // GetSubComponentIds returns the shared nested instances belonging to this seat
                // instance.
                ICollection<ElementId> subComponentIds = seatInstance.GetSubComponentIds();
                foreach (ElementId subId in subComponentIds)
                {
                    if (doc.GetElement(subId) is not FamilyInstance subFi) continue;
                    if (subFi.Symbol?.Family == null) continue;

                    // Only collect families that are NOT valid seat families
                    // (i.e. genuine nested subfamilies, not seat families themselves)
                    if (SeatFamily.IsValidSeatFamily(subFi.Symbol)) continue;

                    // Stores the family ID rather than the symbol, so the later delete removes the
                    // whole nested family.
                    sharedSubFamIds.Add(subFi.Symbol.Family.Id);
                }
            }
            catch (Exception ex)
            {
                // An instance whose subcomponents cannot be read is logged and skipped, and the
                // scan continues.
                LogCommands.LogError($"SeatFamily.CollectSharedSubFamilyIds: Failed to get subcomponents for instance {seatInstance.Id?.ToString()}", ex);
            }
        }

        LogCommands.LogVerbose(typeof(SeatFamily).FullName,
            $"CollectSharedSubFamilyIds: Found {sharedSubFamIds.Count} shared subfamily families to check");

        return sharedSubFamIds.ToList();
    }
    /// <summary>
    /// Applies the same category and valid-seat filter as SeatFamilyFilter, but to placed instances
    /// instead of types.
    /// </summary>
    private static IList<FamilyInstance>? SeatFamilyInstanceFilter(Document doc)
    {
        if (doc != null)
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilyInstance>()
                .Where(IsValidSeatFamily)
                .ToList();
        else return null;
    }
}
