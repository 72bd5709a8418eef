/*
 * Stores a row's links on its ModelCurve in an extensible storage entity with three fields: the
 * focus point's UniqueId as a string, and two nested entities built by PlanAreaSchema and
 * RowIdentifierSchema. Creating this schema first registers both sub-schemas, because the nested
 * fields name their GUIDs. Each write method fetches the curve's existing entity, sets one field
 * and stores the whole entity back, so fields written earlier by the other methods survive. Each
 * read method checks registration, the entity and the field, returning null at the first gap, then
 * passes the stored value to the sub-schema class or to FocusPoint.GetFocusPoint to rebuild the
 * object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBUtils.PBLogger;
using PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class RowReferenceSchema
    {
        #region Constants
        /// <summary>
        /// Every lookup in this class uses this fixed GUID, and entities already stored on curves
        /// belong to the schema with this GUID.
        /// </summary>
        private static readonly Guid _schemaGuid = new Guid("{B84C05A9-53EB-4D6E-9A70-563C861A87A4}");
        private static readonly string _schemaName = "RowReferenceData";
        private static readonly string _vendorId = "com.mibevan";

        /// <summary>
        /// The builder and every Get, RecognizedField and GetField call use these names, so each
        /// must match its registration exactly.
        /// </summary>
        private static readonly string _focusPointIdField = "FocusPointId";
        private static readonly string _planAreaDataField = "PlanAreaData";
        private static readonly string _rowNumberDataField = "RowNumberData";
        #endregion

        #region Schema Methods
        /// <summary>
        /// Registers the schema once; later calls return the registered one. Creation fails if the
        /// sub-schemas cannot be registered, because their GUIDs are needed below.
        /// </summary>
        public static Schema CreateSchema()
        {
            try
            {
                if (!IsRegistered())
                {
                    // This must come before the builder below: PlanAreaSchema.GetSchema() and
                    // RowIdentifierSchema.GetSchema() return null when their schemas are
                    // unregistered, and reading GUID from null would throw.
                    ConfirmSubSchemeInitialized();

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

                    //Add Focus Point Id Field
                    FieldBuilder fbFocusPointId = sb.AddSimpleField(_focusPointIdField, typeof(string));

                    //Specify Documentation
                    fbFocusPointId.SetDocumentation("The Focus Point Unique Id");

                    // An Entity field holds a nested entity, and SetSubSchemaGUID ties it to one
                    // schema, so only PlanAreaSchema entities fit in this field.
                    FieldBuilder fbPlanArea = sb.AddSimpleField(_planAreaDataField, typeof(Entity));

                    //Specify Documentation
                    fbPlanArea.SetDocumentation("The Plan Area Schema Data");
                    fbPlanArea.SetSubSchemaGUID(PlanAreaSchema.GetSchema().GUID);

                    FieldBuilder fbRowNumber = sb.AddSimpleField(_rowNumberDataField, typeof(Entity));

                    //Specify Documentation
                    fbRowNumber.SetDocumentation("The Row Number Schema Data");
                    // The same holds for row numbers: only entities of RowIdentifierSchema can be
                    // set in this field.
                    fbRowNumber.SetSubSchemaGUID(RowIdentifierSchema.GetSchema().GUID);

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
        /// Returns true whether or not it had to register the schema; failures are rethrown.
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
        /// Erases this schema and all its entities from doc, so every curve loses its focus point,
        /// plan area and row number links together. Returns true once the schema is no longer
        /// registered.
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

                    LogCommands.LogVerbose("RowReferenceSchema removed");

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

        #region ModelCurve Extension Methods

        /// <summary>
        /// Like the focus point add, this one registers the schema if needed. It reuses any
        /// existing entity so the focus point and row number already set on the curve are kept, and
        /// it needs an open transaction.
        /// </summary>
        public static bool AddPlanAreaToRowReference(RowReference rowReference, PlanArea planArea)
        {
            try
            {
                if (!IsRegistered()) CreateSchema();
                Schema schema = GetSchema();
                Element ownerElement = rowReference.Curve;
                var existingEntity = ownerElement.GetEntity(schema);
                // An entity with no schema counts as no entity, so a fresh one is built.
                bool hadExisting = existingEntity != null && existingEntity.Schema != null;
                Entity rowReferenceEntity = hadExisting ? existingEntity : new Entity(schema);
                // Used only by the log line below, to show whether the focus point link was
                // present before this write.
                bool fieldExisted = hadExisting && existingEntity.RecognizedField(schema.GetField(_focusPointIdField));

                LogCommands.LogVerbose(
                    "RowReferenceSchema.AddPlanAreaToRowReference",
                    $"Curve {ownerElement?.UniqueId}: writing PlanArea '{planArea?.Description}' " +
                    $"(had existing entity: {hadExisting}, FocusPoint field present: {fieldExisted})");

                Field areaField = schema.GetField(_planAreaDataField);
                Entity areaEntity = PlanAreaSchema.AddPlanAreaDataToEntity(planArea);

                // Only the plan area field of the reused entity is overwritten.
                rowReferenceEntity.Set<Entity>(areaField, areaEntity);

                // SetEntity replaces the curve's entity for this schema as a whole, which is why
                // the existing entity is reused instead of building a new one.
                ownerElement.SetEntity(rowReferenceEntity);

                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }
        /// <summary>
        /// Registers the schema if needed, as the first write to a new row comes here. Stores the
        /// focus point's UniqueId as a string, so the link holds across sessions and is resolved
        /// again on read.
        /// </summary>
        public static bool AddFocusPointToRowReference(RowReference rowReference)
        {
            try
            {
                if (!IsRegistered())
                {
                    CreateSchema();
                }
                Schema schema = GetSchema();

                Entity rowReferenceEntity;
                Element ownerElement = rowReference.Curve;
                var existingEntity = ownerElement.GetEntity(schema);
                bool hadExisting = existingEntity != null && existingEntity.Schema != null;
                // Reusing the entity keeps the plan area and row number already stored; a fresh
                // entity would carry only the focus point and would clear them on SetEntity.
                rowReferenceEntity = hadExisting ? existingEntity : new Entity(schema);

                Field focusPointIdField = schema.GetField(_focusPointIdField);

                LogCommands.LogVerbose(
                    "RowReferenceSchema.AddFocusPointToRowReference",
                    $"Curve {ownerElement.UniqueId}: writing FocusPoint UniqueId='{rowReference.FocusPoint.UniqueId}' " +
                    $"(had existing entity: {hadExisting})");

                // Any earlier focus point id stored on the curve is replaced.
                rowReferenceEntity.Set<string>(focusPointIdField, rowReference.FocusPoint.UniqueId);

                ownerElement.SetEntity(rowReferenceEntity);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Unlike the two writes above, this one does not register the schema: when the schema is
        /// absent it returns false and writes nothing. Otherwise it reuses the existing entity, so
        /// the curve's other fields are kept.
        /// </summary>
        public static bool AddRowIdentifierToRowReference(RowReference rowReference, RowIdentifier rowIdentifier)
        {
            try
            {
                if (!IsRegistered())
                {
                    return false;
                }

                Schema schema = GetSchema();

                Entity rowReferenceEntity;
                Element ownerElement = rowReference.Curve;
                var existingEntity = ownerElement.GetEntity(schema);
                bool hadExisting = existingEntity != null && existingEntity.Schema != null;
                rowReferenceEntity = hadExisting ? existingEntity : new Entity(schema);
                bool fieldExisted = hadExisting && existingEntity.RecognizedField(schema.GetField(_focusPointIdField));

                LogCommands.LogVerbose(
                    "RowReferenceSchema.AddRowIdentifierToRowReference",
                    $"Curve {ownerElement?.UniqueId}: writing RowIdentifier '{rowIdentifier?.Description}' " +
                    $"(had existing entity: {hadExisting}, FocusPoint field present: {fieldExisted})");

                Field rowNumberField = schema.GetField(_rowNumberDataField);
                // The nested entity is built by RowIdentifierSchema and stored as a whole,
                // replacing any earlier row number.
                Entity rowNumberEntity = RowIdentifierSchema.AddRowNumberDataToEntity(rowIdentifier);

                rowReferenceEntity.Set<Entity>(rowNumberField, rowNumberEntity);

                ownerElement.SetEntity(rowReferenceEntity);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Returns null when the schema is unregistered, the curve has no entity, or the entity
        /// lacks the plan area field; otherwise it passes the nested entity and the curve's
        /// document to PlanAreaSchema.
        /// </summary>
        public static PlanArea GetPlanAreaFromRowReference(RowReference rowReference)
        {
            try
            {
                if (!IsRegistered())
                {
                    return null;
                }

                ModelCurve modelCurve = rowReference.Curve;

                Schema schema = GetSchema();

                Entity retrievedEntity = modelCurve.GetEntity(schema);

                if (retrievedEntity == null)
                {
                    return null;
                }

                //Use .RecognizedField() to verify that the Entity contains a Field 
                if (!retrievedEntity.RecognizedField(schema.GetField(_planAreaDataField)))
                {
                    return null;
                }

                return PlanAreaSchema.GetPlanAreaDataFromEntity(retrievedEntity.Get<Entity>(_planAreaDataField), rowReference.Curve.Document);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }
 
        /// <summary>
        /// Runs the same checks as the other reads, logging each early exit, then resolves the
        /// stored UniqueId in the curve's document. A null result means either that no link is
        /// stored or that the linked element cannot be found, and the verbose log tells the two
        /// apart.
        /// </summary>
        public static FocusPoint GetFocusPointFromRowReference(RowReference rowReference)
        {
            try
            {
                if (!IsRegistered())
                {
                    LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference", "Schema not registered for curve " + rowReference.Curve?.UniqueId);
                    return null;
                }

                ModelCurve modelCurve = rowReference.Curve;

                Schema schema = GetSchema();

                Entity retrievedEntity = modelCurve.GetEntity(schema);

                if (retrievedEntity == null)
                {
                    LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference", "No schema entity on curve " + modelCurve.UniqueId);
                    return null;
                }

                //Use .RecognizedField() to verify that the Entity contains a Field 
                if (!retrievedEntity.RecognizedField(schema.GetField(_focusPointIdField)))
                {
                    LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference", "FocusPointId field not recognized on curve " + modelCurve.UniqueId + " — field was never written or entity was overwritten without it");
                    return null;
                }

                string focusPointId = retrievedEntity.Get<string>(_focusPointIdField);

                LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference",
                    $"Curve {modelCurve.UniqueId}: stored FocusPoint UniqueId='{focusPointId}'");

                // The stored string is only an id and the element behind it may be gone, so a null
                // result is logged, not thrown.
                FocusPoint result = FocusPoint.GetFocusPoint(modelCurve.Document, focusPointId);

                if (result == null)
                {
                    LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference",
                        $"Curve {modelCurve.UniqueId}: FocusPoint '{focusPointId}' NOT FOUND in document " +
                        $"(element may have been deleted or UniqueId mismatch)");
                }
                else
                {
                    LogCommands.LogVerbose("RowReferenceSchema.GetFocusPointFromRowReference",
                        $"Curve {modelCurve.UniqueId}: FocusPoint resolved to '{result.Name}' at {result.Location}");
                }

                return result;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }

        /// <summary>
        /// Returns null at the same points as the plan area read; otherwise RowIdentifierSchema
        /// rebuilds the RowIdentifier from the nested entity, and it also returns null when either
        /// of its own fields is missing.
        /// </summary>
        public static RowIdentifier GetRowNumberFromRowReference(RowReference rowReference)
        {
            try
            {
                if (!IsRegistered())
                {
                    return null;
                }

                ModelCurve modelCurve = rowReference.Curve;

                Schema schema = GetSchema();

                Entity retrievedEntity = modelCurve.GetEntity(schema);

                if (retrievedEntity == null)
                {
                    return null;
                }

                //Use .RecognizedField() to verify that the Entity contains a Field 
                if (!retrievedEntity.RecognizedField(schema.GetField(_rowNumberDataField)))
                {
                    return null;
                }

                return RowIdentifierSchema.GetRowNumberDataFromEntity(retrievedEntity.Get<Entity>(_rowNumberDataField), rowReference.Curve.Document);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                
                throw;
            }
        }


        /// <summary>
        /// Registers each sub-schema that is not yet registered. It is called only from
        /// CreateSchema, before building, because the nested fields need both GUIDs.
        /// </summary>
        private static void ConfirmSubSchemeInitialized()
        {
            if (PlanAreaSchema.IsRegistered() == false)
            {
                PlanAreaSchema.Initialize();
            }

            if (RowIdentifierSchema.IsRegistered() == false)
            {
                RowIdentifierSchema.Initialize();
            }
        }



        #endregion

    }



}
