using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBRevitUtils.ExtensibleStorage;

namespace ELDALIA.PBRevitUtils.Helpers
{
    /// <summary>
    /// Checks that a project holds what an add-in's commands need. What that is belongs to the
    /// add-in, which names it here as it starts: the families that must be loaded, the schema its
    /// project settings are stored under, and its updaters.
    /// </summary>
    public static class ProjectValidation
    {
        public static IList<string> FamilyNames { get; } = new List<string>();

        public static Guid ProjectSchemaGuid { get; set; }

        public static IList<UpdaterId> UpdaterIds { get; } = new List<UpdaterId>();

        /// <summary>True when every family the add-in names is loaded in the document.</summary>
        public static bool IsFamiliesReady(Document doc)
        {
            var loaded = new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(family => family.Name).ToList();
            return FamilyNames.All(loaded.Contains);
        }

        /// <summary>True when the project settings schema is registered in this session.</summary>
        public static bool IsProjectSchemaInitialized()
        {
            return Schema.Lookup(ProjectSchemaGuid) is not null;
        }

        /// <summary>True when the document stores project settings under that schema.</summary>
        public static bool IsProjectSchemaValid(Document doc)
        {
            return Schema.Lookup(ProjectSchemaGuid) is { } schema && PBEntityStore.Exists(doc, schema);
        }

        /// <summary>True when every updater the add-in names is registered and enabled.</summary>
        public static bool IsUpdatersEnabled(Document doc)
        {
            return UpdaterIds.All(UpdaterRegistry.IsUpdaterEnabled);
        }
    }
}
