// Stand-in for Revit itself (the host program), written from the project's calls and not recalled
// from the maker's: the model file a run opens, and the family files the add-in may load.
using System.Text.Json;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RevitHost
{
    /// <summary>
    /// A model as a small JSON file: its family files (parameters with their shared GUIDs, types
    /// with their values; "loaded" ones are in the project), its plan view, the reference planes
    /// drawn in it (named, from one end to the other) and the family instances placed in it, each
    /// with a key that actions name it by.
    /// </summary>
    internal class Model
    {
        private readonly JsonElement _root;

        private Model(JsonElement root)
        {
            _root = root;
        }

        /// <summary>The placed elements by key.</summary>
        public Dictionary<string, ElementId> Keys { get; } = new Dictionary<string, ElementId>();

        public static Model Read(string path) => new Model(JsonDocument.Parse(File.ReadAllText(path)).RootElement);

        /// <summary>
        /// Makes each family file available to the session, as a family document, and puts a file
        /// of its name in the add-in folder, where the add-in looks for it.
        /// </summary>
        public void MakeFamilyFiles(Application session, string addInFolder)
        {
            foreach (JsonElement family in _root.GetProperty("families").EnumerateArray())
            {
                string file = family.GetProperty("file").GetString();
                var familyDoc = new Document(session, Path.GetFileNameWithoutExtension(file), isFamilyDocument: true);
                using (var transaction = new Transaction(familyDoc, "Family"))
                {
                    transaction.Start();
                    if (family.TryGetProperty("category", out JsonElement category))
                    {
                        familyDoc.FamilyManager.FamilyCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), category.GetString());
                    }
                    foreach (JsonProperty parameter in family.GetProperty("parameters").EnumerateObject())
                    {
                        familyDoc.FamilyManager.AddParameter(parameter.Name, parameter.Value.GetProperty("guid").GetGuid(),
                            (StorageType)Enum.Parse(typeof(StorageType), parameter.Value.GetProperty("storage").GetString()),
                            parameter.Value.TryGetProperty("instance", out JsonElement instance) && instance.GetBoolean());
                    }
                    foreach (JsonProperty type in family.GetProperty("types").EnumerateObject())
                    {
                        familyDoc.FamilyManager.NewType(type.Name, type.Value.EnumerateObject().ToDictionary(value => value.Name, value => Value(value.Value)));
                    }
                    transaction.Commit();
                }
                session.FamilyFiles[file] = familyDoc;
                File.WriteAllBytes(Path.Combine(addInFolder, file), new byte[0]);
            }
        }

        /// <summary>The project document: its loaded families, its plan view (the active view) and its elements.</summary>
        public Document Build(Application session)
        {
            var doc = new Document(session, _root.GetProperty("title").GetString());
            using (var transaction = new Transaction(doc, "Model"))
            {
                transaction.Start();
                foreach (JsonElement family in _root.GetProperty("families").EnumerateArray())
                {
                    if (family.TryGetProperty("loaded", out JsonElement loaded) && loaded.GetBoolean())
                    {
                        doc.LoadFamily(family.GetProperty("file").GetString());
                    }
                }

                JsonElement plan = _root.GetProperty("view");
                View view = View.Create(doc, plan.GetProperty("name").GetString());
                view.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, plan.GetProperty("elevation").GetDouble())));
                doc.ActiveView = view;

                foreach (JsonElement plane in _root.TryGetProperty("planes", out JsonElement planes) ? planes.EnumerateArray().ToList() : new List<JsonElement>())
                {
                    ReferencePlane referencePlane = doc.Create.NewReferencePlane(Point(plane.GetProperty("from")), Point(plane.GetProperty("to")), XYZ.BasisZ, view);
                    referencePlane.Name = plane.GetProperty("name").GetString();
                    Keys[referencePlane.Name] = referencePlane.Id;
                }

                foreach (JsonElement element in _root.GetProperty("elements").EnumerateArray())
                {
                    FamilySymbol symbol = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                        .First(s => s.FamilyName == element.GetProperty("family").GetString() && s.Name == element.GetProperty("type").GetString());
                    symbol.Activate();
                    FamilyInstance instance = doc.Create.NewFamilyInstance(Point(element.GetProperty("point")), symbol,
                        Point(element.GetProperty("facing")), view.SketchPlane, StructuralType.NonStructural);
                    if (element.TryGetProperty("values", out JsonElement values))
                    {
                        foreach (JsonProperty value in values.EnumerateObject())
                        {
                            Parameter parameter = instance.GetOrderedParameters().First(p => p.Definition.Name == value.Name);
                            _ = value.Value.ValueKind == JsonValueKind.String
                                ? parameter.Set(value.Value.GetString())
                                : parameter.Set(value.Value.GetDouble()) || parameter.Set(value.Value.GetInt32());
                        }
                    }
                    Keys[element.GetProperty("key").GetString()] = instance.Id;
                }
                transaction.Commit();
            }
            return doc;
        }

        private static object Value(JsonElement value) =>
            value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetDouble();

        private static XYZ Point(JsonElement point) =>
            new XYZ(point[0].GetDouble(), point[1].GetDouble(), point[2].GetDouble());
    }
}
