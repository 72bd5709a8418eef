/*
 * Defines and registers a two-field extensible storage schema, holding an int row id and a string
 * description, and converts between RowIdentifier objects and entities of that schema. Entities
 * are built and read here but never attached to an element. RowReferenceSchema stores them as a
 * nested entity of a row's curve entity, and it registers this schema through Initialize before
 * its own schema because it needs this GUID.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBUtils.PBLogger;
using PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class RowIdentifierSchema
    {
        #region Constants
        /// <summary>
        /// IsRegistered, GetSchema and CreateSchema all find the schema through this fixed GUID.
        /// </summary>
        private static readonly Guid _schemaGuid = new Guid("{FC05E6C3-0E3E-4774-9DDE-CAD16918EB5A}");
        private static readonly string _schemaName = "RowIdentifierData";
        private static readonly string _vendorId = "com.mibevan";

        /// <summary>
        /// These names are used both when the schema is built and when entities are read by name,
        /// so they must stay the same in both places.
        /// </summary>
        private static readonly string _rowIdField = "RowId";
        private static readonly string _rowDescriptionField = "RowDescription";

        #endregion

        #region Schema Methods

        /// <summary>
        /// Returns the newly built schema or, when one with this GUID is already registered, that
        /// existing schema, so calling it again registers nothing new.
        /// </summary>
        public static Schema CreateSchema()
        {
            try
            {
                if (!IsRegistered())
                {
                    // create the schema
                    SchemaBuilder sb = new SchemaBuilder(_schemaGuid);

                    // set the schema to be public read / vendor write so that other add-ins reading the
                    // schema won't be able to modify it
                    sb.SetReadAccessLevel(AccessLevel.Public);
                    sb.SetWriteAccessLevel(AccessLevel.Vendor);

                    // the vendor id is required when access is restricted to the vendor
                    sb.SetVendorId(_vendorId);

                    // set the name of the scheme and the field, the name of the scheme and fields is purely for humans
                    sb.SetSchemaName(_schemaName);

                    FieldBuilder fbID = sb.AddSimpleField(_rowIdField, typeof(int));
                    fbID.SetDocumentation("The RowIdentifier id.");

                    FieldBuilder fbDescription = sb.AddSimpleField(_rowDescriptionField, typeof(string));
                    fbDescription.SetDocumentation("The RowIdentifier Description");

                    // finally create the scheme
                    return sb.Finish();
                }

                return Schema.Lookup(_schemaGuid);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Returns true both when the schema was created and when it was already present; any
        /// failure surfaces as an exception, never as false.
        /// </summary>
        public static bool Initialize()
        {
            try
            {
                if (!IsRegistered())
                {
                    CreateSchema();
                }


                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        public static Schema GetSchema()
        {
            if (!IsRegistered())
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
        /// Erases the schema and every entity of it from doc, then returns true when the schema is
        /// no longer registered. With no schema registered, nothing is erased and it returns true.
        /// </summary>
        public static bool RemoveSchema(Document doc)
        {

            try
            {
                if (GetSchema() != null)
                {
                    if (GetSchema() != null)
                    {
                        Schema schema = GetSchema();
                        doc.EraseSchemaAndAllEntities(schema);
                        schema.Dispose();

                    }

                    LogCommands.LogVerbose("RowIdentifierSchema removed");

                }

            }

            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }

            return !IsRegistered();
        }
        #endregion

        #region Row Number Data Methods
        /// <summary>
        /// Builds a detached entity holding the row's id and description, which the caller must
        /// attach or nest itself. Returns null when the schema is not registered.
        /// </summary>
        public static Entity AddRowNumberDataToEntity(RowIdentifier rowIdentifier)
        {
            try
            {
                if (!IsRegistered())
                {
                    return null;
                }

                Schema schema = GetSchema();

                Entity rowIdentifierEntity = new Entity(schema);

                Field idField = schema.GetField(_rowIdField);
                Field descriptionField = schema.GetField(_rowDescriptionField);

                rowIdentifierEntity.Set<int>(idField, rowIdentifier.Id);
                rowIdentifierEntity.Set<string>(descriptionField, rowIdentifier.Description);

                return rowIdentifierEntity;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Returns null when the schema is not registered, the entity is null, or the entity does
        /// not recognize either field; otherwise it builds a new RowIdentifier from the two stored
        /// values.
        /// </summary>
        public static RowIdentifier GetRowNumberDataFromEntity(Entity retrievedEntity, Document doc)
        {
            try
            {
                if (!IsRegistered())
                {
                    return null;
                }

                Schema schema = GetSchema();

                if (retrievedEntity == null)
                {
                    return null;
                }

                if (!retrievedEntity.RecognizedField(schema.GetField(_rowIdField)))
                {
                    return null;
                }

                if (!retrievedEntity.RecognizedField(schema.GetField(_rowDescriptionField)))
                {
                    return null;
                }

                // Fields are read by name, and the type arguments match the int and string types
                // the fields were built with.
                int rowId = retrievedEntity.Get<int>(_rowIdField);
                string rowDescription = retrievedEntity.Get<string>(_rowDescriptionField);

                return new RowIdentifier(rowId, rowDescription);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }
        #endregion
    }
}
