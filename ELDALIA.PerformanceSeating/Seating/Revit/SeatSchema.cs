/*
 * Stores per-seat data on Revit family instances through extensible storage, using a schema with
 * three simple fields: the row's unique id as a string, the seat number id as an int, and the seat
 * number text as a string. The schema is registered lazily: CreateSchema builds it only when
 * Schema.Lookup cannot find its GUID, and the write path calls it before creating an entity.
 * Writing turns a SeatFamilyElement into an Entity and sets it on that element's FamilyInstance.
 * Reading reverses this and resolves the stored row id to a RowReference from the document. Most
 * methods print any exception to the console and rethrow it.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class SeatSchema
    {
        /// <summary>
        /// Fixed GUID that both SchemaBuilder and Schema.Lookup use to identify the schema;
        /// entities already written to elements stay tied to it, so changing it leaves earlier seat
        /// data unreadable through this class.
        /// </summary>
        private static Guid _schemaGuid = new Guid("{C3F12817-03AA-4BA0-8191-9086F4EDCA69}");

        private static string _schemaName = "SeatData";
        private static string _vendorId = "com.mibevan";

        /// <summary>
        /// These field names are the keys used when the schema is built and again when values are
        /// read back with Get&lt;T&gt;(name), so a rename here no longer matches data already
        /// stored.
        /// </summary>
        private static string _rowReferenceField = "RowReferenceUniqueId";
        private static string _seatNumberIdField = "SeatNumberId";
        private static string _seatNumberStringField = "SeatNumber";

        /// <summary>
        /// Creates the seat data schema, or returns the registered one.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static Schema CreateSchema()
        {
            try
            {
                // Checking first lets repeated calls return the registered schema instead of
                // building a second one under the same GUID.
                if (!IsRegistered())
                {
                    SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);

                    // set the accesslevels
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                    // Anyone may read the seat data, but Vendor write access limits writes to
                    // add-ins that carry the vendor id set below.
                    schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

                    schemaBuilder.SetVendorId(_vendorId);
                    schemaBuilder.SetSchemaName(_schemaName);

                    schemaBuilder.AddSimpleField(_rowReferenceField, typeof(string)).SetDocumentation("The Row Reference Unique Id.");
                    schemaBuilder.AddSimpleField(_seatNumberIdField, typeof(int)).SetDocumentation("The Seat Number Unique Id.");
                    schemaBuilder.AddSimpleField(_seatNumberStringField, typeof(string)).SetDocumentation("The Seat Number.");

                    // Finish registers the schema, after which Schema.Lookup with the same GUID
                    // finds it and IsRegistered returns true.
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
                // A bare throw rethrows the exception with its original stack trace after it is
                // printed; most methods here follow the same print-and-rethrow pattern.
                throw;
            }
        }

        /// <summary>
        /// Returns true or throws; there is no path that returns false.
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
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null until the schema is registered, so callers that need a schema call
        /// CreateSchema first.
        /// </summary>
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
        /// Erases the schema together with every entity stored under it in doc, then reports
        /// success as Lookup no longer finding the schema.
        /// </summary>
        public static bool RemoveSchema(Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (GetSchema() is not null)
                {
                    Schema s = GetSchema();
                    doc.EraseSchemaAndAllEntities(s);
                    s.Dispose();
                }
                // The message is logged whether or not there was a schema to remove.
                ELDALIA.PBUtils.PBLogger.LogCommands.LogVerbose("SeatSchema removed");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            return !(IsRegistered());
        }

        /// <summary>
        /// Writes one entity onto the seat's FamilyInstance, registering the schema first if
        /// needed. A field is set only when its source value is non-null: a missing RowReference or
        /// UniqueId leaves the row field unset, and a missing SeatNumber leaves both seat fields
        /// unset. SetEntity replaces any entity of this schema the instance already holds, and like
        /// any document change it needs an open Revit transaction.
        /// </summary>
        public static bool AddDataToSeatElement(SeatFamilyElement seatReference)
        {
            try
            {
                if (!IsRegistered())
                {
                    CreateSchema();
                }

                Schema schema = GetSchema();
                Entity entitySeatData= new Entity(schema);
                Field rowReferenceField = schema.GetField(_rowReferenceField);
                Field seatNumberIdField = schema.GetField(_seatNumberIdField);
                Field seatNumberStringField = schema.GetField(_seatNumberStringField);

                if (seatReference.RowReference != null)
                {
                    if (seatReference.RowReference.UniqueId != null)
                    {
                        entitySeatData.Set<string>(rowReferenceField, seatReference.RowReference.UniqueId);
                    }
                }

                if (seatReference.SeatNumber is not null)
                {
                    // The numeric id is written whenever a SeatNumber exists, but its description
                    // is written only when it is non-null.
                    entitySeatData.Set<int>(seatNumberIdField, seatReference.SeatNumber.Id);
                    if (seatReference.SeatNumber.Description != null)
                    {
                        entitySeatData.Set<string>(seatNumberStringField, seatReference.SeatNumber.Description);
                    }
                }
                seatReference.FamilyInstance.SetEntity(entitySeatData);
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds a SeatFamilyElement from one instance's stored entity. Returns null when the
        /// schema is not registered, the instance has no valid entity, any of the three fields is
        /// not recognized, or the stored row id does not resolve to a RowReference in the
        /// instance's document.
        /// </summary>
        public static SeatFamilyElement? GetSeatElementData(Autodesk.Revit.DB.FamilyInstance fi)
        {
            try
            {
                Autodesk.Revit.DB.Document doc = fi.Document;
                if (!IsRegistered())
                {
                    return null;
                }

                Schema schema = GetSchema();
                Entity ent = fi.GetEntity(schema);
                // GetEntity returns an invalid entity, not data, when the element holds nothing
                // under this schema, so IsValid is checked before any field is read.
                if (ent == null || !ent.IsValid())
                    return null;

                if (!ent.RecognizedField(schema.GetField(_rowReferenceField)))
                {
                    return null;
                }
                if (!ent.RecognizedField(schema.GetField(_seatNumberIdField)))
                {
                    return null;
                }
                if (!ent.RecognizedField(schema.GetField(_seatNumberStringField)))
                {
                    return null;
                }

                string retrievedRowId = ent.Get<string>(_rowReferenceField);
                int seatNumberId = ent.Get<int>(_seatNumberIdField);
                string seatNumberString = ent.Get<string>(_seatNumberStringField);

                // The row is looked up by unique id in the instance's own document, while the seat
                // number is rebuilt from the stored id and text without any further lookup.
                RowReference retrievedRow = RowReference.GetRowReference(doc, retrievedRowId);
                SeatNumber retrievedSeatNumber = new SeatNumber(seatNumberId, seatNumberString);
                if (retrievedRow != null)
                {
                    SeatFamilyElement newReference = new SeatFamilyElement(fi, retrievedRow)
                    {
                        SeatNumber = retrievedSeatNumber
                    };
                    return newReference;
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
        /// Batch form: every RowReference is loaded once and matched by UniqueId in memory, instead
        /// of running one document lookup per instance.
        /// </summary>
        public static IList<SeatFamilyElement>? GetSeatElementData(IList<Autodesk.Revit.DB.FamilyInstance> instances)
        {
            // An empty list returns null rather than an empty result.
            if (instances.Count == 0) { return null; }

            try
            {
                // Rows are resolved against the first instance's document, so every instance is
                // expected to come from that same document.
                Autodesk.Revit.DB.Document doc = instances.First().Document;
                if (!IsRegistered())
                {
                    return null;
                }

                IList<RowReference> rowReferences = RowReference.GetRowReferences(doc);
                IList<SeatFamilyElement> seatElements = new List<SeatFamilyElement>();
                foreach (Autodesk.Revit.DB.FamilyInstance fi in instances)
                {
                    Schema schema = GetSchema();
                    Entity ent = fi.GetEntity(schema);
                    if (ent == null)
                        return null;

                    // An instance whose entity does not recognize all three fields is left out of
                    // the result, and the loop continues.
                    if(ent.RecognizedField(schema.GetField(_rowReferenceField)) &&
                        ent.RecognizedField(schema.GetField(_seatNumberIdField)) &&
                        ent.RecognizedField(schema.GetField(_seatNumberStringField)))
                    {
                        string retrievedRowId = ent.Get<string>(_rowReferenceField);
                        int seatNumberId = ent.Get<int>(_seatNumberIdField);
                        string seatNumberString = ent.Get<string>(_seatNumberStringField);

                        // FirstOrDefault takes the first row whose UniqueId matches.
                        RowReference retrievedRow = rowReferences.FirstOrDefault(x => x.UniqueId == retrievedRowId);
                        SeatNumber retrievedSeatNumber = new SeatNumber(seatNumberId, seatNumberString);
                        // One unresolved row makes the whole call return null and discards the
                        // seats already collected. For example, with three instances whose second
                        // row id is not among rowReferences, the result is null rather than two
                        // seats.
                        if (retrievedRow == null)
                        {
                            return null;
                        }
                        SeatFamilyElement newReference = new SeatFamilyElement(fi, retrievedRow)
                        {
                            SeatNumber = retrievedSeatNumber,
                        };
                        seatElements.Add(newReference);
                    }
                }
                return seatElements;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
