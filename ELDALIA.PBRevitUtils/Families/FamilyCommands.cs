using System;
using System.IO;
using Autodesk.Revit.DB;

namespace ELDALIA.PBRevitUtils.Families
{
    /// <summary>
    /// Loads families and reads the shared parameters of family instances and types.
    /// </summary>
    public static class FamilyCommands
    {
        /// <summary>
        /// Loads the family file fileName from folder into the document; false when it cannot be
        /// loaded. Changes the document, so a transaction must be open.
        /// </summary>
        public static bool LoadFamily(Document doc, string folder, string fileName)
        {
            return doc.LoadFamily(Path.Combine(folder, fileName));
        }

        /// <summary>The element's own parameter with this shared-parameter GUID, or null.</summary>
        public static Parameter GetInstanceParameter(this Element element, Guid guid)
        {
            return element.get_Parameter(guid);
        }

        /// <summary>The type's parameter with this shared-parameter GUID, or null.</summary>
        public static Parameter GetTypeParameter(this ElementType type, Guid guid)
        {
            return type.get_Parameter(guid);
        }
    }
}
