// Stand-in for Revit itself (the host program), written from the project's calls and not recalled
// from the maker's: the model file a run opens, and the family files the add-in may load.
using System.Text.Json;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;

namespace RevitHost
{
    /// <summary>
    /// A model as a small JSON file: its family files (parameters with their shared GUIDs, types
    /// with their values; "loaded" ones are in the project), its plan view, the reference planes
    /// drawn in it (named, from one end to the other), its model lines (each in a line style, a
    /// subcategory of Lines) and the family instances placed in it, each with a key that actions
    /// name it by; and the extensible-storage schemas the document carries (fields of a system
    /// type, or holding entities of the sub-schema with that GUID), with the entities stored on
    /// lines and instances ("storage", by schema name; an entity held in a field is given the same
    /// way, and {"uniqueIdOf": key} stands for the UniqueId of the element of that key).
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
            LoadSchemas();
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

                foreach (JsonElement plane in Items("planes"))
                {
                    ReferencePlane referencePlane = doc.Create.NewReferencePlane(Point(plane.GetProperty("from")), Point(plane.GetProperty("to")), XYZ.BasisZ, view);
                    referencePlane.Name = plane.GetProperty("name").GetString();
                    Keys[referencePlane.Name] = referencePlane.Id;
                }

                foreach (JsonElement line in Items("lines"))
                {
                    Category lines = doc.Settings.Categories[BuiltInCategory.OST_Lines];
                    string style = line.GetProperty("style").GetString();
                    ModelCurve curve = doc.Create.NewModelCurve(Line.CreateBound(Point(line.GetProperty("from")), Point(line.GetProperty("to"))), view.SketchPlane);
                    curve.LineStyle = (lines.SubCategories.FirstOrDefault(c => c.Name == style) ?? doc.Settings.Categories.NewSubcategory(lines, style))
                        .GetGraphicsStyle(GraphicsStyleType.Projection);
                    Keys[line.GetProperty("key").GetString()] = curve.Id;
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

                foreach (JsonElement stored in Items("lines").Concat(Items("elements")).Where(e => e.TryGetProperty("storage", out _)))
                {
                    Element owner = doc.GetElement(Keys[stored.GetProperty("key").GetString()]);
                    stored.GetProperty("storage").EnumerateObject().ToList().ForEach(entity => owner.SetEntity(Stored(entity, doc)));
                }
                transaction.Commit();
            }
            return doc;
        }

        /// <summary>
        /// Registers the schemas the document carries, as Revit does when it opens it; one the
        /// session already has stays as it is.
        /// </summary>
        private void LoadSchemas()
        {
            foreach (JsonElement schema in Items("schemas").Where(s => Schema.Lookup(s.GetProperty("guid").GetGuid()) is null))
            {
                var builder = new SchemaBuilder(schema.GetProperty("guid").GetGuid());
                builder.SetSchemaName(schema.GetProperty("name").GetString());
                foreach (JsonProperty field in schema.GetProperty("fields").EnumerateObject())
                {
                    bool entities = Guid.TryParse(field.Value.GetString(), out Guid subSchema);
                    FieldBuilder added = builder.AddSimpleField(field.Name, entities ? typeof(Entity) : Type.GetType("System." + field.Value.GetString(), true));
                    if (entities) added.SetSubSchemaGUID(subSchema);
                }
                builder.Finish();
            }
        }

        /// <summary>An entity of the named schema with the values given for its fields.</summary>
        private Entity Stored(JsonProperty stored, Document doc)
        {
            var entity = new Entity(Schema.ListSchemas().First(s => s.SchemaName == stored.Name));
            foreach (JsonProperty value in stored.Value.EnumerateObject())
            {
                Field field = entity.Schema.GetField(value.Name);
                object data = field.ValueType == typeof(Entity) ? Stored(value.Value.EnumerateObject().Single(), doc)
                    : value.Value.ValueKind == JsonValueKind.Object ? doc.GetElement(Keys[value.Value.GetProperty("uniqueIdOf").GetString()]).UniqueId
                    : JsonSerializer.Deserialize(value.Value.GetRawText(), field.ValueType);
                typeof(Entity).GetMethod(nameof(Entity.Set)).MakeGenericMethod(field.ValueType).Invoke(entity, new[] { field, data });
            }
            return entity;
        }

        private IEnumerable<JsonElement> Items(string name) =>
            _root.TryGetProperty(name, out JsonElement items) ? items.EnumerateArray().ToList() : new List<JsonElement>();

        private static object Value(JsonElement value) =>
            value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetDouble();

        private static XYZ Point(JsonElement point) =>
            new XYZ(point[0].GetDouble(), point[1].GetDouble(), point[2].GetDouble());
    }
}
