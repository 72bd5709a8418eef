/*
 * Keeps all plan areas of a document in one extensible storage entity whose single map field pairs
 * an int key with a sub-entity of the PlanAreaSchema layout. Every change reads the whole map from
 * the document's data storage, edits it in memory, sets it on a fresh entity, and writes that
 * entity over the previous one with SetEntity. Lookups decode each sub-entity into a PlanArea
 * through PlanAreaSchema and match on the decoded id, not the map key. Adds key the map by the
 * plan area id, so the two agree for entries written here. CreateSchema registers the sub-schema
 * before this one.
 */
#region Namespaces
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public static class PlanAreaDictionarySchema
{
    #region Fields
    private static Guid _schemaGuid = new Guid("{2521B129-C701-446C-9C24-AA55A2FED6AB}");
    private static string _schemaName = "PlanAreaDocumentInformation";
    private static string _vendorId = "com.mibevan";
    private static string _fieldName = "ID";
    #endregion Fields

    #region Methods
    public static Autodesk.Revit.DB.ExtensibleStorage.Schema? CreateSchema()
    {
        try
        {
            if (IsRegistered())
            {
                return Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(_schemaGuid);
            }
            // AddMapField below needs the sub-schema's GUID; if PlanAreaSchema were not registered
            // first, PlanAreaSchema.GetSchema() would return null and reading its GUID would
            // throw.
            ConfirmSubSchemeInitialized();
            Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(_schemaGuid);
            schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName(_schemaName);

            // Entity values in a map field need a sub-schema, which the next line sets to
            // PlanAreaSchema.
            Autodesk.Revit.DB.ExtensibleStorage.FieldBuilder fieldBuilder = schemaBuilder.AddMapField(_fieldName, typeof(int), typeof(Autodesk.Revit.DB.ExtensibleStorage.Entity));
            fieldBuilder.SetSubSchemaGUID(PlanAreaSchema.GetSchema().GUID);
            fieldBuilder.SetDocumentation("The IDs and plan area schema entities");
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = schemaBuilder.Finish();
            return schema;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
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
            Console.WriteLine(ex);
            throw;
        }
    }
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
    public static bool RemoveSchema(Autodesk.Revit.DB.Document doc)
    {
        try
        {
            if (GetSchema() is not null)
            {
                if (GetSchema() is Autodesk.Revit.DB.ExtensibleStorage.Schema schema)
                {
                    // Erases this schema and its entities in doc; PlanAreaSchema stays registered.
                    doc.EraseSchemaAndAllEntities(schema);
                    schema.Dispose();
                }

                LogCommands.LogVerbose("PlanAreaDictionarySchema removed");
            }

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
        return !IsRegistered();
    }
    #endregion Methods
    #region Internal Methods
    /// <summary>
    /// Appends one plan area. It throws when an entry already decodes to the same id, which keeps
    /// ids unique in the map, and it creates a data storage element when the document has none.
    /// </summary>
    internal static bool AddPlanAreaToDocument(Autodesk.Revit.DB.Document doc, PlanArea planArea)
    {
        try
        {
            if (!IsRegistered())
            {
                CreateSchema();
            }

            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();

            // Decodes the whole map to find a duplicate before any storage is created or written.
            if (GetPlanAreaFromDocument(doc, planArea.Id) is not null)
            {
                throw new Exception("Plan Area Already Exists and Cannot Be Added");
            }
            Autodesk.Revit.DB.ExtensibleStorage.DataStorage dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
            if (dataStorage is null)
            {
                dataStorage = Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(doc);
            }

            // The fresh entity receives the complete map and replaces the stored one, since Revit
            // merges nothing; the map must therefore be whole before SetEntity.
            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);

            Autodesk.Revit.DB.ExtensibleStorage.Field planAreaMapField = schema.GetField(_fieldName);

            IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> planAreaMap;
            if (GetPlanAreaDictionary(doc) is not null)
            {
                planAreaMap = GetPlanAreaDictionary(doc);
            }
            else
            {
                planAreaMap = new Dictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
            }

            // The sub-entity carries id, description and venue id; planArea.Venue must be set,
            // because AddPlanAreaDataToEntity reads its Id.
            var planAreaEntity = PlanAreaSchema.AddPlanAreaDataToEntity(planArea);

            planAreaMap.Add(planArea.Id, planAreaEntity);

            entity.Set(planAreaMapField, planAreaMap);

            dataStorage.SetEntity(entity);

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    /// <summary>
    /// Returns false when the document has no data storage or no entry decodes to planArea.Id;
    /// otherwise it writes the map back without that entry.
    /// </summary>
    internal static bool RemovePlanAreaFromDocument(PlanArea planArea, Autodesk.Revit.DB.Document doc)
    {
        try
        {
            if (!IsRegistered())
            {
                CreateSchema();
            }

            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();

            Autodesk.Revit.DB.ExtensibleStorage.DataStorage dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
            if (dataStorage is null)
            {
                return false;
            }

            var removedPlanArea = GetPlanAreaFromDocument(doc, planArea.Id);

            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);

            Autodesk.Revit.DB.ExtensibleStorage.Field planAreaMapField = schema.GetField(_fieldName);

            IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> planAreaMap;
            if (GetPlanAreaDictionary(doc) is not null)
            {
                planAreaMap = GetPlanAreaDictionary(doc);
            }
            else
            {
                planAreaMap = new Dictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
            }

            // A plan area absent from the document maps to 0, and GetPlanAreaEntityId also returns
            // 0 for no match, so both cases reach the false return below; an id that is itself 0
            // is treated the same way.
            var removedPlanAreaID = GetPlanAreaEntityId(planAreaMap, removedPlanArea?.Id ?? 0, doc);
            if(removedPlanAreaID == 0)
            {
                return false;
            }
            // The decoded id is used as the map key, which works because AddPlanAreaToDocument
            // keys each entry by its plan area id; for example, entry {5: PlanAreaId 5} is found
            // for id 5 and dropped with Remove(5).
            planAreaMap.Remove(removedPlanAreaID);
            entity.Set(planAreaMapField, planAreaMap);
           

            dataStorage.SetEntity(entity);

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    /// <summary>
    /// Changes only the description: the stored plan area is decoded, its Description is replaced,
    /// and its entry is removed and added back under the same id with a freshly built sub-entity.
    /// </summary>
    internal static bool ModifyPlanAreaInDocument(PlanArea planArea, string description, Autodesk.Revit.DB.Document doc)
    {
        try
        {
            if (!IsRegistered())
            {
                CreateSchema();
            }

            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();

            Autodesk.Revit.DB.ExtensibleStorage.DataStorage dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
            if (dataStorage is null)
            {
                return false;
            }

            var modifiedPlanArea = GetPlanAreaFromDocument(doc, planArea.Id);
            modifiedPlanArea.Description = description;

            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);

            Autodesk.Revit.DB.ExtensibleStorage.Field planAreaMapField = schema.GetField(_fieldName);

            IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> planAreaMap;
            if (GetPlanAreaDictionary(doc) is not null)
            {
                planAreaMap = GetPlanAreaDictionary(doc);
            }
            else
            {
                planAreaMap = new Dictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
            }

            var modifiedPlanAreaID = GetPlanAreaEntityId(planAreaMap, modifiedPlanArea.Id, doc);
            if (modifiedPlanAreaID == 0)
            {
                return false;
            }

            planAreaMap.Remove(modifiedPlanAreaID);
            var planAreaEntity = PlanAreaSchema.AddPlanAreaDataToEntity(modifiedPlanArea);
            planAreaMap.Add(modifiedPlanArea.Id, planAreaEntity);


            entity.Set(planAreaMapField, planAreaMap);


            dataStorage.SetEntity(entity);

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    /// <summary>
    /// Returns an empty collection, not null, when the schema is unregistered or the document holds
    /// no map; otherwise it returns one new PlanArea per map entry, in the dictionary's enumeration
    /// order.
    /// </summary>
    internal static ObservableCollection<PlanArea> GetPlanAreasFromDocument(Autodesk.Revit.DB.Document doc)
    {
        try
        {
            ObservableCollection<PlanArea> planAreas = new ObservableCollection<PlanArea>();
            if (!IsRegistered())
            {
               return planAreas;
            }

            IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> retrievedPlanAreas = GetPlanAreaDictionary(doc);

            if (retrievedPlanAreas is null)
            {
                return planAreas;
            }

            foreach (KeyValuePair<int,Autodesk.Revit.DB.ExtensibleStorage.Entity> keyValuePair in retrievedPlanAreas)
            {
                var planArea = PlanAreaSchema.GetPlanAreaDataFromEntity(keyValuePair.Value,doc);

                // Copies id, description and venue into a new PlanArea rather than handing back
                // the decoded instance.
                planAreas.Add(new PlanArea(planArea.Id, planArea.Description,planArea.Venue));
            }
           
            
            return planAreas;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    /// <summary>
    /// Matches on the decoded id and returns null when nothing matches; each call decodes every
    /// entry in the map.
    /// </summary>
    internal static PlanArea? GetPlanAreaFromDocument(Autodesk.Revit.DB.Document doc, int id)
    {
        try
        {
            ObservableCollection<PlanArea> planAreas = GetPlanAreasFromDocument(doc);
            if (planAreas.Count > 0)
            {
                return planAreas.FirstOrDefault(x => x.Id == id);
            }
            return null;

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }

    #endregion Internal methods

    #region Private Methods
    /// <summary>
    /// Returns null when the schema is unregistered, the document has no data storage, or the
    /// storage has no entity of this schema; an entity without a recognized map field yields an
    /// empty dictionary.
    /// </summary>
    private static IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>? GetPlanAreaDictionary(Autodesk.Revit.DB.Document doc)
    {
        try
        {
            if (!IsRegistered())
            {
                return null;
            }

            Autodesk.Revit.DB.ExtensibleStorage.DataStorage dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
            if (dataStorage is null)
            {
                return null;
            }
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(_schemaGuid);
            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = dataStorage.GetEntity(schema);

            if (entity is null)
            {
                return null;
            }
            IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> planAreas = new Dictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
            if (entity.RecognizedField(schema.GetField(_fieldName)))
            {
                planAreas = entity.Get<IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity>>(schema.GetField(_fieldName));
            }


            if (planAreas is not null)
            {
                return planAreas;
            }

            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }




    }
    #endregion Private Methods
    #region Helper Methods
    private static void ConfirmSubSchemeInitialized()
    {
        if (!PlanAreaSchema.IsRegistered())
        {
            PlanAreaSchema.Initialize();
        }
    }
    /// <summary>
    /// Decodes every entry and returns planAreaId when any entry decodes to it, or 0 otherwise;
    /// callers then use that result as the map key to remove.
    /// </summary>
    private static int GetPlanAreaEntityId(IDictionary<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> planAreaMap, int planAreaId, Autodesk.Revit.DB.Document doc)
    {
        try
        {
            int id = 0;
            foreach (KeyValuePair<int, Autodesk.Revit.DB.ExtensibleStorage.Entity> keyValuePair in planAreaMap)
            {
                var planArea = PlanAreaSchema.GetPlanAreaDataFromEntity(keyValuePair.Value, doc);
                if (planArea.Id == planAreaId)
                {
                    id = planArea.Id;
                }
            }
            return id;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    #endregion

}
