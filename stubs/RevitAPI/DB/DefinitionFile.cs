// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.IO;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A shared-parameter file read into its groups and definitions. The file is tab-separated
    /// text: a line "*KIND" followed by column names heads the records of that kind ("GROUP" with
    /// ID and NAME, "PARAM" with GUID, NAME, DATATYPE and GROUP, the id of its group, among
    /// others); lines starting with "#" are comments. TEXT values are strings, INTEGER and YESNO
    /// integers, other data types (lengths, numbers, angles) doubles.
    /// </summary>
    public class DefinitionFile
    {
        private DefinitionFile(IEnumerable<DefinitionGroup> groups)
        {
            Groups = groups.ToList();
        }

        public IEnumerable<DefinitionGroup> Groups { get; }

        internal static DefinitionFile Read(string fileName)
        {
            var columns = new Dictionary<string, string[]>();
            var groups = new Dictionary<string, DefinitionGroup>();

            foreach (string line in File.ReadAllLines(fileName).Where(line => line.Length > 0 && !line.StartsWith("#")))
            {
                string[] cells = line.Split('\t');

                if (cells[0].StartsWith("*"))
                {
                    columns[cells[0].Substring(1)] = cells;
                    continue;
                }

                if (!columns.TryGetValue(cells[0], out string[] names))
                {
                    continue;
                }

                string Cell(string name) => Array.IndexOf(names, name) is int i && i > 0 && i < cells.Length ? cells[i] : null;

                if (cells[0] == "GROUP")
                {
                    groups[Cell("ID")] = new DefinitionGroup();
                }
                else if (cells[0] == "PARAM" && groups.TryGetValue(Cell("GROUP") ?? string.Empty, out DefinitionGroup group))
                {
                    StorageType storageType = Cell("DATATYPE") switch
                    {
                        "TEXT" or null => StorageType.String,
                        "INTEGER" or "YESNO" => StorageType.Integer,
                        _ => StorageType.Double
                    };
                    group.Definitions.Add(new ExternalDefinition(Cell("NAME"), Guid.Parse(Cell("GUID")), storageType));
                }
            }

            return new DefinitionFile(groups.Values);
        }
    }
}
