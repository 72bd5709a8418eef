using ELDALIA.PBRevitUtils.ExtensibleStorage;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// Add-in wide values: the shared parameters that the seat and focus point families carry, the
/// family names and minimum versions (from ApplicationSettings), and the per-user flags and
/// licence fields held in settings.json (RevitSystem).
/// </summary>
public static class RevitSystemSettings
{
    private static RevitSystemData S => JsonSettingsManager.Settings.RevitSystem;

    public const string Copyright = ApplicationSettings.Copyright;
    public static readonly Uri HelpUrl = new Uri(ApplicationSettings.HelpUrl);

    public const string FamExtension = ApplicationSettings.FamExtension;
    public const string DefaultFocusPointFamilyName = ApplicationSettings.FocusPointFamilyName;
    public const string DefaultFixedSeatFamilyName = ApplicationSettings.FixedSeatFamilyName;
    public const string DefaultPortableSeatFamilyName = ApplicationSettings.PortableSeatFamilyName;
    public const string DefaultRemovableSeatFamilyName = ApplicationSettings.RemovableSeatFamilyName;
    public const string MinimumFPFamilyVersion = ApplicationSettings.MinimumFPFamilyVersion;
    public const string MinimumSeatFamilyVersion = ApplicationSettings.MinimumSeatFamilyVersion;

    /// <summary>
    /// Shared parameters, found on a family by GUID whatever their names. Type parameters:
    /// FamilyVersion (text), IsValidSeat, GangSeatCount, HasEndStandard and IsSharedStandard
    /// (integer flags or counts), SeatWidth, StandardWidth and EndStandardWidth (lengths).
    /// Instance parameters: FocusPointName, Venue, AreaName, RowIdentifier and SeatNumber 1-3
    /// (text), AddGap (length) and SeatLock (integer flag).
    /// </summary>
    public static readonly Guid FocusPointNameGuid = new Guid("{7357D5F0-2463-4027-827A-7BC8C63FC51F}");
    public static readonly Guid FamilyVersionGuid = new Guid("{7FCD980F-2D38-4E15-A3A3-2A9213EA0389}");
    public static readonly Guid IsValidSeatGuid = new Guid("{2D4F82F5-8E07-45A7-A610-10EDF0A9B130}");
    public static readonly Guid VenueGuid = new Guid("{7EE82493-FFCD-417F-A413-6D4188258EC4}");
    public static readonly Guid AreaNameGuid = new Guid("{5CACB373-AED9-49F5-B3BC-4E157897A6FD}");
    public static readonly Guid RowIdentifierGuid = new Guid("{8B091F69-D1EA-4240-BBB1-342E803BFF51}");
    public static readonly Guid SeatNumberGuid = new Guid("{07E78313-A012-4276-A737-52C5346AC76E}");
    public static readonly Guid SeatNumber2Guid = new Guid("{D8FA9D37-9AA6-4162-AFFE-0878605C5D98}");
    public static readonly Guid SeatNumber3Guid = new Guid("{2EBD90DB-87C4-45D7-9D98-4750D71A0B8B}");
    public static readonly Guid SeatWidthGuid = new Guid("{BDDD692E-17D4-41FE-84B4-07B2C0B09E0C}");
    public static readonly Guid AddGapGuid = new Guid("{78D6537F-644A-4DCA-B2FC-E72766D860AC}");
    public static readonly Guid GangSeatCountGuid = new Guid("{5AC81E27-9CBA-43C1-B44F-118334482D4D}");
    public static readonly Guid SeatLockGuid = new Guid("{F1F932BB-05CA-469F-B820-DD5C90272E26}");
    public static readonly Guid HasEndStandardGuid = new Guid("{B56DFE87-76EE-486C-A3F5-1AE0C989C0FC}");
    public static readonly Guid IsSharedStandardGuid = new Guid("{66D71B94-7FE7-4587-A052-8DBC3B656EF8}");
    public static readonly Guid StandardWidthGuid = new Guid("{AC2E2CC4-6ADC-45FA-8274-8C47D0AA4E8F}");
    public static readonly Guid EndStandardWidthGuid = new Guid("{D2AF0679-0D58-45FB-BE90-5D69C026C47E}");

    /// <summary>
    /// The owner of the storage element that holds the add-in's settings schemas.
    /// </summary>
    public static readonly PBStorageOwner StorageOwner =
        new PBStorageOwner(ApplicationSettings.AddInSubDirectory, ApplicationSettings.AddinName);

    public static string License => S.License;
    public static string LicenseKey => S.LicenseKey;
    public static string InstanceId => S.InstanceId;
    public static bool VerboseLoggingEnabled => S.VerboseLogging;
    public static bool UseFamilyInsertRotation => S.UseFamilyInsertRotation;

    /// <summary>
    /// Saves the choice for later sessions and applies it to this session's log at once.
    /// </summary>
    public static void SetVerboseLogging(bool isVerbose)
    {
        S.VerboseLogging = isVerbose;
        JsonSettingsManager.Save();
        LogCommands.SetVerbose(isVerbose);
    }
}
