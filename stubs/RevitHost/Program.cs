// Stand-in for Revit itself (the host program of shared/DESIGN.md), written from the project's
// calls and not recalled from the maker's. It does Revit's part and no more: it starts the add-in
// it is given by path, opens a model, shows the ribbon and plays the user's clicks and picks,
// printing what each command did to the document.
using System.Collections;
using System.Globalization;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        private const string Usage =
            "usage: RevitHost <add-in assembly> <model.json> [action]...\n" +
            "actions, in order: click:<button label>  point:<x>,<y>,<z>  pick:<element>[,<element>]  select:[<element>[,<element>]]\n" +
            "(an element is a key of the model or an element id; a pick or point is the user's answer to the next pick)";

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            Assembly addIn = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            // VersionBuild is a fixed label here, where Revit reports its real build number.
            var session = new Application { VersionBuild = "RevitHost (stand-in)" };
            var uiApp = new UIControlledApplication(session, new AddInId(new Guid("5E4A3C21-9B0D-4F7E-8A61-2C3D4B5A6978")));
            // All three add-in paths point to one fresh temporary folder, which is deleted at the
            // end of the run; in Revit the per-user and all-users add-in locations are separate,
            // lasting folders.
            string addInFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RevitHost-" + Guid.NewGuid().ToString("N"))).FullName;
            uiApp.ControlledApplication.CurrentUserAddinsLocation = addInFolder;
            uiApp.ControlledApplication.AllUsersAddinsLocation = addInFolder;
            uiApp.ControlledApplication.CurrentUsersAddinsDataFolderPath = addInFolder;
            Model model = Model.Read(args[1]);
            model.MakeFamilyFiles(session, addInFolder);
            Document doc = model.Build(session);

            IExternalApplication application = (IExternalApplication)Activator.CreateInstance(
                LoadableTypes(addIn).First(IsApplication));
            Step("start", () => Console.WriteLine($"OnStartup: {application.OnStartup(uiApp)}"));
            Step("Revit initialised", uiApp.RaiseApplicationInitialized);
            Step($"open \"{doc.Title}\"", () => uiApp.OpenDocument(doc));
            PrintRibbon(uiApp, session);

            foreach (string action in args.Skip(2))
            {
                string[] parts = action.Split(new[] { ':' }, 2);
                string what = parts[0], value = parts.Length > 1 ? parts[1] : string.Empty;
                UIDocument uiDoc = new UIApplication(session).ActiveUIDocument;
                switch (what)
                {
                    case "click":
                        Dictionary<long, List<string>> before = Snapshot(doc);
                        Step($"click \"{value}\"", () => Click(uiApp, session, value));
                        PrintChanges(before, Snapshot(doc));
                        break;
                    case "point":
                        double[] xyz = value.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                        uiDoc.Selection.QueuePoint(new XYZ(xyz[0], xyz[1], xyz[2]));
                        Console.WriteLine($"> the next point picked is ({value})");
                        break;
                    case "pick":
                        uiDoc.Selection.QueueElements(Elements(doc, model, value).ToArray());
                        Console.WriteLine($"> the next elements picked are {value}");
                        break;
                    case "select":
                        uiDoc.Selection.SetElementIds(Elements(doc, model, value));
                        Console.WriteLine($"> selected: {value}");
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            Step($"close \"{doc.Title}\"", () => uiApp.CloseDocument(doc));
            Step("shut down", () => Console.WriteLine($"OnShutdown: {application.OnShutdown(uiApp)}"));
            Directory.Delete(addInFolder, true);
            return 0;
        }

        /// <summary>Runs a step of the session, printing what it throws.</summary>
        private static void Step(string name, Action step)
        {
            Console.WriteLine($"> {name}");
            try
            {
                step();
            }
            catch (Exception e)
            {
                Exception thrown = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine($"  exception: {(IsWpf(thrown.Message) ? thrown.GetType().Name + ": " + thrown.Message + "\n   " + thrown.StackTrace?.Split('\n')[0] : thrown.ToString())}");
                if (IsWpf(thrown.Message))
                {
                    Console.WriteLine(WpfReached);
                }
            }
        }

        /// <summary>
        /// Under Mono a WPF type (a window, a page, an image) fails to load where it is first used:
        /// the run has reached a WPF window or control.
        /// </summary>
        private static bool IsWpf(string message) =>
            message.Contains("PresentationFramework") || message.Contains("PresentationCore") || message == new TypeLoadException().Message;

        private const string WpfReached = "  (a WPF window or control was reached: it can't open here)";

        private static void Click(UIControlledApplication uiApp, Application session, string label)
        {
            PushButton button = Buttons(uiApp).FirstOrDefault(b => Text(b) == label)
                ?? throw new ArgumentException($"The ribbon has no button \"{label}\".");
            if (!IsAvailable(button, session))
            {
                Console.WriteLine("  the button is disabled: nothing runs");
                return;
            }

            var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true));
            string message = string.Empty;
            Result result = Result.Failed;
            // The command runs at once and on the calling thread, and its console output is
            // captured; Revit shows that output nowhere.
            string console = AddInConsole(() => result = command.Execute(new ExternalCommandData(new UIApplication(session)), ref message, new ElementSet()));
            Console.WriteLine($"  result: {result}{(message == string.Empty ? string.Empty : ", message: " + message)}");
            if (IsWpf(message) || IsWpf(console))
            {
                Console.WriteLine(WpfReached);
            }
        }

        /// <summary>
        /// Runs the add-in's code and prints, under the step, what it wrote on the console (which
        /// Revit shows nowhere); returns that text.
        /// </summary>
        private static string AddInConsole(Action run)
        {
            TextWriter host = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(host);
                if (written.ToString().Trim() != string.Empty)
                {
                    Console.WriteLine("  the add-in wrote on the console:");
                    written.ToString().TrimEnd().Split('\n').ToList().ForEach(line => Console.WriteLine($"    {line.TrimEnd()}"));
                }
            }
            return written.ToString();
        }

        private static void PrintRibbon(UIControlledApplication uiApp, Application session)
        {
            foreach (string tab in uiApp.RibbonTabNames)
            {
                Console.WriteLine($"Tab \"{tab}\"");
                foreach (RibbonPanel panel in uiApp.GetRibbonPanels(tab))
                {
                    Console.WriteLine($"  Panel \"{panel.Name}\"");
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        Console.WriteLine(item is PushButton button ? Describe(button, session, "    ") : $"    {Text(item)} ({item.GetType().Name})");
                        foreach (PushButton member in (item as SplitButton)?.GetItems() ?? new List<PushButton>())
                        {
                            Console.WriteLine(Describe(member, session, "      "));
                        }
                    }
                }
            }
        }

        private static string Describe(PushButton button, Application session, string indent)
        {
            string available;
            try
            {
                available = IsAvailable(button, session) ? "enabled" : "disabled";
            }
            catch (Exception e)
            {
                available = "availability check failed: " + (e is TargetInvocationException ? e.InnerException : e).Message;
            }
            return $"{indent}{Text(button)} -> {button.ClassName} [{available}]";
        }

        /// <summary>As Revit asks the button's availability class; a button without one is always enabled.</summary>
        private static bool IsAvailable(PushButton button, Application session)
        {
            // A button without an availability class is enabled even while no document is open;
            // Revit, by default, greys out such a command when no document is open.
            if (string.IsNullOrEmpty(button.AvailabilityClassName))
            {
                return true;
            }
            var availability = (IExternalCommandAvailability)Activator.CreateInstance(
                Assembly.LoadFrom(button.AssemblyName).GetType(button.AvailabilityClassName, true));
            // The categories are always an empty set here; Revit passes the categories of the
            // currently selected elements, so an availability class that tests them sees no
            // selection under this host.
            return availability.IsCommandAvailable(new UIApplication(session), new CategorySet());
        }

        private static IEnumerable<PushButton> Buttons(UIControlledApplication uiApp) =>
            uiApp.RibbonTabNames.SelectMany(uiApp.GetRibbonPanels).SelectMany(panel => panel.GetItems())
                .SelectMany(item => item is SplitButton split ? split.GetItems() : new[] { item as PushButton })
                .Where(button => button != null);

        private static string Text(RibbonItem item) => (item.ItemText ?? item.Name).Replace("\n", " ");

        private static bool IsApplication(Type type)
        {
            try
            {
                return typeof(IExternalApplication).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false; // a WPF window or page, which can't load under Mono
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }

        private static List<ElementId> Elements(Document doc, Model model, string list) =>
            list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => model.Keys.TryGetValue(name, out ElementId id) ? id
                    : AllElements(doc).First(e => e.Id.Value.ToString(CultureInfo.InvariantCulture) == name).Id)
                .ToList();

        private static IEnumerable<Element> AllElements(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(Element));

        /// <summary>Each element as lines of text: what and where it is, its parameters and its stored entities.</summary>
        private static Dictionary<long, List<string>> Snapshot(Document doc) =>
            AllElements(doc).ToDictionary(e => e.Id.Value, e =>
            {
                var lines = new List<string> { $"#{e.Id} {e.GetType().Name} \"{e.Name}\"{(e.Category is null ? string.Empty : " in " + e.Category.Name)}" };
                if (e.Location is LocationPoint point) lines.Add($"at {Format(point.Point)}");
                if (e.Location is LocationCurve curve) lines.Add($"from {Format(curve.Curve.GetEndPoint(0))} to {Format(curve.Curve.GetEndPoint(1))}");
                lines.AddRange(e.GetOrderedParameters().Select(p => $"{p.Definition.Name} = {p.AsValueString()}"));
                lines.AddRange(Schema.ListSchemas().Where(s => e.GetEntity(s).IsValid()).Select(s => $"{s.SchemaName}: {Format(e.GetEntity(s))}"));
                return lines;
            });

        private static void PrintChanges(Dictionary<long, List<string>> before, Dictionary<long, List<string>> after)
        {
            bool changed = false;
            foreach (long id in before.Keys.Union(after.Keys).OrderBy(id => id))
            {
                if (!before.TryGetValue(id, out List<string> old))
                {
                    Console.WriteLine($"  + {after[id][0]}");
                    after[id].Skip(1).ToList().ForEach(line => Console.WriteLine($"      {line}"));
                }
                else if (!after.TryGetValue(id, out List<string> now))
                {
                    Console.WriteLine($"  - {old[0]}");
                }
                else if (!old.SequenceEqual(now))
                {
                    Console.WriteLine($"  ~ {now[0]}");
                    old.Except(now).ToList().ForEach(line => Console.WriteLine($"      was {line}"));
                    now.Except(old).ToList().ForEach(line => Console.WriteLine($"      now {line}"));
                }
                else
                {
                    continue;
                }
                changed = true;
            }
            if (!changed)
            {
                Console.WriteLine("  the document is unchanged");
            }
        }

        private static string Format(object value) => value switch
        {
            Entity entity when entity.IsValid() => "{" + string.Join(", ", entity.Schema.ListFields().Select(field => $"{field.FieldName}={Format(Get(entity, field))}")) + "}",
            Entity _ => "none",
            string text => $"\"{text}\"",
            XYZ point => $"({Format(point.X)}, {Format(point.Y)}, {Format(point.Z)})",
            IDictionary map => "{" + string.Join(", ", map.Keys.Cast<object>().Select(key => $"{Format(key)}: {Format(map[key])}")) + "}",
            double number => number.ToString("0.####", CultureInfo.InvariantCulture),
            IFormattable other => other.ToString(null, CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? "null"
        };

        private static object Get(Entity entity, Field field) =>
            typeof(Entity).GetMethod(nameof(Entity.Get), new[] { typeof(Field) })
                .MakeGenericMethod(field.KeyType is null ? field.ValueType : typeof(IDictionary<,>).MakeGenericType(field.KeyType, field.ValueType))
                .Invoke(entity, new object[] { field });
    }
}
