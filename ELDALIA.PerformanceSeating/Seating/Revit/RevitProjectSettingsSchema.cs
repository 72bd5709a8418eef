/*
 * Keeps the add-in's project settings in a Revit extensible storage entity on the storage owner
 * element, with one field per setting, colors held as strings and the line style type as an int. A
 * write first makes sure the schema is registered, then sends each value through UpdateField. A
 * read goes through ValidateProjectSettings, which finds the schema by GUID or, failing that, by
 * name. A schema found only by name is migrated by ConvertSchemaSettings into the current one,
 * copying every old value the new fields can read and then removing the old schema. Only then is
 * the storage opened and each field copied back into the caller's settings object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBRevitUtils.ExtensibleStorage;
using RevitDataStorage = ELDALIA.PBRevitUtils.ExtensibleStorage.PBEntityStore;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBUtils.PBLogger;
using PerformanceSeating.Seating.Revit;
using System;


namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class RevitProjectSettingsSchema
    {

        #region Constants
        /// <summary>
        /// Schema.Lookup finds the registered schema by this GUID, so a schema registered under any
        /// other GUID is invisible to GetSchema and can only be reached by name through
        /// ValidatePreviousSchema.
        /// </summary>
        private static readonly Guid _schemaGuid = new Guid("{7C4C6182-61A7-4CEA-88FF-CCD883EFAB9C}");
        /// <summary>
        /// Given to RevitSchema at creation, and used by ValidatePreviousSchema to find an earlier
        /// schema with the same name.
        /// </summary>
        private static readonly string _schemaName = "RevitProjectSettings";
        #endregion

        #region Schema Methods
        /// <summary>
        /// Returns null instead of creating the schema when it is not registered; callers that need
        /// a schema call CreateSchema.
        /// </summary>
        public static Schema GetSchema()
        {
            if (IsRegistered() == false)
            {
                return null;
            }

            return Schema.Lookup(_schemaGuid);
        }

        public static bool IsRegistered()
        {
            return (Schema.Lookup(_schemaGuid) != null);
        }

        /// <summary>
        /// Registers the schema with twelve fields when it is absent, or returns the registered one
        /// wrapped by GUID. Fields are later read and written by name, so these names must match
        /// the strings used in AddRevitProjectSettingsToDocument and GetRevitProjectSettings.
        /// </summary>
        public static RevitSchema CreateSchema(RevitProjectSettings settings)
        {
            try
            {
                if (IsRegistered() == false)
                {
                    RevitSchema schema = new RevitSchema(_schemaGuid, _schemaName);

                    schema.RegisterSimpleField("View3DName", typeof(string), "The name of the 3D view to use for locating floor planes");
                    schema.RegisterSimpleField("LineStylePrefix", typeof(string), "The prefix to use for reference line style names");
                    schema.RegisterSimpleField("LineStyleCenterDescriptor", typeof(string), "The descriptor to use for the center reference line style name");
                    schema.RegisterSimpleField("LineStyleEndDescriptor", typeof(string), "The descriptor to use for the end reference line style name");
                    // Colors are stored as strings: Converters turns a Revit color into this form
                    // on write and back into a color on read.
                    schema.RegisterSimpleField("LineStyleCenterColor", typeof(string), "The center reference line style color");
                    schema.RegisterSimpleField("LineStyleEndColor", typeof(string), "The end reference line style color");
                    schema.RegisterSimpleField("CenterLineStyleWeight", typeof(int), "The center reference line style weight");
                    schema.RegisterSimpleField("EndLineStyleWeight", typeof(int), "The end reference line style weight");
                    // Holds the int value of a GraphicsStyleType, which is cast back to the enum
                    // on read.
                    schema.RegisterSimpleField("LineStyleType", typeof(int), "The Revit linestyle type enumerator for reference lines");
                    schema.RegisterSimpleField("FamilyUpdateOn", typeof(bool), "Determines if families in model should be updated");
                    schema.RegisterSimpleField("ProjectUpdateOn", typeof(bool), "Determines if project model should be updated for current add-in");
                    schema.RegisterSimpleField("ApplicationVersion", typeof(string), "The add-in application version used with the model");

                    // Registration happens only here, after every field above has been declared.
                    schema.Create();
                    
                    return schema;
                }

                return RevitSchema.GetRevitSchema(_schemaGuid);
            }
            catch (Exception ex)
            {
                // The error is logged and written to the console, then rethrown unchanged so the
                // caller still sees the failure.
                ELDALIA.PBUtils.PBLogger.LogCommands.LogError(ex);
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        public static bool RemoveSchema(Document doc)
        {
            return ExtensibleStorageCommands.RemoveSchema(doc, GetSchema());
        }
        #endregion

        #region Project Settings Methods
        /// <summary>
        /// Writes every setting into the add-in's storage, registering the schema first when
        /// needed. When oldStorage is given, as during a migration, each field takes its value from
        /// the old storage where it can be read there, and from settings otherwise. Returns false
        /// when a field is not found, and rethrows any other failure after logging it.
        /// </summary>
        public static bool AddRevitProjectSettingsToDocument(Document doc, RevitProjectSettings settings, RevitDataStorage oldStorage = null)
        {
            Schema schema = GetSchema();

            if (schema == null)
            {
                // The Revit Schema is taken from inside the wrapper that CreateSchema returns.
                schema = CreateSchema(settings).Schema;
            }

            // Opened with the last argument true, while every read path in this class passes
            // false.
            RevitDataStorage storage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, true);

            try
            {
                UpdateField(storage, "View3DName", settings.View3DName, oldStorage);
                UpdateField(storage, "LineStylePrefix", settings.LineStylePrefix, oldStorage);
                UpdateField(storage, "LineStyleCenterDescriptor", settings.LineStyleCenterDescriptor, oldStorage);
                UpdateField(storage, "LineStyleEndDescriptor", settings.LineStyleEndDescriptor, oldStorage);
                UpdateField(storage, "LineStyleCenterColor", Converters.ConvertRevitColorToString(settings.LineStyleCenterColor), oldStorage);
                UpdateField(storage, "LineStyleEndColor", Converters.ConvertRevitColorToString(settings.LineStyleEndColor), oldStorage);
                UpdateField(storage, "CenterLineStyleWeight", settings.CenterLineStyleWeight, oldStorage);
                UpdateField(storage, "EndLineStyleWeight", settings.EndLineStyleWeight, oldStorage);
                // The enum is written as its int value, matching the int field registered for
                // LineStyleType.
                UpdateField(storage, "LineStyleType", (int)settings.LineStyleType, oldStorage);
                UpdateField(storage, "FamilyUpdateOn", settings.FamilyUpdateOn, oldStorage);
                UpdateField(storage, "ProjectUpdateOn", settings.ProjectUpdateOn, oldStorage);
                UpdateField(storage, "ApplicationVersion", settings.ApplicationVersion, oldStorage);
            }
            catch (RevitSchemaFieldNotFoundException ex)
            {

                // UpdateField logs and rethrows, so a missing field reaches this handler and
                // becomes a false result instead of an exception.
                LogCommands.LogInfo($"RevitProjectSettingsSchema.AddRevitProjectSettingsToDocument Failed:  {ex}");
                System.Console.WriteLine(ex);

                return false;
            }
            catch (Exception ex)
            {
                ELDALIA.PBUtils.PBLogger.LogCommands.LogError(ex);
                System.Console.WriteLine(ex);
                
                throw;
            }

            return true;
        }

        /// <summary>
        /// Fills the caller's settings object in place and returns that same object. Returns null
        /// when settings or doc is null or when no stored settings exist. Reading can first migrate
        /// a schema that was found only by name.
        /// </summary>
        public static RevitProjectSettings GetRevitProjectSettings(RevitProjectSettings settings, Document doc)
        {
            try
            {
                RevitDataStorage storage = ValidateProjectSettings(settings, doc);

                if (storage == null)
                {
                    return null;
                }

                // Each field is read under the name it was registered with, and the type argument
                // must match the registered type, for example int for both line style weights.
                settings.View3DName = GetField<string>(storage, "View3DName");
                settings.LineStylePrefix = GetField<string>(storage, "LineStylePrefix");
                settings.LineStyleCenterDescriptor = GetField<string>(storage, "LineStyleCenterDescriptor");
                settings.LineStyleEndDescriptor = GetField<string>(storage, "LineStyleEndDescriptor");
                settings.LineStyleCenterColor = Converters.ConvertStringToRevitColor(GetField<string>(storage, "LineStyleCenterColor"));
                settings.LineStyleEndColor = Converters.ConvertStringToRevitColor(GetField<string>(storage, "LineStyleEndColor"));
                settings.CenterLineStyleWeight = GetField<int>(storage, "CenterLineStyleWeight");
                settings.EndLineStyleWeight = GetField<int>(storage, "EndLineStyleWeight");
                // The stored int is cast back to GraphicsStyleType, so the value written from
                // (int)settings.LineStyleType comes back as the same enum member.
                settings.LineStyleType = (GraphicsStyleType)GetField<int>(storage, "LineStyleType");
                settings.FamilyUpdateOn = GetField<bool>(storage, "FamilyUpdateOn");
                settings.ProjectUpdateOn = GetField<bool>(storage, "ProjectUpdateOn");
                settings.ApplicationVersion = GetField<string>(storage, "ApplicationVersion");

                LogCommands.LogVerbose("RevitProjectSettings updated to RevitProjectSchema Values ");

                return settings;
            }
            catch (Exception ex)
            {

                // Logged only at info level, then rethrown for the caller to handle.
                LogCommands.LogInfo($"RevitProjectSettingsSchema.GetRevitProjectSettings Schema Invalid:  {ex}");
                throw;
            }
        }

        /// <summary>
        /// Besides checking, this can change the document, because ValidateProjectSettings migrates
        /// a schema found only by name. Returns true only when stored settings exist and a schema
        /// is registered under the current GUID.
        /// </summary>
        public static bool IsValid(RevitProjectSettings settings, Document doc)
        {
            LogCommands.LogVerbose("Validating RevitProjectSettingsSchema");
            if (ValidateProjectSettings(settings, doc) == null || ValidateSchema() == null)
            {
                LogCommands.LogWarning("ProjectSchema IsValid Failed");
                return false;
            }

            return true;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Reads one named field; any exception from the storage propagates to
        /// GetRevitProjectSettings.
        /// </summary>
        private static T GetField<T>(RevitDataStorage storage, string fieldName)
        {
            return storage.GetField<T>(fieldName);
        }

        /// <summary>
        /// Resolves the storage to read. The current schema is tried by GUID first, then an earlier
        /// schema by name, which is migrated to the current GUID. Returns null when either argument
        /// is null, no schema is found, the migration finds no old data, or the document holds no
        /// entity.
        /// </summary>
        private static RevitDataStorage ValidateProjectSettings(RevitProjectSettings settings, Document doc)
        {
            if (settings == null || doc == null)
            {
                LogCommands.LogWarning("RevitProjectSchema ValidateProjectSettings Exited without Retrieval");
                return null;
            }


            var schema = ValidateSchema();

            if (schema == null)
            {

                // Reached only when no schema has the current GUID; a schema with the same name
                // found here is treated as an earlier layout.
                schema = ValidatePreviousSchema();

                if (schema != null)
                {
                    // Replaces the old schema with the newly registered one, or yields null when
                    // the old schema has no stored data, which ends the lookup below.
                    schema = ConvertSchemaSettings(settings, doc, schema);

                }
            }

            if (schema == null)
            {
                return null;
            }


            return ValidateDataStorage(doc, schema);
        }

        /// <summary>
        /// Migrates stored settings from oldSchema to the current schema. A transaction is opened
        /// here only when the document is not already modifiable, so an open transaction belonging
        /// to the caller is used as it is and is committed or rolled back by the caller.
        /// </summary>
        private static Schema ConvertSchemaSettings(RevitProjectSettings settings, Document doc, Schema oldSchema)
        {
            bool transactionManaged = false;
            Transaction transaction = null;

            if (doc.IsModifiable == false)
            {
                transaction = new Transaction(doc, "ConvertSchema");
                transaction.Start();

                transactionManaged = true;
            }

            var oldStorage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, oldSchema, false);


            // With no old data there is nothing to migrate: a transaction opened here is rolled
            // back and disposed, and null tells ValidateProjectSettings to give up.
            if (oldStorage == null || !oldStorage.HasEntity)
            {
                if (transactionManaged)
                {
                    transaction.RollBack();
                    transaction.Dispose();
                }

                return null;
            }

            var newSchema = CreateSchema(settings);

            // Passing oldStorage makes each field prefer its old value; fields that are absent
            // from the old schema take their values from settings.
            AddRevitProjectSettingsToDocument(doc, settings, oldStorage);

            // This runs after the copy because the copy reads its values from oldStorage.
            ExtensibleStorageCommands.RemoveSchema(doc, oldSchema);

            if (transactionManaged)
            {
                transaction.Commit();
                transaction.Dispose();
            }

            return newSchema.Schema;
        }
        private static RevitDataStorage ValidateDataStorage(Document doc, Schema schema)
        {
            // The false argument only looks up the storage and does not create it, so null, or the
            // add-in's element without this schema, means the document has no saved settings.
            var storage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, false);

            if (storage == null || !storage.HasEntity)
            {

                LogCommands.LogVerbose("RevitProjectSettingsSchema.GetProjectSettings: Datastorage does not exist");
                return null;
            }

            return storage;

        }

        /// <summary>
        /// Return schema if exists
        /// </summary>
        /// <returns></returns>
        private static Schema ValidateSchema()
        {
            Schema schema = GetSchema();

            if (schema == null)
            {
                LogCommands.LogVerbose("RevitProjectSettingsSchema.GetProjectSettings: Schema does not exist");
            }


            return schema;
        }

        private static Schema ValidatePreviousSchema()
        {
            // Looks up by name rather than by GUID, so it can find a schema registered under a
            // different GUID with the same name; a null wrapper gives null.
            RevitSchema previousSchema = RevitSchema.GetRevitSchema(_schemaName);

            return previousSchema?.Schema;


        }

        /// <summary>
        /// Writes one field, preferring the value read from oldStorage when that is given. For
        /// example, when migrating from a schema without ApplicationVersion, the read from
        /// oldStorage throws, the exception is logged at verbose level, and
        /// settings.ApplicationVersion is written instead. Failures of the final write are logged
        /// and rethrown.
        /// </summary>
        private static void UpdateField<FieldType>(RevitDataStorage storage, string fieldName, FieldType value, RevitDataStorage oldStorage = null)
        {
            try
            {
                FieldType updateValue = value;

                if (oldStorage != null)
                {

                    try
                    {
                        //Used to handle schema changes to add/subtract key values

                        updateValue = GetFieldValue<FieldType>(oldStorage, fieldName);
                    }
                    catch (Exception ex)
                    {
                        LogCommands.LogVerbose(ex.Message);
                    }

                }


                storage.UpdateField<FieldType>(fieldName, updateValue);
            }
            catch (Exception ex)
            {
                ELDALIA.PBUtils.PBLogger.LogCommands.LogError(ex);
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Reads one field; any exception propagates unchanged to UpdateField, which catches it and
        /// keeps the value it was given.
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

        #endregion
    }
}
