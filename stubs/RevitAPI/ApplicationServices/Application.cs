// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The running Revit session that documents belong to, with its options.</summary>
    public class Application
    {
        /// <summary>The shared-parameter file the user chose; set by the host.</summary>
        public string SharedParametersFilename { get; set; }

        /// <summary>
        /// Host only: the family files Document.LoadFamily can load, by file name. Each is the
        /// family document the file holds.
        /// </summary>
        public IDictionary<string, Document> FamilyFiles { get; } = new Dictionary<string, Document>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The chosen shared-parameter file, read; null when none is chosen or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            return File.Exists(SharedParametersFilename) ? DefinitionFile.Read(SharedParametersFilename) : null;
        }
    }
}
