namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// This class contains constant variables used across the application.
/// These variables can be accessed from anywhere within the application to ensure consistency.
/// For example, the value of AddinName can be retrieved using ApplicationSettings.AddinName.
/// </summary>
public static class ApplicationSettings
{
    public const string AddinName = "Performance Seating";
    public const string Copyright = "2026";
    public const string HelpUrl = "https://help.vendor.example/performance-seating";

    // Background update check: single hosted JSON at session start.
    public const string UpdateManifestUrl =
        "https://downloads.vendor.example/public-assets/addins/seating/PerformanceSeating-latest.json";
    public const string DownloadPageUrl =
        "https://help.vendor.example/performance-seating/getting-started/download/";

    /// <summary>
    /// Shared file names, listed once so every caller uses the same spelling.
    /// </summary>
    public const string LogFileName = "PBSeating.log";
    public const string HelpFileName = "Performance Seating.chm";
    public const string AddInFileName = "PerformanceSeating.addin";

    public const string AddInSubDirectory = "PerformanceSeating";
    public const string CompanyDirectoryName = "Northwind Studio";

    public const string FamExtension = ".rfa";
    public const string ModelExtension = ".rvt";

    /// <summary>
    /// A relative path under the studio directory; callers combine it with a root folder.
    /// </summary>
    public const string DefaultAssetSubPath = @"Northwind Studio\Performance Seating";

    public const string FocusPointFamilyName = "Focus Point";
    /// <summary>
    /// These names include the .rfa extension, but the focus point family name does not.
    /// </summary>
    public const string FixedSeatFamilyName = "PB_Fixed_Seat_18.rfa";
    public const string PortableSeatFamilyName = "PB_Portable_Seat.rfa";
    public const string RemovableSeatFamilyName = "PB_Removable_Seat_18.rfa";
    public const string SeatNumberTagName = "Seat Number Tag.rfa";
    public const string SeatWidthTagName = "Seat Width Tag.rfa";
    public const string SeatNumberCategoryName = "PB_Seat_Number";
    public const string SeatSizeCategoryName = "PB_Seat_Size";

    /// <summary>
    /// Version strings in the four-part form that System.Version.TryParse accepts, matching the
    /// form the update check compares.
    /// </summary>
    public const string MinimumApplicationVersion = "0.3.6.0";
    public const string MinimumFPFamilyVersion = "0.3.5.0";
    public const string MinimumSeatFamilyVersion = "0.3.5.0";
}
