/*
 * Registers or finds one Extensible Storage schema with a single string owner-key field, then
 * reads and writes that key on DataStorage elements. ReadOwnerKey and Stamp both call GetOrCreate,
 * so whichever runs first in a session may register the schema. Every schema it returns passes
 * through Validate. Reading turns Revit API failures into null, while stamping lets them
 * propagate.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBRevitUtils.Exceptions;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
    internal static class PBStorageOwnerSchema
    {
        /// <summary>
        /// Schema.Lookup finds the schema by this Guid, not by its name, so keys stamped under one
        /// Guid are not read through another.
        /// </summary>
        internal static readonly Guid SchemaGuid =
            new Guid("{B2C1BD39-681D-43C3-801E-F5BD1A659454}");

        internal const string SchemaName = "PBStorageOwnerMarker";
        internal const string OwnerKeyFieldName = "OwnerKey";
        private const string OwnerKeyDocumentation =
            "Stable key identifying the application that owns this storage element.";

        /// <summary>
        /// An already-registered schema is reused; only when the lookup finds none is one built and
        /// then looked up again.
        /// </summary>
        internal static Schema GetOrCreate()
        {
            Schema existing = Schema.Lookup(SchemaGuid);
            if (existing != null)
                return Validate(existing);

            try
            {
            // The builder gets the same Guid and name and declares OwnerKey as a simple string
            // field before Create is called.
            var schemaBuilder = new RevitSchema(SchemaGuid, SchemaName);
                    
            schemaBuilder.RegisterSimpleField(
                OwnerKeyFieldName,
                typeof(string),
                OwnerKeyDocumentation);
                    
            schemaBuilder.Create();
            }
            catch (Exception ex)
            {
                // Another thread or another add-in session won the registration race.
                Schema raced = Schema.Lookup(SchemaGuid);
                // If the schema is still absent after the failure, the caught exception becomes
                // the inner exception.
                if (raced == null)
                    throw new RevitSchemaException(
                        "Unable to register the storage owner marker schema " +
                        SchemaGuid + ".",
                        ex);

                return Validate(raced);
            }

            // Success is judged by a fresh lookup by Guid rather than by Create returning without
            // an exception.
            Schema created = Schema.Lookup(SchemaGuid);
            if (created == null)
                throw new RevitSchemaException(
                    "The storage owner marker schema " + SchemaGuid +
                    " was not registered.");

            return Validate(created);
        }

        /// <summary>
        /// Returns null for null storage, a missing field, an invalid entity, a blank value or a
        /// Revit ApplicationException. Otherwise it returns the stored string untrimmed: " Foo "
        /// keeps its spaces, which PBStorageOwner.Owns trims before comparing.
        /// </summary>
        internal static string ReadOwnerKey(DataStorage dataStorage)
        {
            if (dataStorage == null)
                return null;

            try
            {
                Schema schema = GetOrCreate();
                Field field = schema.GetField(OwnerKeyFieldName);

                if (field == null)
                    return null;

                Entity entity = dataStorage.GetEntity(schema);

                if (!entity.IsValid() || !entity.RecognizedField(field))
                    return null;

                string ownerKey = entity.Get<string>(field);

                return string.IsNullOrWhiteSpace(ownerKey)
                    ? null
                    : ownerKey;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the key onto the element's existing entity of this schema, or onto a new one if
        /// none is valid. SetEntity changes the document, so Revit requires an open transaction.
        /// </summary>
        internal static void Stamp(
            DataStorage dataStorage,
            string ownerKey)
        {
            if (dataStorage == null)
                throw new ArgumentNullException(nameof(dataStorage));

            if (string.IsNullOrWhiteSpace(ownerKey))
                throw new ArgumentException(
                    "An owner key is required.",
                    nameof(ownerKey));

            Schema schema = GetOrCreate();

            Field ownerField =
                schema.GetField(OwnerKeyFieldName);

            Entity entity =
                dataStorage.GetEntity(schema);

            if (!entity.IsValid())
                entity = new Entity(schema.GUID);

            entity.Set(ownerField, ownerKey);

            dataStorage.SetEntity(entity);
        }

        /// <summary>
        /// Rejects a schema under this Guid that lacks OwnerKey or types it other than string, so
        /// the Get&lt;string&gt; and Set calls always match the field's type.
        /// </summary>
        private static Schema Validate(Schema schema)
        {
            Field ownerField = schema.GetField(OwnerKeyFieldName);

            if (ownerField == null ||
                ownerField.ValueType != typeof(string))
            {
                throw new RevitSchemaException(
                    "Schema " + SchemaGuid + " is registered in this Revit "
                    + "session as \"" + schema.SchemaName + "\", which is not the "
                    + "ELDALIA storage owner marker. Another add-in is using this Guid.");
            }

            return schema;
        }
    }
}
