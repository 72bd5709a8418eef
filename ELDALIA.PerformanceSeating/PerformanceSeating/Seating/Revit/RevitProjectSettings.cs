using Autodesk.Revit.DB;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;

namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// Process-wide singleton. Until a document load or save succeeds, `_initialized` is false and
/// every getter returns the on-disk defaults from `D` instead of the fields. The setters only write
/// the fields, so an assigned value has no effect until the instance is initialised.
/// </summary>
public class RevitProjectSettings
{
    // Singleton instance
    private static RevitProjectSettings? _instance;

    private bool _initialized;
    private string _view3DName = string.Empty;
    private string _lineStylePrefix = string.Empty;
    private string _lineStyleCenterDescriptor = string.Empty;
    private string _lineStyleEndDescriptor = string.Empty;
    private string _lineStyleCenterName = string.Empty;
    private string _lineStyleEndName = string.Empty;
    private GraphicsStyleType _lineStyleType = GraphicsStyleType.Projection;
    private bool _familyUpdateOn = true;
    private bool _projectUpdateOn = true;
    private Color? _lineStyleCenterColor;
    private Color? _lineStyleEndColor;
    private int _centerLineStyleWeight;
    private int _endLineStyleWeight;
    private string _applicationVersion;

    // Private constructor to prevent instantiation
    private RevitProjectSettings()
    {
    }

    // Singleton property
    public static RevitProjectSettings Instance => _instance ??= new RevitProjectSettings();


    // Local access to the settings
    private static RevitProjectData D => JsonSettingsManager.Settings.RevitProject;


    // Public properties with backing field logic
    public string View3DName
    {
        get => GetView3DName();
        set => _view3DName = value;
    }

    public string LineStylePrefix
    {
        get => GetLineStylePrefix();
        set => _lineStylePrefix = value;
    }

    public string LineStyleCenterDescriptor
    {
        get => GetLineStyleCenterDescriptor();
        set => _lineStyleCenterDescriptor = value;
    }

    public string LineStyleEndDescriptor
    {
        get => GetLineStyleEndDescriptor();
        set => _lineStyleEndDescriptor = value;
    }

    public string LineStyleCenterName => GetLineStyleCenterName();

    public Color LineStyleCenterColor
    {
        get => GetLineStyleCenterColor();
        set => _lineStyleCenterColor = value;
    }

    public string LineStyleEndName => GetLineStyleEndName();

    public Color LineStyleEndColor
    {
        get => GetLineStyleEndColor();
        set => _lineStyleEndColor = value;
    }

    public int CenterLineStyleWeight
    {
        get => GetCenterLineStyleWeight();
        set => _centerLineStyleWeight = value;
    }

    public int EndLineStyleWeight
    {
        get => GetEndLineStyleWeight();
        set => _endLineStyleWeight = value;
    }

    public GraphicsStyleType LineStyleType
    {
        get => GetLineStyleType();
        set => _lineStyleType = value;
    }

    public bool FamilyUpdateOn
    {
        get => GetFamilyUpdateOn();
        set => _familyUpdateOn = value;
    }

    public bool ProjectUpdateOn
    {
        get => GetProjectUpdateOn();
        set => _projectUpdateOn = value;
    }

    public string ApplicationVersion
    {
        get => GetApplicationVersion();
        set => _applicationVersion = value;
    }


    // Getter methods encapsulating fallback logic
    private string GetView3DName()
    {
        // Empty string counts as unset and falls back to the default, even after initialisation.
        return _initialized && _view3DName != string.Empty
            ? _view3DName
            : D.DefaultView3DName;
    }

    private string GetLineStylePrefix()
    {
        return _initialized && _lineStylePrefix != string.Empty
            ? _lineStylePrefix
            : D.DefaultLineStylePrefix;
    }

    private string GetLineStyleCenterDescriptor()
    {
        return _initialized && _lineStyleCenterDescriptor != string.Empty
            ? _lineStyleCenterDescriptor
            : D.DefaultLineStyleCenterDescriptor;
    }

    private string GetLineStyleEndDescriptor()
    {
        return _initialized && _lineStyleEndDescriptor != string.Empty
            ? _lineStyleEndDescriptor
            : D.DefaultLineStyleEndDescriptor;
    }

    private string GetLineStyleCenterName()
    {
        // With the reset defaults this gives "-SeatRef - " + "Center" = "-SeatRef - Center".
        // Changing the prefix or descriptor renames the style the code looks for.
        return LineStylePrefix + LineStyleCenterDescriptor;
    }

    private Color GetLineStyleCenterColor()
    {
        // Null counts as unset, and the parsed default is used. A malformed stored default comes
        // back as 255,128,0.
        return _initialized && _lineStyleCenterColor != null
            ? _lineStyleCenterColor
            : ParseRevitColor(D.DefaultLineStyleCenterColor);
    }

    private string GetLineStyleEndName()
    {
        return LineStylePrefix + LineStyleEndDescriptor;
    }

    private Color GetLineStyleEndColor()
    {
        return _initialized && _lineStyleEndColor != null
            ? _lineStyleEndColor
            : ParseRevitColor(D.DefaultLineStyleEndColor);
    }

    private int GetCenterLineStyleWeight()
    {
        // Zero or negative weights count as unset, so 0 falls back to the default (2 after a
        // reset).
        return _initialized && _centerLineStyleWeight >= 1
            ? _centerLineStyleWeight
            : D.DefaultCenterLineStyleWeight;
    }

    private int GetEndLineStyleWeight()
    {
        return _initialized && _endLineStyleWeight >= 1
            ? _endLineStyleWeight
            : D.DefaultEndLineStyleWeight;
    }

    private GraphicsStyleType GetLineStyleType()
    {
        // No range check is made, so any stored int is cast straight to `GraphicsStyleType`.
        return _initialized
            ? _lineStyleType
            : (GraphicsStyleType)D.DefaultLineStyleType;
    }

    private bool GetFamilyUpdateOn()
    {
        return _initialized
            ? _familyUpdateOn
            : D.FamilyUpdateOn;
    }

    private bool GetProjectUpdateOn()
    {
        return _initialized
            ? _projectUpdateOn
            : D.ProjectUpdateOn;
    }

    private string GetApplicationVersion()
    {
        // Only null falls back here. Unlike the string getters, an empty version is returned as
        // is.
        return _initialized && _applicationVersion != null
            ? _applicationVersion
            : D.ApplicationVersion;
    }

    // Default settings management

    public static void ResetToDefaults(string addInVersion)
    {
        // Each setter saves the JSON file itself, so a reset writes the file once per value.
        SetDefaultView3DName("SeatingView3D");
        SetDefaultLineStylePrefix("-SeatRef - ");
        SetDefaultLineStyleCenterName("Center");
        SetDefaultLineStyleCenterColor(new Color(255, 128, 000));
        SetDefaultLineStyleEndName("End");
        SetDefaultLineStyleEndColor(new Color(128, 000, 000));
        SetDefaultCenterLineStyleWeight(2);
        SetDefaultEndLineStyleWeight(2);
        SetDefaultLineSetLineStyleType(GraphicsStyleType.Projection);
        SetDefaultFamilyUpdateOn(true);
        SetDefaultProjectUpdateOn(true);
        SetDefaultApplicationVersion(addInVersion);
        // Cleared last so the getters return the defaults just written, not values left in the
        // fields from a document.
        Instance._initialized = false;
    }

    public static void SetDefaultView3DName(string value)
    {
        D.DefaultView3DName = value;
        JsonSettingsManager.Save(); // Automatically save changes
    }

    public static void SetDefaultLineStylePrefix(string value)
    {
        D.DefaultLineStylePrefix = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultLineStyleCenterName(string value)
    {
        D.DefaultLineStyleCenterDescriptor = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultLineStyleCenterColor(Color color)
    {
        D.DefaultLineStyleCenterColor = FormatColor(color);
        JsonSettingsManager.Save();
    }

    public static void SetDefaultLineStyleEndName(string value)
    {
        D.DefaultLineStyleEndDescriptor = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultLineStyleEndColor(Color color)
    {
        D.DefaultLineStyleEndColor = FormatColor(color);
        JsonSettingsManager.Save();
    }

    public static void SetDefaultCenterLineStyleWeight(int value)
    {
        D.DefaultCenterLineStyleWeight = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultEndLineStyleWeight(int value)
    {
        D.DefaultEndLineStyleWeight = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultLineSetLineStyleType(GraphicsStyleType lineStyleType)
    {
        D.DefaultLineStyleType = (int)lineStyleType;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultFamilyUpdateOn(bool value)
    {
        D.FamilyUpdateOn = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultProjectUpdateOn(bool value)
    {
        D.ProjectUpdateOn = value;
        JsonSettingsManager.Save();
    }

    public static void SetDefaultApplicationVersion(string value)
    {
        D.ApplicationVersion = value;
        JsonSettingsManager.Save();
    }


    // *** Get settings methods ***

    /// <summary>
    /// Gets settings from schema in document.
    /// </summary>
    public bool GetSettingsFromDocument(Document doc)
    {
        try
        {
            // The Revit-project settings are read before the project settings. If either read
            // fails, the getters go back to defaults.
            if (!GetRevitProjectSettingsFromDocument(doc))
            {
                _initialized = false;
                ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(false);
                return false;
            }

            if (!GetProjectSettingsFromDocument(doc))
            {
                _initialized = false;
                return false;
            }

            _initialized = true;
            return true; // Successfully initialized
        }
        catch (Exception e)
        {
            // Initialisation is cleared before rethrowing, so a failed load never leaves document
            // values active.
            _initialized = false;
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Gets settings from schema in document.
    /// </summary>
    private bool GetRevitProjectSettingsFromDocument(Document doc)
    {
        try
        {
            if (RevitProjectSettingsSchema.GetRevitProjectSettings(this, doc) == null)
                return false; // Failed to initialize

            return true; // Successfully initialized
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Gets settings from schema in document.
    /// </summary>
    private bool GetProjectSettingsFromDocument(Document doc)
    {
        try
        {
            // The result also decides the initialised state of `ProjectSettings.Instance`, whether
            // or not the read succeeds.
            var projectSettingsFromDoc = ProjectSettingsSchema.GetProjectSettings(ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance, doc);

            if (projectSettingsFromDoc == null)
            {
                ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(false);
                return false; // Failed to initialize
            }
            
            ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(true);
            return true; // Successfully initialized
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Saves settings to schema in document.
    /// </summary>
    public bool SaveSettingsToDocument(Document doc)
    {
        try
        {
            if (!SaveRevitProjectSettingsToDocument(doc))
            {
                _initialized = false;
                return false;
            }

            if (!SaveProjectSettingsToDocument(doc))
            {
                _initialized = false;
                return false;
            }

            _initialized = true;
            
            return true; // Successfully initialized
        }
        catch (Exception e)
        {
            _initialized = false;
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Saves settings to schema in document.
    /// </summary>
    private bool SaveRevitProjectSettingsToDocument(Document doc)
    {
        try
        {
            if (RevitProjectSettingsSchema.AddRevitProjectSettingsToDocument(doc, this)) return true; // Saved successfully
            return false; // Failed to save
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Saves settings to schema in document.
    /// </summary>
    private bool SaveProjectSettingsToDocument(Document doc)
    {
        try
        {
            // Success is reported only if the settings can be read back from the document after
            // they are added. A failed add or a failed read-back marks `ProjectSettings`
            // uninitialised.
            if (ProjectSettingsSchema.AddProjectSettingsToDocument(doc, ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance))
            {
                if (GetProjectSettingsFromDocument(doc))
                {
                    ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(true);
                    return true; // Saved successfully
                }

                ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(false);
                return false; // Failed to save
            }

            ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(false);
            return false; // Failed to save
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            // `ProjectSettings` is marked uninitialised before the exception is passed on.
            ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.Initialize(false);
            throw;
        }
    }

    // Helper methods for conversions and parsing
    private static GraphicsStyleType ConvertIntToRevitGraphicsStyleType(int value)
    {
        return (GraphicsStyleType)value;
    }

    /// <summary>
    /// Expects "r,g,b" with each part a byte from 0 to 255, for example "128, 0, 0" gives
    /// (128,0,0). A wrong part count, a value over 255, or a non-number gives the fallback colour
    /// instead.
    /// </summary>
    private static Color ParseRevitColor(string rgb)
    {
        // Default color if parsing fails
        var defaultColor = new Color(255, 128, 000);

        try
        {
            // A null input throws here. The catch below turns that into the fallback colour.
            var components = rgb.Split(',');
            if (components.Length == 3 &&
                byte.TryParse(components[0].Trim(), out var r) &&
                byte.TryParse(components[1].Trim(), out var g) &&
                byte.TryParse(components[2].Trim(), out var b))
                return new Color(r, g, b);
        }
        catch
        {
            // Ignored: will fallback to default color
        }

        return defaultColor;
    }

    private static string FormatColor(Color color)
    {
        // Writes the same "r,g,b" form that `ParseRevitColor` reads, for example (255,128,0)
        // becomes "255,128,0".
        return $"{color.Red},{color.Green},{color.Blue}";
    }

    public bool IsSchemaValid(Document doc)
    {
        return RevitProjectSettingsSchema.IsValid(this, doc);
    }

    /// <summary>
    /// Unlike the load and save methods, errors here are logged and reported as false, not
    /// rethrown. If the Revit-project step fails, the project step is not run.
    /// </summary>
    public bool UpdateSchemaInDocument(Document doc, string applicationVersion)
    {
        //Update current access settings with new version, along with input settings
        try
        {
            // Assigned before the schemas are rebuilt, so that the save below starts from this
            // version.
            ApplicationVersion = applicationVersion;
            if (!UpdateRevitProjectSchemaInDocument(doc))
                return false;
            if (!UpdateProjectSchemaInDocument(doc))
                return false;
            return true;
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            return false;
        }
    }

    private bool UpdateRevitProjectSchemaInDocument(Document doc)
    {
        try
        {
            if (GetRevitProjectSettingsFromDocument(doc))
            {
                // Set so the values just read from the document, rather than the defaults, are
                // what get written into the recreated schema.
                _initialized = true;

                //delete existing schema
                RevitProjectSettingsSchema.RemoveSchema(doc);

                //set this settings instance to the new version, add schema back into document
                RevitProjectSettingsSchema.CreateSchema(this);

                //save settings to document
                if (!SaveSettingsToDocument(doc))
                    return false;

                LogCommands.LogVerbose("RevitProjectSettings Schema Re-Initialized");
                return true;
            }

            LogCommands.LogVerbose(
                "UpdateRevitProjectSchemaInDocument: No Revit project settings in schema found.  Returning false");
            return false;
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            return false;
        }
    }

    private bool UpdateProjectSchemaInDocument(Document doc)
    {
        try
        {
            if (GetProjectSettingsFromDocument(doc))
            {
                _initialized = true;

                //delete existing schema
                ProjectSettingsSchema.RemoveSchema(doc);

                //set this settings instance to the new version, add schema back into document
                ProjectSettingsSchema.CreateSchema(ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance);

                //save settings to document
                if (!SaveSettingsToDocument(doc)) //saves project settings
                    return false;

                // Marked valid only after the schema has been recreated and saved.
                ELDALIA.PerformanceSeating.Seating.ProjectSettings.Instance.SetSchemaValid();

                LogCommands.LogVerbose("ProjectSettings Schema Re-Initialized");
                return true;
            }

            LogCommands.LogVerbose(
                "UpdateProjectSchemaInDocument: No project settings in schema found.  Returning false");
            return false;
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            return false;
        }
    }

    // *** Updater Methods ***

    public bool SetFamilyUpdater(bool enable, Document doc)
    {
        try
        {
            // The value is stored before saving because the save reads it from the instance. Only
            // the Revit-project settings are written here, not the project settings.
            Instance.FamilyUpdateOn = enable;
            // If the save fails, the new value stays in memory but the document keeps the old one.
            if (SaveRevitProjectSettingsToDocument(doc))
                return true; // Saved successfully
            return false; // Failed to save
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            // Errors are logged and then rethrown to the caller.
            throw;
        }
    }

    public bool SetProjectUpdater(bool enable, Document doc)
    {
        try
        {
            // Same order as `SetFamilyUpdater`: the value is set first and only the Revit-project
            // settings are saved.
            Instance.ProjectUpdateOn = enable;
            if (SaveRevitProjectSettingsToDocument(doc))
                return true; // Saved successfully
            return false; // Failed to save
        }
        catch (Exception e)
        {
            LogCommands.LogError(e);
            Console.WriteLine(e);
            throw;
        }
    }
}
