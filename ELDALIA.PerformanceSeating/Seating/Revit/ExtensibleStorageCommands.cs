/*
 * Finds a DataStorage element in a document and erases an extensible storage schema with all its
 * entities. RemoveSchema reports failure through its return value and the log instead of throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBUtils.PBLogger;
using System;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class ExtensibleStorageCommands
    {
        public static DataStorage GetDataStorage(Document doc)
        {
            FilteredElementCollector collector = new(doc);

            // If several DataStorage elements exist, the collector's first one is returned; with
            // none, FirstElement gives null.
            Element dataStorage = collector
                .OfClass(typeof(DataStorage))
                .FirstElement();

            if (dataStorage != null)
            {
                return dataStorage as DataStorage;
            }

            return null;
        }

        public static bool RemoveSchema(Document doc, Schema schema)
        {
            try
            {
                // A null schema is not an error: nothing is erased, but the removal is still
                // logged and true is returned.
                if (schema != null)
                {
                    doc.EraseSchemaAndAllEntities(schema);
                    schema.Dispose();
                }
                LogCommands.LogVerbose("RevitProjectSettingsSchema removed");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from erasing or disposing is written to the console and the log,
                // and the caller gets false.
                Console.WriteLine(ex);
                LogCommands.LogError(ex);
                return false;
            }
        }
    }
}
