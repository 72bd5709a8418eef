/*
 * Stores and restores a project's seating settings in Revit extensible storage under one fixed
 * schema GUID. Writing goes through AddProjectSettingsToDocument, which registers the schema if
 * needed, opens the add-in's storage element and writes each setting by field name through
 * UpdateField. Reading goes through GetProjectSettings, which finds the schema by GUID or else by
 * the shared name; a schema found by name has its stored values copied into the current schema,
 * which then replaces it. Field names and types must agree across CreateSchema, the write list and
 * the read list. Failures are logged; a missing field on write, and any failure on read, mark the
 * settings invalid.
 */
using System.Reflection;
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBRevitUtils.ExtensibleStorage;
using RevitDataStorage = ELDALIA.PBRevitUtils.ExtensibleStorage.PBEntityStore;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBUtils.PBLogger;
using Autodesk.Revit.DB;


namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class ProjectSettingsSchema
    {
        /// <summary>
        /// Identity of the current schema; every lookup, creation and read of the current layout
        /// keys on this value.
        /// </summary>
        private static Guid _schemaGuid = new Guid("{C4124667-6CDD-44BB-9767-4F8FBB8C1E48}");
        /// <summary>
        /// Used both when registering the current schema and, in ValidatePreviousSchema, to find an
        /// older schema by name when the GUID lookup fails.
        /// </summary>
        private static string _schemaName = "ProjectSettings";

        /// <summary>
        /// Returns null rather than throwing when the schema is not registered in this session,
        /// which is the signal AddProjectSettingsToDocument and ValidateSchema use to create the
        /// schema or fall back to the previous one.
        /// </summary>
        public static Schema GetSchema()
        {
            if (!IsRegistered()) { return null; }
            return Schema.Lookup(_schemaGuid);
        }
        public static bool IsRegistered()
        {
            return Schema.Lookup(_schemaGuid) != null;
        }

        /// <summary>
        /// Builds the schema only when the GUID is not registered yet; otherwise the already
        /// registered wrapper is returned unchanged, so edits to the field list below take effect
        /// only where the schema is not yet registered. The settings argument is not read here.
        /// </summary>
        public static RevitSchema CreateSchema(ProjectSettings settings)
        {
            try
            {
                if (!IsRegistered())
                {
                    RevitSchema schema = new RevitSchema(_schemaGuid, _schemaName);

                    // Each name registered here must match, character for character, the name
                    // passed to UpdateField and GetField below; a name present here but missing
                    // from the write list is simply left unwritten, while a read of an
                    // unregistered name fails.
                    schema.RegisterSimpleField("VenueName", typeof(string), "The default value to use as a venue description");
                    schema.RegisterSimpleField("VenueNameSeparator", typeof(string), "The default character to use as a separator in the venue name description");
                    schema.RegisterSimpleField("PlanAreaName", typeof(string), "The default value to use as a plan area description");
                    schema.RegisterSimpleField("PlanAreaNameSeparator", typeof(string), "The default character to use as a separator in the plan area name description");
                    schema.RegisterSimpleField("FocusPointName", typeof(string), "The default value to use as a focus point description");
                    schema.RegisterSimpleField("FocusPointNameSeparator", typeof(string), "The default character to use as a separator in the focus point name description");
                    // Enumerated settings are declared as int fields; the read side asks for the
                    // enum types and leaves the conversion to the storage class.
                    schema.RegisterSimpleField("RowIdentifierSchemeType", typeof(int), "The enumeration value for the default row identifier scheme");
                    schema.RegisterSimpleField("RowIdentifierExcludedCharacters", typeof(string), "The characters to be excluded in row identifiers");
                    schema.RegisterSimpleField("MaximumRowsAvailable", typeof(int), "The maximum rows available for row numbering");

                    schema.RegisterSimpleField("SeatNumberSchemeType", typeof(int), "The default seat numbering scheme enumeration");
                    schema.RegisterSimpleField("SeatNumberManualSequence", typeof(int), "The default sequence enumeration to use for manual seat numbering");
                    schema.RegisterSimpleField("SeatStartNumberManualSequential", typeof(int), "The default start number for sequential numbering to use for manual seat numbering");
                    schema.RegisterSimpleField("SeatStartNumberManualOdd", typeof(int), "The default start number for odd numbering to use for manual seat numbering");
                    schema.RegisterSimpleField("SeatStartNumberManualEven", typeof(int), "The default start number for even numbering to use for manual seat numbering");
                    schema.RegisterSimpleField("SeatNumberOrientationManualSequential", typeof(int), "The side (house left or house right) to start numbering from for manual sequential rows");
                    schema.RegisterSimpleField("SeatNumberOrientationManualOdd", typeof(int), "The side (house left or house right) to start numbering from for manual odd numbered rows");
                    schema.RegisterSimpleField("SeatNumberOrientationManualEven", typeof(int), "The side (house left or house right) to start numbering from for manual even numbered rows");

                    schema.RegisterSimpleField("SeatSequenceOddEvenCenter", typeof(int), "The default center sequence enumerator for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatStartNumberOddEvenCenter", typeof(int), "The default start number for the center aligned rows for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatSequenceOddEvenHL", typeof(int), "The default house left sequence enumerator for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatStartNumberOddEvenHL", typeof(int), "The default start number for end aligned rows on the house left side for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatSequenceOddEvenHR", typeof(int), "The default house right sequence enumerator for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatStartNumberOddEvenHR", typeof(int), "The default start number for end aligned rows on the house right side for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationOddEvenCenter", typeof(int), "The side (house left or house right) to start numbering from for center aligned rows for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationOddEvenHL", typeof(int), "The side (house left or house right) to start numbering from for end aligned rows on house left for the Odd-Sequential-Even Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationOddEvenHR", typeof(int), "The side (house left or house right) to start numbering from for end aligned rows on house right for the Odd-Sequential-Even Scheme");

                    schema.RegisterSimpleField("SeatStartNumberSequential", typeof(int), "The default start number for the Sequential Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationSequential", typeof(int), "The side (house left or house right) to start numbering from for the Sequential Scheme");

                    schema.RegisterSimpleField("SeatStartNumberGroupCenter", typeof(int), "The default start number for the center aligned rows for the Sequential Group Scheme");
                    schema.RegisterSimpleField("SeatStartNumberGroupHL", typeof(int), "The default start number for end aligned rows on the house left side for the Sequential Group Scheme");
                    schema.RegisterSimpleField("SeatStartNumberGroupHR", typeof(int), "The default start number for end aligned rows on the house right side for the Sequential Group Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationGroupCenter", typeof(int), "The side (house left or house right) to start numbering from for center aligned rows for the Sequential Group Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationGroupHL", typeof(int), "The side (house left or house right) to start numbering from for end aligned rows on house left for the Sequential Group Scheme");
                    schema.RegisterSimpleField("SeatNumberOrientationGroupHR", typeof(int), "The side (house left or house right) to start numbering from for end aligned rows on house right for the Sequential Group Scheme");

                    // Fields only exist in Revit once Create runs, so all RegisterSimpleField
                    // calls have to come before it.
                    schema.Create();

                    return schema;
                }
                return RevitSchema.GetRevitSchema(_schemaGuid);
            }
            catch (Exception ex)
            {
                // Logged and echoed, then rethrown with throw; so callers still see the original
                // exception and stack.
                LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
        }

        public static bool RemoveSchema(Document doc) => ExtensibleStorageCommands.RemoveSchema(doc, GetSchema());

        /// <summary>
        /// Returns true when every field was written, false when a field was not found in the
        /// schema (the settings are then flagged invalid), and rethrows anything else. When
        /// oldStorage is given, each field takes its value from the old storage where it can be
        /// read and from settings otherwise.
        /// </summary>
        public static bool AddProjectSettingsToDocument(Document doc, ProjectSettings settings, RevitDataStorage oldStorage = null)
        {
            Schema schema = GetSchema();
            if (schema == null)
            {
                // CreateSchema returns the wrapper; only its Revit Schema is needed for opening
                // storage.
                schema = CreateSchema(settings).Schema;
            }
            // Opened with true, unlike the read paths which pass false, so a document with no
            // settings storage yet still gets somewhere to write.
            RevitDataStorage storage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, true);
            try
            {
                UpdateField(storage, "VenueName", settings.VenueName, oldStorage);
                UpdateField(storage, "VenueNameSeparator", settings.VenueNameSeparator, oldStorage);
                UpdateField(storage, "PlanAreaName", settings.PlanAreaName, oldStorage);
                UpdateField(storage, "PlanAreaNameSeparator", settings.PlanAreaNameSeparator, oldStorage);
                UpdateField(storage, "FocusPointName", settings.FocusPointName, oldStorage);
                UpdateField(storage, "FocusPointNameSeparator", settings.FocusPointNameSeparator, oldStorage);
                UpdateField(storage, "RowIdentifierSchemeType", settings.RowIdentifierSchemeType, oldStorage);
                UpdateField(storage, "RowIdentifierExcludedCharacters", settings.RowIdentifierExcludedCharacters, oldStorage);
                UpdateField(storage, "MaximumRowsAvailable", settings.MaximumRowsAvailable, oldStorage);
                UpdateField(storage, "SeatNumberSchemeType", settings.SeatNumberSchemeType, oldStorage);
                UpdateField(storage, "SeatNumberManualSequence", settings.SeatNumberManualSequence, oldStorage);
                UpdateField(storage, "SeatStartNumberManualSequential", settings.SeatStartNumberManualSequential, oldStorage);
                // The Even/Odd order differs from the schema declaration, which is harmless
                // because fields are addressed by name, not position.
                UpdateField(storage, "SeatStartNumberManualEven", settings.SeatStartNumberManualEven, oldStorage);
                UpdateField(storage, "SeatStartNumberManualOdd", settings.SeatStartNumberManualOdd, oldStorage);
                UpdateField(storage, "SeatNumberOrientationManualSequential", settings.SeatNumberOrientationManualSequential, oldStorage);
                UpdateField(storage, "SeatNumberOrientationManualOdd", settings.SeatNumberOrientationManualOdd, oldStorage);
                UpdateField(storage, "SeatNumberOrientationManualEven", settings.SeatNumberOrientationManualEven, oldStorage);
                UpdateField(storage, "SeatSequenceOddEvenCenter", settings.SeatSequenceOddEvenCenter, oldStorage);
                UpdateField(storage, "SeatStartNumberOddEvenCenter", settings.SeatStartNumberOddEvenCenter, oldStorage);
                UpdateField(storage, "SeatSequenceOddEvenHL", settings.SeatSequenceOddEvenHL, oldStorage);
                UpdateField(storage, "SeatStartNumberOddEvenHL", settings.SeatStartNumberOddEvenHL, oldStorage);
                UpdateField(storage, "SeatSequenceOddEvenHR", settings.SeatSequenceOddEvenHR, oldStorage);
                UpdateField(storage, "SeatStartNumberOddEvenHR", settings.SeatStartNumberOddEvenHR, oldStorage);
                UpdateField(storage, "SeatNumberOrientationOddEvenCenter", settings.SeatNumberOrientationOddEvenCenter, oldStorage);
                UpdateField(storage, "SeatNumberOrientationOddEvenHL", settings.SeatNumberOrientationOddEvenHL, oldStorage);
                UpdateField(storage, "SeatNumberOrientationOddEvenHR", settings.SeatNumberOrientationOddEvenHR, oldStorage);
                UpdateField(storage, "SeatStartNumberSequential", settings.SeatStartNumberSequential, oldStorage);
                UpdateField(storage, "SeatNumberOrientationSequential", settings.SeatNumberOrientationSequential, oldStorage);
                UpdateField(storage, "SeatStartNumberGroupCenter", settings.SeatStartNumberGroupCenter, oldStorage);
                UpdateField(storage, "SeatStartNumberGroupHL", settings.SeatStartNumberGroupHL, oldStorage);
                UpdateField(storage, "SeatStartNumberGroupHR", settings.SeatStartNumberGroupHR, oldStorage);
                UpdateField(storage, "SeatNumberOrientationGroupCenter", settings.SeatNumberOrientationGroupCenter, oldStorage);
                UpdateField(storage, "SeatNumberOrientationGroupHL", settings.SeatNumberOrientationGroupHL, oldStorage);
                UpdateField(storage, "SeatNumberOrientationGroupHR", settings.SeatNumberOrientationGroupHR, oldStorage);

                return true;
            }
            catch (RevitSchemaFieldNotFoundException ex)
            {
                LogCommands.LogError(ex);
                Console.WriteLine(ex);
                settings.SetSchemaInvalid();
                return false;
            }
            catch (Exception ex)
            {
                LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the given settings object in place and returns that same instance, or null when
        /// there is nothing stored to read (null arguments, no schema, or no storage holding it).
        /// The caller's object keeps its earlier values in the null case.
        /// </summary>
        public static ProjectSettings GetProjectSettings(ProjectSettings settings, Document doc)
        {
            try
            {
                // May convert an older stored schema to the current one as a side effect, so this
                // call can modify the document before anything is read.
                RevitDataStorage storage = ValidateProjectSettings(settings, doc);
                if (storage == null) { return null; }
                
                
                settings.VenueName = GetField<string>(storage, "VenueName");
                // The separator is written as a string field but read back as char; the conversion
                // is left to the storage class's GetField.
                settings.VenueNameSeparator = GetField<char>(storage, "VenueNameSeparator");
                settings.PlanAreaName = GetField<string>(storage, "PlanAreaName");
                settings.PlanAreaNameSeparator = GetField<char>(storage, "PlanAreaNameSeparator");
                settings.FocusPointName = GetField<string>(storage, "FocusPointName");
                settings.FocusPointNameSeparator = GetField<char>(storage, "FocusPointNameSeparator");
                settings.RowIdentifierSchemeType = GetField<RowIdentifierSchemeType>(storage, "RowIdentifierSchemeType");
                // Excluded characters go the same way: stored as one string, read as a char array.
                settings.RowIdentifierExcludedCharacters = GetField<char[]>(storage, "RowIdentifierExcludedCharacters");
                settings.MaximumRowsAvailable = GetField<int>(storage, "MaximumRowsAvailable");

                settings.SeatNumberSchemeType = GetField<SeatNumberSchemeType>(storage, "SeatNumberSchemeType");
                settings.SeatNumberManualSequence = GetField<SeatNumberSequence>(storage, "SeatNumberManualSequence");
                settings.SeatStartNumberManualSequential = GetField<int>(storage, "SeatStartNumberManualSequential");
                settings.SeatStartNumberManualOdd = GetField<int>(storage, "SeatStartNumberManualOdd");
                settings.SeatStartNumberManualEven = GetField<int>(storage, "SeatStartNumberManualEven");
                settings.SeatNumberOrientationManualSequential = GetField<RowOrientation>(storage, "SeatNumberOrientationManualSequential");
                settings.SeatNumberOrientationManualOdd = GetField<RowOrientation>(storage, "SeatNumberOrientationManualOdd");
                settings.SeatNumberOrientationManualEven = GetField<RowOrientation>(storage, "SeatNumberOrientationManualEven");

                settings.SeatSequenceOddEvenCenter = GetField<SeatNumberSequence>(storage, "SeatSequenceOddEvenCenter");
                settings.SeatStartNumberOddEvenCenter = GetField<int>(storage, "SeatStartNumberOddEvenCenter");
                settings.SeatSequenceOddEvenHL = GetField<SeatNumberSequence>(storage, "SeatSequenceOddEvenHL");
                settings.SeatStartNumberOddEvenHL = GetField<int>(storage, "SeatStartNumberOddEvenHL");
                settings.SeatSequenceOddEvenHR = GetField<SeatNumberSequence>(storage, "SeatSequenceOddEvenHR");
                settings.SeatStartNumberOddEvenHR = GetField<int>(storage, "SeatStartNumberOddEvenHR");
                settings.SeatNumberOrientationOddEvenCenter = GetField<RowOrientation>(storage, "SeatNumberOrientationOddEvenCenter");
                settings.SeatNumberOrientationOddEvenHL = GetField<RowOrientation>(storage, "SeatNumberOrientationOddEvenHL");
                settings.SeatNumberOrientationOddEvenHR = GetField<RowOrientation>(storage, "SeatNumberOrientationOddEvenHR");

                settings.SeatStartNumberSequential = GetField<int>(storage, "SeatStartNumberSequential");
                settings.SeatNumberOrientationSequential = GetField<RowOrientation>(storage, "SeatNumberOrientationSequential");

                settings.SeatStartNumberGroupCenter = GetField<int>(storage, "SeatStartNumberGroupCenter");
                settings.SeatStartNumberGroupHL = GetField<int>(storage, "SeatStartNumberGroupHL");
                settings.SeatStartNumberGroupHR = GetField<int>(storage, "SeatStartNumberGroupHR");
                settings.SeatNumberOrientationGroupCenter = GetField<RowOrientation>(storage, "SeatNumberOrientationGroupCenter");
                settings.SeatNumberOrientationGroupHL = GetField<RowOrientation>(storage, "SeatNumberOrientationGroupHL");
                settings.SeatNumberOrientationGroupHR = GetField<RowOrientation>(storage, "SeatNumberOrientationGroupHR");

                LogCommands.LogVerbose("RevitProjectSettings updated to RevitProjectSchema Values ");
                return settings;
            }
            catch (Exception ex)
            {
                // Any read failure, including one field part-way through, marks the settings
                // invalid; fields already assigned above keep their new values.
                settings.SetSchemaInvalid();
                LogCommands.LogError(ex);
                throw;
            }
            
        }

        /// <summary>
        /// Thin pass-through; exceptions from the storage reach the catch in GetProjectSettings.
        /// </summary>
        private static T GetField<T>(RevitDataStorage storage, string fieldName)
        {
            return storage.GetField<T>(fieldName);
        }
        
        /// <summary>
        /// Resolution order: the current schema by GUID first; if absent, a schema found by the
        /// shared name is converted into the current one; then the add-in's storage is opened with
        /// whichever schema survived. Example: a document saved with only the older schema has no
        /// GUID match, the name lookup finds it, ConvertSchemaSettings writes its values under the
        /// current GUID, and the storage opened here then reads those copied values.
        /// </summary>
        private static RevitDataStorage ValidateProjectSettings(ProjectSettings settings, Document doc)
        {
            if (settings == null || doc == null)
            {
                LogCommands.LogWarning("ProjectSchema ValidateProjectSettings Exited without Retrieval");
                return null; 
            }
            
            Schema schema = ValidateSchema();
            if(schema == null)
            {
                // Try the previous schema name
  
                schema = ValidatePreviousSchema();
                if(schema != null)
                {
                    // This is an old schema, convert it to a new one
                    schema = ConvertSchemaSettings(settings, doc, schema);
                }

            }
            // Reached as null when neither schema exists, or when an older schema exists but no
            // storage held data for it.
            if(schema == null) { return null; }

            return ValidateDataStorage(doc, schema);
        }

        /// <summary>
        /// Copies an older schema's stored values into the current schema and removes the old
        /// schema, returning the new Revit Schema, or null when the old schema has no stored
        /// entity. Works inside the caller's open transaction when there is one, otherwise inside
        /// its own.
        /// </summary>
        private static Schema ConvertSchemaSettings(ProjectSettings settings, Document doc, Schema oldSchema)
        {
            // Is there an open transaction?
            bool transactionManaged = false;
            Autodesk.Revit.DB.Transaction transaction = null;
            // IsModifiable is false when no transaction is open, and Revit rejects document
            // changes outside a transaction, so one is started only in that case.
            if (!doc.IsModifiable)
            {
                // Only a transaction this method opened is committed or rolled back here.
                transaction = new Transaction(doc, "ConvertSchema");
                transaction.Start();
                transactionManaged = true;
            }


            // Passing false means no new storage is created, so a missing old storage (or the
            // add-in's element without the old schema) ends here rather than copying from nothing.
            RevitDataStorage oldStorage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, oldSchema, false);
            if(oldStorage == null || !oldStorage.HasEntity)
            {
                if (transactionManaged)
                {
                    // Nothing has been changed yet on this path, so rolling back just closes the
                    // transaction this method started.
                    transaction.RollBack();
                    transaction.Dispose();
                }
                return null;
            }

            // The current schema must exist before values can be written to it;
            // AddProjectSettingsToDocument would also create it, and this call makes the returned
            // Schema available for the final return.
            RevitSchema newSchema = CreateSchema(settings);
            // Passing oldStorage makes every field prefer its old stored value, using the
            // in-memory settings only for fields the old storage could not supply. The boolean
            // result is not checked here.
            AddProjectSettingsToDocument(doc, settings, oldStorage);
            // Delete the old schema
            ExtensibleStorageCommands.RemoveSchema(doc, oldSchema);

            // Removal comes after the copy because the copy reads from oldStorage; committing only
            // happens for a transaction started above, leaving a caller's own transaction open.
            if (transactionManaged)
            {
                transaction.Commit();
                transaction.Dispose();
            }
             
            return newSchema.Schema;
        }
        

        /// <summary>
        /// Returns null when no storage element holds the schema (the add-in's own element may hold
        /// only the other settings schema), which callers treat as no saved settings.
        /// </summary>
        private static RevitDataStorage ValidateDataStorage(Document doc, Schema schema)
        {
            RevitDataStorage storage = RevitDataStorage.Open(doc, RevitSystemSettings.StorageOwner, schema, false);
            if (storage == null || !storage.HasEntity)
            {
                LogCommands.LogVerbose("ProjectSettingsSchema.GetProjectSettings: Datastorage does not exist");
                return null;
            }
            return storage;
        }

        private static Schema ValidateSchema()
        {
            // Null here is not an error; ValidateProjectSettings goes on to try the previous
            // schema.
            Schema schema = GetSchema();
            if (schema == null)
            {
                LogCommands.LogVerbose("ProjectSettingsSchema.GetProjectSettings: Schema does not exist");
            }
            return schema;
        }

        private static Schema ValidatePreviousSchema()
        {
            // Looks up by name rather than GUID; this is reached only after the GUID lookup
            // failed, so a match here is treated as an older layout of the same settings.
            RevitSchema rvtSchema = ELDALIA.PBRevitUtils.ExtensibleStorage.RevitSchema.GetRevitSchema(_schemaName);
            return rvtSchema?.Schema;
        }

        /// <summary>
        /// The value from settings is the default. With oldStorage, a successful read from it
        /// replaces that default; a failed read is only logged at verbose level and the default is
        /// written, so a field added after the old schema still gets a value. Failures of the write
        /// itself are logged and rethrown for AddProjectSettingsToDocument to sort by type.
        /// </summary>
        private static void UpdateField<FieldType>(RevitDataStorage storage, string fieldName, FieldType value, RevitDataStorage oldStorage = null)
        {
            try
            {
                FieldType fieldValue = value;
                // This is to update a field from an old schema to a new one.
                if (oldStorage != null)
                {
                    try
                    {
                        fieldValue = GetFieldValue<FieldType>(oldStorage, fieldName);
                    }
                    catch (Exception ex)
                    {
                        LogCommands.LogVerbose(ex.Message);
                    }
                }

                storage.UpdateField<FieldType>(fieldName, fieldValue);
            }
            catch (Exception ex)
            {
                LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Any exception from the storage read propagates unchanged, which lets UpdateField's inner
        /// catch fall back to the settings value.
        /// </summary>
        private static FieldType GetFieldValue<FieldType>(RevitDataStorage storage, string fieldName)
        {
            try
            {
                return storage.GetField<FieldType>(fieldName);
            }
            catch { throw; }
        }
    }
}
