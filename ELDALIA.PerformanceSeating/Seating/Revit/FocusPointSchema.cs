/*
 * Stores a venue id on a focus point's family instance through Revit extensible storage, under a
 * schema identified by a fixed GUID. Each method checks registration with Schema.Lookup on that
 * GUID; the writer builds the schema on demand, while the reader returns a sentinel instead of
 * building it. AddVenueIdToFocusPoint and GetVenueIdFromFocusPoint are the write and read halves
 * of one integer field. RemoveSchema erases the schema together with every entity stored under it
 * in the given document.
 */
#region Namespaces
using System;
using Autodesk.Revit.DB;

using Autodesk.Revit.DB.ExtensibleStorage;

using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;

#endregion

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public static class FocusPointSchema
{
    #region Fields
    /// <summary>
    /// Every lookup and the builder use this GUID, not the name, so changing it leaves data already
    /// stored under the old value unreachable.
    /// </summary>
    private static Guid _schemaGuid = new Guid("{D161AB3A-972F-41D1-856E-4A2B6CC958F9}");
    private static string _schemaName = "FocusPointData";
    private static string _vendorId = "com.mibevan";
    private static string _venueFieldName = "VenueId";
    #endregion Fields

    #region Methods
    public static Schema CreateSchema()
    {
        try
        {
            // Returning the registered schema lets callers use this in place of a plain lookup,
            // and the builder runs only on first registration.
            if (IsRegistered())
            {
                return Schema.Lookup(_schemaGuid);
            }
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Anyone may read the field, but only add-ins with the matching vendor id can write
            // it.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName(_schemaName);
            schemaBuilder.AddSimpleField(_venueFieldName, typeof(int))
                         .SetDocumentation("The venue id that the focuspoint is associated with.");
            Schema schema = schemaBuilder.Finish();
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
    public static Schema? GetSchema()
    {
        if (!IsRegistered())
        {
            return null;
        }
        return Schema.Lookup(_schemaGuid);
    }
    public static bool IsRegistered()
    {
        return Schema.Lookup(_schemaGuid) != null;
    }
    public static bool RemoveSchema(Document doc)
    {
        try
        {
            if (GetSchema() is not null)
            {
                if (GetSchema() is Schema schema)
                {
                    doc.EraseSchemaAndAllEntities(schema);
                    schema.Dispose();
                }
                LogCommands.LogVerbose("FocusPointSchema removed");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
        // True means the schema is no longer registered in the session, including when it was
        // never registered.
        return !IsRegistered();
    }
    public static bool AddVenueIdToFocusPoint(FocusPoint focusPoint, Venue venue)
    {
        try
        {
            if (!IsRegistered())
            {
                CreateSchema();
            }

            Schema schema = GetSchema();
            Entity entity = new Entity(schema);

            Field venueField = schema.GetField(_venueFieldName);
            // venue.Id is written as an int, matching the field type declared in CreateSchema;
            // SetEntity then replaces any earlier entity of this schema on the instance and, like
            // any Revit model change, needs an open transaction.
            entity.Set(venueField, venue.Id);
            focusPoint.Family.SetEntity(entity);

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }
    }
    public static int GetVenueIdFromFocusPoint(FocusPoint focusPoint)
    {
        try
        {
            // -1 is the not-found result, returned when the schema is unregistered, the instance
            // has no entity of it, or the field is not recognized.
            int id = -1;
            if (!IsRegistered())
            {
                return -1;
            }
            FamilyInstance familyInstance = focusPoint.Family;
            Schema schema = GetSchema();

            Entity entity = familyInstance.GetEntity(schema);

            if (entity is null)
            {
                return -1;
            }
            if (entity.RecognizedField(schema.GetField(_venueFieldName)))
            {
                id = entity.Get<int>(_venueFieldName);
            }
            return id;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            throw;
        }

    }
    #endregion Methods
}
