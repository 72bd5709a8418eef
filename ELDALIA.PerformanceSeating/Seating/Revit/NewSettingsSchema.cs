/*
 * Saves project settings into a Revit data storage element and reads them back, using a
 * twelve-field schema built through the RevitSchema and PBEntityStore wrappers. Reading goes
 * GetRevitProjectSettings, then ValidateProjectSettings, then ValidateSchema. When the current
 * GUID is not registered, a schema found by the same name is treated as an earlier layout and
 * migrated. ConvertSchemaSettings registers the new schema, copies each field through
 * AddRevitProjectSettingsToDocument, preferring old stored values over the given settings, and
 * then removes the old schema. Colors travel as strings and the line style type as its enum's int
 * value, so writer and reader must use matching conversions.
 */
#region Namespaces
using ELDALIA.PBRevitUtils.ExtensibleStorage;
using RevitDataStorage = ELDALIA.PBRevitUtils.ExtensibleStorage.PBEntityStore;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;

using System;

using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

#endregion

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public static class NewSettingsSchema
{
    #region Fields
    /// <summary>
    /// Registration is checked by this GUID, while ValidatePreviousSchema searches by the name
    /// below, so changing either one changes which schema gets migrated.
    /// </summary>
    private static Guid _schemaGuid = new Guid("{04C0C23D-C8C6-4BB4-9DA5-73F28CC29128}");
    private static string _schemaName = "TestSchema";

    #endregion Fields

    #region Methods
    public static Autodesk.Revit.DB.ExtensibleStorage.Schema? GetSchema()
    {
        if (!IsRegistered())
        {
            return null;
        }

        return Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(_schemaGuid);
    }
    public static bool IsRegistered()
    {
        return Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(_schemaGuid) is not null;
    }
    public static RevitSchema CreateSchema(RevitProjectSettings settings)
    {
        // When already registered, the field list below is skipped and the existing schema is
        // returned, so new fields only appear on a fresh registration.
        if (!IsRegistered())
        {
            var schema = new RevitSchema(_schemaGuid, _schemaName);
            // Each name here must match the strings used in AddRevitProjectSettingsToDocument and
            // GetRevitProjectSettings, and each declared type must match the value passed there:
            // colors as strings, LineStyleType as int.
            schema.RegisterSimpleField("View3DName", typeof(string), "The name of the 3D view to use for locating floor planes");
            schema.RegisterSimpleField("LineStylePrefix", typeof(string), "The prefix to use for reference line style names");
            schema.RegisterSimpleField("LineStyleCenterDescriptor", typeof(string), "The descriptor to use for the center reference line style name");
            schema.RegisterSimpleField("LineStyleEndDescriptor", typeof(string), "The descriptor to use for the end reference line style name");
            schema.RegisterSimpleField("LineStyleCenterColor", typeof(string), "The center reference line style color");
            schema.RegisterSimpleField("LineStyleEndColor", typeof(string), "The end reference line style color");
            schema.RegisterSimpleField("CenterLineStyleWeight", typeof(int), "The center reference line style weight");
            schema.RegisterSimpleField("EndLineStyleWeight", typeof(int), "The end reference line style weight");
            schema.RegisterSimpleField("LineStyleType", typeof(int), "The Revit linestyle type enumerator for reference lines");
            schema.RegisterSimpleField("FamilyUpdateOn", typeof(bool), "Determines if families in model should be updated");
            schema.RegisterSimpleField("ProjectUpdateOn", typeof(bool), "Determines if project model should be updated for current add-in");
            schema.RegisterSimpleField("ApplicationVersion", typeof(string), "The add-in application version used with the model");

            schema.Create();

            return schema;
        }

        return RevitSchema.GetRevitSchema(_schemaGuid);
    }
    public static void AddRevitProjectSettingsToDocument(Autodesk.Revit.DB.Document doc, RevitProjectSettings settings, RevitDataStorage? oldStorage = null)
    {
        var schema = GetSchema();
        // The last argument, true, asks Open to create the data storage if none exists; with
        // false the caller handles a null result.
        var dataStorage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, true);

        try
        {
            // Each call writes either the settings value or, during a migration, the value stored
            // under the same name in oldStorage.
            UpdateField(dataStorage, "View3DName", settings.View3DName, oldStorage);
            UpdateField(dataStorage, "LineStylePrefix", settings.LineStylePrefix, oldStorage);
            UpdateField(dataStorage, "LineStyleCenterDescriptor", settings.LineStyleCenterDescriptor, oldStorage);
            UpdateField(dataStorage, "LineStyleEndDescriptor", settings.LineStyleEndDescriptor, oldStorage);
            // Colors are stored as text; GetRevitProjectSettings turns them back with
            // ConvertStringToRevitColor.
            UpdateField(dataStorage, "LineStyleCenterColor", Converters.ConvertRevitColorToString(settings.LineStyleCenterColor), oldStorage);
            UpdateField(dataStorage, "LineStyleEndColor", Converters.ConvertRevitColorToString(settings.LineStyleEndColor), oldStorage);
            UpdateField(dataStorage, "CenterLineStyleWeight", settings.CenterLineStyleWeight, oldStorage);
            UpdateField(dataStorage, "EndLineStyleWeight", settings.EndLineStyleWeight, oldStorage);
            UpdateField(dataStorage, "LineStyleType", (int)settings.LineStyleType, oldStorage);
            UpdateField(dataStorage, "FamilyUpdateOn", settings.FamilyUpdateOn, oldStorage);
            UpdateField(dataStorage, "ProjectUpdateOn", settings.ProjectUpdateOn, oldStorage);
            UpdateField(dataStorage, "ApplicationVersion", settings.ApplicationVersion, oldStorage);
        }
        catch(Exception ex)
        {
            // A failed field leaves the later fields unwritten; the error is passed on, so a
            // migration stops before it removes the old schema.
            Console.WriteLine(ex);
            throw;
        }
    }

    /// <summary>
    /// Fills the passed settings object in place and returns that same instance. It returns null
    /// when an argument is null, when no schema is found or migrated, or when the document has no
    /// storage entity for the schema.
    /// </summary>
    public static RevitProjectSettings? GetRevitProjectSettings(RevitProjectSettings settings, Autodesk.Revit.DB.Document doc)
    {
        try
        {

            var dataStorage = ValidateProjectSettings(settings, doc);
            if (dataStorage == null)
            {
                return null;
            }

            settings.View3DName = GetField<string>(dataStorage, "View3DName");

            settings.LineStylePrefix = GetField<string>(dataStorage, "LineStylePrefix");

            settings.LineStyleCenterDescriptor = GetField<string>(dataStorage, "LineStyleCenterDescriptor");

            settings.LineStyleEndDescriptor = GetField<string>(dataStorage, "LineStyleEndDescriptor");

            settings.LineStyleCenterColor = Converters.ConvertStringToRevitColor(GetField<string>(dataStorage, "LineStyleCenterColor"));

            settings.LineStyleEndColor = Converters.ConvertStringToRevitColor(GetField<string>(dataStorage, "LineStyleEndColor"));

            settings.CenterLineStyleWeight = GetField<int>(dataStorage, "CenterLineStyleWeight");

            settings.EndLineStyleWeight = GetField<int>(dataStorage, "EndLineStyleWeight");

            // Reverses the int cast used when writing; in C#, an int with no named
            // GraphicsStyleType member still casts without error.
            settings.LineStyleType = (Autodesk.Revit.DB.GraphicsStyleType)GetField<int>(dataStorage, "LineStyleType");

            settings.FamilyUpdateOn = GetField<bool>(dataStorage, "FamilyUpdateOn");
            settings.ProjectUpdateOn = GetField<bool>(dataStorage, "ProjectUpdateOn");

            settings.ApplicationVersion = GetField<string>(dataStorage, "ApplicationVersion");



            LogCommands.LogVerbose("RevitProjectSettings updated to RevitProjectSchema Values ");
            return settings;


        }
        catch(Exception ex)
        {
            LogCommands.LogError(ex);
            throw;
        }

    }
    private static T GetField<T>(RevitDataStorage storage, string fieldName)
    {
        return storage.GetField<T>(fieldName);
    }
    /// <summary>
    /// The current schema is tried first; only when it is absent is an older one looked up by name
    /// and migrated before the data storage is opened.
    /// </summary>
    private static RevitDataStorage ValidateProjectSettings(RevitProjectSettings settings, Autodesk.Revit.DB.Document doc)
    {
        if (settings == null || doc == null)
        {
            LogCommands.LogWarning("RevitProjectSchema ValidateProjectSettings Exited without Retrieval");
            return null;
        }
        var schema = ValidateSchema();
        if (schema == null)
        {
            schema = ValidatePreviousSchema();
            if(schema != null)
            {
                schema = ConvertSchemaSettings(settings, doc, schema);
            }
        }
        if (schema == null)
        {
            return null;

        }
        return ValidateDataStorage(doc, schema);
    }
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema? ConvertSchemaSettings(RevitProjectSettings settings, Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ExtensibleStorage.Schema oldSchema)
    {
        // false means no storage is created here, so a document without old data yields null and
        // no new schema is registered.
        var oldDataStorage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, oldSchema, false);
        if (oldDataStorage == null || !oldDataStorage.HasEntity)
        {
            return null;
        }

        // The new schema must exist before AddRevitProjectSettingsToDocument, which opens storage
        // against GetSchema().
        RevitSchema newSchema = CreateSchema(settings);

        AddRevitProjectSettingsToDocument(doc, settings, oldDataStorage);

        // Removing the old schema last keeps its data readable until the new entity holds every
        // field.
        ExtensibleStorageCommands.RemoveSchema(doc, oldSchema);

        return newSchema.Schema;
    }
    private static RevitDataStorage? ValidateDataStorage(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ExtensibleStorage.Schema schema)
    {
        var dataStorage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, false);
        // A missing storage element and one with no entity for this schema both count as absent.
        if (dataStorage == null || !dataStorage.HasEntity)
        {
            LogCommands.LogVerbose("RevitProjectSettingsSchema.GetProjectSettings: Datastorage does not exist");
            return null;
        }
        return dataStorage;
    }
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema? ValidateSchema()
    {
        Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();

        if (schema == null)
        {
            LogCommands.LogVerbose("RevitProjectSettingsSchema.GetProjectSettings: Schema does not exist");
        }
        return schema;
    }
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema? ValidatePreviousSchema()
    {
        // The lookup is by name rather than GUID, so whatever registered schema carries this name
        // is taken as the earlier layout.
        RevitSchema? oldSchema = RevitSchema.GetRevitSchema(_schemaName);
        return oldSchema?.Schema;
    }
    private static void UpdateField<FieldType>(RevitDataStorage storage,string fieldName, FieldType value, RevitDataStorage? oldStorage = null)
    {
        try
        {
            // Starts from the new value. When reading the same field from oldStorage throws, the
            // exception is only logged and the settings value is written instead; for example, an
            // old layout without ApplicationVersion keeps settings.ApplicationVersion.
            FieldType retrievalValue = value;
            if (oldStorage != null)
            {
                try
                {
                    retrievalValue = GetFieldValue<FieldType>(oldStorage, fieldName);
                }
                catch (Exception ex)
                {
                    LogCommands.LogVerbose(ex.Message);
                }
            }
            storage.UpdateField<FieldType>(fieldName, retrievalValue);

        }
        catch (Exception ex)
        {
            LogCommands.LogError(ex);
            Console.WriteLine(ex);
            throw;
        }
    }
    /// <summary>
    /// Rethrows any failure unchanged, so UpdateField's inner catch can decide to fall back to the
    /// new value.
    /// </summary>
    private static FieldType GetFieldValue<FieldType>(RevitDataStorage storage, string fieldName)
    {
        try
        {
            return storage.GetField<FieldType>(fieldName);
        }
        catch
        {
            throw;
        }
    }

    #endregion Methods
}
