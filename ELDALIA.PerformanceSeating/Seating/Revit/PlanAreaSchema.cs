/*
 * Defines the flat layout of one plan area (an id, a name and a venue id) as a Revit extensible
 * storage schema, and converts between PlanArea objects and entities of it.
 * AddPlanAreaDataToEntity builds an unattached entity that PlanAreaDictionarySchema places in its
 * map. GetPlanAreaDataFromEntity turns such an entity back into a PlanArea and resolves the venue
 * through RevitVenue in the given document. Registration is checked by GUID; the writer creates
 * the schema on demand, while reads return null when it is missing.
 */
#region Namespaces
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;

using System;

#endregion

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public static class PlanAreaSchema
{
    #region Fields
    private static Guid _schemaGuid = new Guid("{E63C18DC-8169-44CB-AB20-190A6D913189}");
    private static string _schemaName = "PlanAreaData";
    private static string _vendorId = "com.mibevan";
    private static string _planAreaIdField = "PlanAreaId";
    private static string _planAreaNameField = "PlanAreaName";
    private static string _venueIdField = "VenueId";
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
            Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(_schemaGuid);
            schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
            // Public read with vendor write means only add-ins with this vendor id can change
            // stored plan areas.
            schemaBuilder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName(_schemaName);

            var planAreaIdField = schemaBuilder.AddSimpleField(_planAreaIdField, typeof(int));
            planAreaIdField.SetDocumentation("The PlanArea id.");

            schemaBuilder.AddSimpleField(_planAreaNameField, typeof(string)).SetDocumentation("The PlanArea Name");
            schemaBuilder.AddSimpleField(_venueIdField, typeof(int)).SetDocumentation("The Venue Id");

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
                    // PlanAreaDictionarySchema names this schema as the sub-schema of its map
                    // field and registers it on demand through Initialize.
                    doc.EraseSchemaAndAllEntities(schema);
                    schema.Dispose();

                }
                LogCommands.LogVerbose("PlanAreaSchema removed");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
        return !IsRegistered();
    }
    /// <summary>
    /// The returned entity is not stored on any element; the caller must place it, as
    /// PlanAreaDictionarySchema does inside its map. planArea.Venue must not be null, since its Id
    /// is read.
    /// </summary>
    public static Autodesk.Revit.DB.ExtensibleStorage.Entity AddPlanAreaDataToEntity(PlanArea planArea)
    {
        try
        {
            if (!IsRegistered())
            {
                CreateSchema();
            }

            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();

            Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);

            Autodesk.Revit.DB.ExtensibleStorage.Field planAreaIdField = schema.GetField(_planAreaIdField);
            Autodesk.Revit.DB.ExtensibleStorage.Field planAreaNameField = schema.GetField(_planAreaNameField);
            Autodesk.Revit.DB.ExtensibleStorage.Field venueIdField = schema.GetField(_venueIdField);

            entity.Set(planAreaIdField, planArea.Id);
            // Description is saved under the PlanAreaName field and comes back as the name in
            // GetPlanAreaDataFromEntity.
            entity.Set(planAreaNameField, planArea.Description);
            entity.Set(venueIdField, planArea.Venue.Id);


            return entity;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    public static PlanArea? GetPlanAreaDataFromEntity(Autodesk.Revit.DB.ExtensibleStorage.Entity retrievedEntity, Autodesk.Revit.DB.Document doc)
    {
        try
        {
            if (!IsRegistered())
            {
                return null;
            }
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = GetSchema();
         
            if (retrievedEntity is null)
            {
                return null;
            }

            // Returns null before reading any value when a required field is not recognized, so an
            // incomplete entity never becomes a PlanArea.
            if (!retrievedEntity.RecognizedField(schema.GetField(_planAreaIdField)))
            {
                return null;
            }
            if (!retrievedEntity.RecognizedField(schema.GetField(_planAreaIdField)))
            {
                return null;
            }
            if (!retrievedEntity.RecognizedField(schema.GetField(_venueIdField)))
            {
                return null;
            }
            int planAreaId = retrievedEntity.Get<int>(_planAreaIdField);
            string planAreaName = retrievedEntity.Get<string>(_planAreaNameField);
            int venueId = retrievedEntity.Get<int>(_venueIdField);
            // The venue is looked up in doc by its stored id; the result is declared nullable, and
            // the PlanArea is built either way.
            Venue? venue = RevitVenue.GetVenueFromVenueId(doc, venueId);


            return new PlanArea(planAreaId, planAreaName, venue);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    #endregion Methods
}
