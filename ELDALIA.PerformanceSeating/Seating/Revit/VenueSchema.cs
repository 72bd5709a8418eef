/*
 * Keeps a document's venues as one map field from int to string, pairing venue id with
 * description, on an entity held by the DataStorage element that
 * ExtensibleStorageCommands.GetDataStorage returns. Reads go through GetVenueDictionary, which
 * returns null when the schema, storage or entity is absent. Add, remove and modify each read that
 * map, change it, and write a fresh entity back with SetEntity, which replaces the stored map as a
 * whole. GetVenuesFromDocument turns the map into RevitVenue objects, and GetVenueFromDocument and
 * IsVenueSchemaValid build on it. SchemaInvalid is a static flag that the add and validation paths
 * set when the stored data cannot be used.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.PBRevitUtils.Exceptions;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class VenueSchema 
    {
        /// <summary>
        /// Fixed GUID that identifies the schema for both SchemaBuilder and Schema.Lookup; venue
        /// data written under it is found only through this same value.
        /// </summary>
        private static Guid _schemaGuid = new Guid("{E64737DE-6B30-47B8-A59F-9ED04CE425B2}");

        private static string _schemaName = "VenueInformation";
        private static string _vendorId = "com.mibevan";

        /// <summary>
        /// Every venue lives in this single map field, with the venue id as key and its description
        /// as value, so ids must be unique within a document.
        /// </summary>
        private static string _fieldName = "ID";

        /// <summary>
        /// Static flag shared for the life of the process. It is set true when the map field is
        /// missing while adding a venue, or when reading venues throws during validation, and
        /// nothing in this class sets it back to false.
        /// </summary>
        public static bool SchemaInvalid { get; private set; } = false;

        public static Schema CreateSchema()
        {
            try
            {
                if (!IsRegistered())
                {
                    SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);

                    // set the accesslevels
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                    schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

                    schemaBuilder.SetVendorId(_vendorId);
                    schemaBuilder.SetSchemaName(_schemaName);

                    // A map field from int to string, which Entity.Set and Get exchange as an
                    // IDictionary<int, string>.
                    schemaBuilder.AddMapField(_fieldName, typeof(int), typeof(string)).SetDocumentation("The ID and name of the venues");

                    return schemaBuilder.Finish();
                }
                else
                {
                    return Schema.Lookup(_schemaGuid);
                }      
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true or throws, and the log line is written whether or not the schema had to be
        /// created.
        /// </summary>
        public static bool Initialize()
        {
            try
            {
                if (!IsRegistered())
                {
                    CreateSchema();
                }
                PBLogger.LogCommands.LogVerbose($"Venue Schema Initialized");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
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
        /// Erasing the schema also removes the entity that holds the venue map from doc; success is
        /// reported as the schema no longer being found.
        /// </summary>
        public static bool RemoveSchema(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (GetSchema() is not null)
                {
                    doc.EraseSchemaAndAllEntities(GetSchema());
                }
                PBLogger.LogCommands.LogVerbose("VenueSchema removed");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            return !(IsRegistered());
        }

        /// <summary>
        /// Adds one venue by reading the stored map, adding the entry, and writing a fresh entity
        /// that holds the whole map back onto the DataStorage, replacing the previous entity. A
        /// DataStorage element is created when GetDataStorage finds none. For example, stored
        /// {1:"Hall"} plus a Venue with id 2 and description "Arena" writes {1:"Hall", 2:"Arena"}.
        /// </summary>
        internal static bool AddVenueToDocument(Autodesk.Revit.DB.Document doc, Venue venue)
        {
            try
            {
                if (!IsRegistered())
                {
                    CreateSchema();
                }
                
                Schema schema = GetSchema();
                var dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
                if (dataStorage == null)
                {
                    dataStorage = Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(doc);
                }

                Entity ent = new Entity(schema);
                Field venueField = schema.GetField(_fieldName);
                // A missing field is reported through its own exception type, so the catch below
                // can mark the schema invalid and return false instead of rethrowing.
                if (venueField is null) throw new RevitSchemaFieldNotFoundException();

                IDictionary<int, string> venues;
                // When no map is stored yet, the first venue starts a new dictionary.
                if (GetVenueDictionary(doc) is not null)
                {
                    venues = GetVenueDictionary(doc);
                }
                else
                {
                    venues = new Dictionary<int, string>();
                }
                // Dictionary.Add throws ArgumentException when the id is already stored; that
                // exception reaches the general catch, which logs and rethrows it.
                venues.Add(venue.Id, venue.Description);
                ent.Set(venueField, venues);

                dataStorage.SetEntity(ent);
                PBLogger.LogCommands.LogVerbose($"Venue saved to VenueSchema");
                return true;
            }
            catch (RevitSchemaFieldNotFoundException ex)
            {
                PBLogger.LogCommands.LogError(ex);
                Console.WriteLine(ex);
                
                SchemaInvalid = true;
                return false;
            }
                catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes one venue by rewriting the map without its id. Unlike adding, it creates no
        /// DataStorage. It returns false when an argument is null, no storage exists, the field is
        /// not recognized, or no map is stored.
        /// </summary>
        internal static bool RemoveVenueFromDocument(Venue venue, Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (venue == null || doc == null)
                {
                    PBLogger.LogCommands.LogWarning("VenueSchema.RemoveVenueFromDocumented Exited without Removal");
                    return false;
                }
                if (!IsRegistered())
                {
                    CreateSchema();
                }

                Schema schema = GetSchema();
                var dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
                if (dataStorage == null)
                {
                    PBLogger.LogCommands.LogVerbose("VenueSchema.RemoveVenueFromDocumented: Datastorage does not exist");
                    return false;
                }

                // The venue is looked up again in the document, so the id that gets removed is the
                // stored one, not the caller's object; with none stored, the caller's id is used.
                Venue venueToRemove = GetVenueFromDocument(doc, venue.Id);
                Entity ent = new Entity(schema);
                if (ent == null)
                {
                    PBLogger.LogCommands.LogVerbose("VenueSchema.RemoveVenueFromDocumented: Schema does not exist");
                    return false;
                }
                Field venueField;
                // The field must both exist in the schema and be recognized by the new entity
                // before the map can be set on it.
                if (schema.GetField(_fieldName) != null && ent.RecognizedField(schema.GetField(_fieldName)))
                { 
                    venueField = schema.GetField(_fieldName);
                }
                else
                {
                    return false;
                }

                IDictionary<int, string> venues;
                if (GetVenueDictionary(doc) is not null)
                {
                    venues = GetVenueDictionary(doc);
                }
                else
                {
                    return false;
                }
                // The stored venue's id is used if one was found, otherwise the caller's id.
                // Dictionary.Remove on an absent id just returns false, so the unchanged map is
                // still written back and the method returns true.
                venues.Remove(venueToRemove?.Id ?? venue.Id);
                ent.Set(venueField, venues);

                dataStorage.SetEntity(ent);
                PBLogger.LogCommands.LogVerbose($"VenueSchhema.RemoveVenueFromDocument: Success");
                return true;

                

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes a venue's description by removing its entry and adding it again under the same
        /// id with the new text. The removal has to come first, because Add on an id that is still
        /// present would throw. If the id was not stored, the result is a new entry. For example,
        /// stored {3:"Old"} with venue id 3 and description "New" writes {3:"New"}.
        /// </summary>
        internal static bool ModifyVenueInDocument(Venue venue, string description, Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (venue == null || doc == null)
                {
                    PBLogger.LogCommands.LogWarning("VenueSchema.RemoveVenueFromDocumented Exited without Removal");
                    return false;
                }
                if (!IsRegistered())
                {
                    CreateSchema();
                }

                Schema schema = GetSchema();
                var dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
                if (dataStorage == null)
                {
                    PBLogger.LogCommands.LogVerbose("VenueSchema.RemoveVenueFromDocumented: Datastorage does not exist");
                    return false;
                }

                // The lookup uses venue.Id, so when a venue is found its Id equals venue.Id and
                // the removal below targets that same key.
                Venue venueToRemove = GetVenueFromDocument(doc, venue.Id);
                
                Entity ent = new Entity(schema);
                if (ent == null)
                {
                    PBLogger.LogCommands.LogVerbose("VenueSchema.RemoveVenueFromDocumented: Schema does not exist");
                    return false;
                }
                Field venueField;
                if (schema.GetField(_fieldName) != null && ent.RecognizedField(schema.GetField(_fieldName)))
                {
                    venueField = schema.GetField(_fieldName);
                }
                else
                {
                    return false;
                }

                IDictionary<int, string> venues;
                if (GetVenueDictionary(doc) is not null)
                {
                    venues = GetVenueDictionary(doc);
                }
                else
                {
                    return false;
                }
                venues.Remove(venueToRemove?.Id ?? venue.Id);
                venues.Add(venue.Id, description);
                ent.Set(venueField, venues);

                dataStorage.SetEntity(ent);
                PBLogger.LogCommands.LogVerbose($"VenueSchema.ModifyVenueInDocument: Success");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Turns the stored map into RevitVenue objects in the dictionary's enumeration order. An
        /// unregistered schema or a missing map yields an empty collection rather than null.
        /// </summary>
        internal static ObservableCollection<Venue>? GetVenuesFromDocument(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                ObservableCollection<Venue> venues = new ObservableCollection<Venue>();

                if (!IsRegistered())
                {
                    return venues;
                }

                IDictionary<int, string> venueDictionary = GetVenueDictionary(doc);
                if (venueDictionary == null)
                {
                    
                    return venues;
                }

                foreach (KeyValuePair<int, string> item in venueDictionary)
                {
                    venues.Add(new RevitVenue(item.Key, item.Value));
                }

                return venues;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the first venue whose id matches, or null when no venues are stored or none
        /// match.
        /// </summary>
        internal static Venue? GetVenueFromDocument(Autodesk.Revit.DB.Document doc, int id)
        {
            try
            {
                ObservableCollection<Venue> venues = GetVenuesFromDocument(doc);

                if (venues.Count > 0)
                {
                    return venues.FirstOrDefault(x => x.Id == id);
                }
                else
                {
                    return null;
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Valid here means only that reading the venues does not throw, so a document with no
        /// venue data at all counts as valid. Any exception sets SchemaInvalid and returns false
        /// instead of propagating.
        /// </summary>
        public static bool IsVenueSchemaValid(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                GetVenuesFromDocument(doc);

                return true;
            }
            catch (Exception ex)
            {
                SchemaInvalid = true;
                PBLogger.LogCommands.LogError($"VenueSchemaValid Failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the stored venue map. Returns null when the schema is not registered, no
        /// DataStorage exists, no entity is found, or the stored value comes back null. When the
        /// entity does not recognize the field, an empty dictionary is returned instead. Errors are
        /// logged and rethrown.
        /// </summary>
        private static IDictionary<int, string> GetVenueDictionary(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (!IsRegistered())
                {
                    return null;
                }

                var dataStorage = ExtensibleStorageCommands.GetDataStorage(doc);
                if (dataStorage == null)
                {
                    return null;
                }

                // The schema is looked up directly by GUID, and since registration was confirmed
                // above the result is not null.
                Schema s = Schema.Lookup(_schemaGuid);
                Entity ent = dataStorage.GetEntity(s);
                if (ent == null)
                {
                    return null;
                }

                // Starting from an empty dictionary means an entity without the field gives an
                // empty map rather than null, so callers that add venues have something to add to.
                IDictionary<int, string> venues = new Dictionary<int, string>();
                if (ent.RecognizedField(s.GetField(_fieldName)))
                {
                    venues = ent.Get<IDictionary<int, string>>(s.GetField(_fieldName));
                }
                

                if (venues != null)
                {
                    return venues;
                }
                else
                {
                    PBLogger.LogCommands.LogVerbose($"GetVenueDictionary Not Located");
                    return null;
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
