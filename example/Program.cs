// The host's part of Grasshopper, as a console program: it loads the built plug-in, reads its
// GH_AssemblyInfo, runs its GH_AssemblyPriority and honours the answer, lists the components by
// category, then solves a definition file (see README) through the stand-in GH_Document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace BellaNex.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 when a priority class answers Abort. Otherwise it returns Solve's result when
        /// a definition path is the first argument, or 0 when there is none.
        /// </summary>
        public static int Main(string[] args)
        {
            // The path is built from the program's own directory, not the working directory, so
            // the plug-in is found wherever the program is started from.
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BellaNex.dll"));

            // First throws when no type in the plug-in derives from GH_AssemblyInfo, and
            // CreateInstance needs a public parameterless constructor on the type found.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetTypes().First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine($"{info.Name} {info.AssemblyVersion} by {info.AuthorName}");
            Console.WriteLine(info.Description);

            // Priority classes run one by one, and the first Abort returns at once: later ones
            // never run, and nothing is listed or solved.
            foreach (var type in plugin.GetTypes().Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var answer = ((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad();
                Console.WriteLine($"{type.FullName}.PriorityLoad: {answer}");
                if (answer == GH_LoadingInstruction.Abort)
                {
                    Console.WriteLine("The plug-in refused to load: its licence agreement (EULA) has not been accepted.");
                    return 2;
                }
            }

            // Only public, concrete components with a parameterless constructor are built. These
            // instances are both the listing and the prototypes that Solve matches names against
            // and copies by type.
            var components = plugin.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .ToList();
            Console.WriteLine($"{components.Count} components");
            // Groups are keyed as "Category > SubCategory", and both they and the names inside
            // them are sorted with the default string comparer, which follows the current culture.
            foreach (var group in components.GroupBy(c => c.Category + " > " + c.SubCategory).OrderBy(g => g.Key))
            {
                Console.WriteLine(group.Key);
                foreach (var c in group.OrderBy(c => c.Name))
                    Console.WriteLine($"  {c.Name} ({c.NickName}){(c.Exposure == GH_Exposure.hidden ? " [hidden]" : "")}");
            }
            return args.Length > 0 ? Solve(args[0], components) : 0;
        }

        // Solves a definition file: one statement a line (see README).
        private static int Solve(string path, List<GH_Component> components)
        {
            var doc = new GH_Document();
            var canvas = new GH_Canvas { Document = doc };
            // The canvas is made active before any statement runs, so code reaching
            // Instances.ActiveCanvas during the run sees this document's canvas.
            Instances.ActiveCanvas = canvas;
            // Later statements look ids up with the indexer, so a statement naming an id that was
            // never created throws KeyNotFoundException.
            var ids = new Dictionary<string, GH_Component>();
            int lineNo = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                lineNo++;
                var line = raw.Trim();
                // Skipped lines still advance lineNo, so the numbers in error messages match the
                // file.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine($"> {line}");
                Match m;
                // The right side may hold no '.', '=', '<' or quote, which keeps this form apart
                // from wiring and value statements. An id already taken falls through to the other
                // forms and ends at the final throw, so repeating "x = Slider" is an error.
                if ((m = Regex.Match(line, @"^(\w+)\s*=\s*([^.=<""]+)$")).Success && !ids.ContainsKey(m.Groups[1].Value))
                {
                    var name = m.Groups[2].Value.Trim();
                    // Names are searched across all components before any nickname, both ignoring
                    // case, so a nickname equal to another component's name resolves to that other
                    // component.
                    var known = components.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        ?? components.FirstOrDefault(c => c.NickName.Equals(name, StringComparison.OrdinalIgnoreCase))
                        ?? throw new InvalidDataException($"line {lineNo}: no component named {name}");
                    // A new instance of the matched type goes into the document, so two ids naming
                    // the same component get separate objects and the prototypes stay out.
                    var component = (GH_Component)Activator.CreateInstance(known.GetType());
                    doc.AddObject(component, false);
                    ids[m.Groups[1].Value] = component;
                }
                else if ((m = Regex.Match(line, @"^(\w+)\.(.+?)\s*<-\s*(\w+)\.(.+)$")).Success)
                    Param(ids[m.Groups[1].Value].Params.Input, m.Groups[2].Value).AddSource(Param(ids[m.Groups[3].Value].Params.Output, m.Groups[4].Value));
                else if ((m = Regex.Match(line, @"^(\w+)\.(.+?)\s*=\s*(.+)$")).Success)
                    GH_Document.SetPersistentData(Param(ids[m.Groups[1].Value].Params.Input, m.Groups[2].Value), m.Groups[3].Value.Split(new[] { " | " }, StringSplitOptions.None).Select(Value).ToArray());
                else if ((m = Regex.Match(line, @"^click\s+(\w+)\s+""(.*)""$")).Success)
                    Click(canvas, ids[m.Groups[1].Value], m.Groups[2].Value);
                else if ((m = Regex.Match(line, @"^window\s+(toggle|button|text)\s+(\d+)(?:\s*=\s*""(.*)"")?$")).Success)
                    Window(m.Groups[1].Value, int.Parse(m.Groups[2].Value), m.Groups[3].Value);
                else if ((m = Regex.Match(line, @"^file\s+""(.*)""$")).Success)
                    Eto.Forms.SaveFileDialog.HostFileNames.Enqueue(m.Groups[1].Value);
                else if ((m = Regex.Match(line, @"^pick\s+(.+)$")).Success)
                    Rhino.Input.Custom.GetPoint.HostPoints.Enqueue(m.Groups[1].Value.Trim() == "enter" ? (Point3d?)null : (Point3d)Value(m.Groups[1].Value));
                else if ((m = Regex.Match(line, @"^solve\s+(\d+)$")).Success)
                {
                    // The first solution counts as 1, and at most max-1 scheduled ones follow,
                    // stopping as soon as RunScheduledSolution returns false. For example, "solve
                    // 3" with a definition that keeps rescheduling prints "3 solution(s), more
                    // scheduled".
                    int max = int.Parse(m.Groups[1].Value), n = 1;
                    doc.NewSolution(false);
                    while (n < max && doc.RunScheduledSolution()) n++;
                    Console.WriteLine($"{n} solution(s){(doc.HasScheduledSolution ? ", more scheduled" : "")}");
                    // Every id is printed after each solve, not only those the statement touched.
                    foreach (var pair in ids) Print(pair.Key, pair.Value);
                    // Only inputs of components bound to an id are shown, matched to a group by
                    // their InstanceGuid.
                    foreach (var group in doc.Objects.OfType<Grasshopper.Kernel.Special.GH_Group>())
                        Console.WriteLine($"group {group.Name} ({group.NickName}): " + string.Join(", ", ids.SelectMany(pair => pair.Value.Params.Input
                            .Where(input => group.ObjectIDs.Contains(input.InstanceGuid))
                            .Select(input => pair.Key + "." + input.Name + " = " + string.Join(" | ", Own(input).Select(Text))))));
                }
                else throw new InvalidDataException($"line {lineNo}: cannot read '{line}'");
            }
            // Bad statements throw rather than return a non-zero code, so reaching here means
            // every line was read.
            return 0;
        }

        private static IGH_Param Param(IList<IGH_Param> list, string key)
        {
            key = key.Trim();
            // A key that parses as an integer is a zero-based index, so "0" is the first parameter
            // even if another one is named "0". An index out of range throws.
            if (int.TryParse(key, out int index)) return list[index];
            return list.FirstOrDefault(p => p.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(p => p.NickName.Equals(key, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidDataException($"no parameter {key}");
        }

        /// <summary>
        /// The order of the tests decides the type. "\"3\"" is the string 3, only lowercase
        /// true/false are booleans, and "ref " wraps whatever the rest reads as.
        /// </summary>
        private static object Value(string text)
        {
            text = text.Trim();
            var culture = CultureInfo.InvariantCulture;
            Match m;
            // There are no escapes: inner quotes stay in the text.
            if (text.StartsWith("\"") && text.EndsWith("\"")) return text.Substring(1, text.Length - 2);
            if (text == "true" || text == "false") return text == "true";
            if (text.StartsWith("ref ")) return Reference(Value(text.Substring(4)));
            // With the invariant culture and NumberStyles.Float, "1e3" is 1000 and "-2.5" is a
            // number, while "1,5" is not a number here.
            if (double.TryParse(text, NumberStyles.Float, culture, out double number)) return number;
            // "0 To 10" gives Interval(0, 10). "To" is case-sensitive, and an end that fails to
            // parse makes double.Parse throw.
            if ((m = Regex.Match(text, @"^(\S+)\s+To\s+(\S+)$")).Success)
                return new Interval(double.Parse(m.Groups[1].Value, culture), double.Parse(m.Groups[2].Value, culture));
            if ((m = Regex.Match(text, @"^\{(.*)\}$")).Success) return Point(m.Groups[1].Value);
            if ((m = Regex.Match(text, @"^(mesh)?\[(.*)\]$")).Success)
            {
                var points = m.Groups[2].Value.Split(';').Select(Point).ToList();
                if (m.Groups[1].Success)
                {
                    // The polyline is closed for the mesh unless its ends already lie within 1e-9.
                    // So mesh[{0,0};{1,0};{1,1}] becomes four points, the last one equal to the
                    // first.
                    if (points[0].DistanceTo(points[points.Count - 1]) > 1e-9) points.Add(points[0]);
                    return Mesh.CreateFromClosedPolyline(new Polyline(points));
                }
                // Without the mesh prefix the points stay open, exactly as written.
                return new PolylineCurve(points);
            }
            throw new InvalidDataException($"cannot read the value '{text}'");
        }

        // Geometry added to the Rhino document and referenced from there, as Grasshopper's "Set one curve" does.
        private static IGH_GeometricGoo Reference(object value)
        {
            var goo = GH_Convert.ToGeometricGoo(value);
            // Objects.Add takes GeometryBase, so a Point3d is first wrapped in a Point object, and
            // the id returned becomes the goo's reference. Non-geometry values fail the cast.
            goo.ReferenceID = Rhino.RhinoDoc.ActiveDoc.Objects.Add(value is Point3d p ? new Rhino.Geometry.Point(p) : (GeometryBase)value);
            return goo;
        }

        // The data an input holds of its own (its persistent data): what a person set, referenced or typed in.
        private static IEnumerable<IGH_Goo> Own(IGH_Param input) =>
            (input.GetType().GetProperty("PersistentData")?.GetValue(input) as Grasshopper.Kernel.Data.IGH_Structure)?.AllData(true) ?? Enumerable.Empty<IGH_Goo>();

        // Referenced or internalized data as a definition writes it (a curve as its points).
        private static string Text(IGH_Goo goo) => goo?.ScriptVariable() is Curve curve && curve.TryGetPolyline(out var points)
            ? "[" + string.Join("; ", points) + "]"
            : goo?.ToString();

        private static Point3d Point(string text)
        {
            // Coordinates are parsed with the invariant culture. A missing z is 0, so "1, 2" is
            // (1,2,0); coordinates past the third are ignored, and fewer than two throw.
            var xyz = text.Split(',').Select(v => double.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0);
        }

        // A click on a button the component's attributes draw: found by the text drawn on it (a list of texts beside a
        // list of rectangles, or the options of a drop-down), by the handler it runs (e.g. "Play" -> PlaySimulation), or by
        // the name of the rectangle the attributes keep for it (e.g. "PreviewButton" -> PreviewButtonBounds).
        private static void Click(GH_Canvas canvas, GH_Component component, string label)
        {
            var attributes = component.Attributes;
            // Layout runs first, so the rectangles that Candidates reads hold current positions.
            attributes.PerformLayout();
            foreach (var rect in Candidates(attributes, label))
            {
                // Each candidate is pressed at its centre, and one whose mouse-down is ignored is
                // passed over. The first that responds gets the mouse-up and ends the search, so
                // later candidates are never computed.
                var e = new GH_CanvasMouseEvent(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
                if (attributes.RespondToMouseDown(canvas, e) == GH_ObjectResponse.Ignore) continue;
                attributes.RespondToMouseUp(canvas, e);
                return;
            }
            throw new InvalidDataException($"{component.Name} draws no button '{label}'");
        }

        // A person's hand in the open Eto windows: the n-th switch, button or text box (layout order) is clicked or typed into.
        private static void Window(string kind, int n, string text)
        {
            // Controls match on their exact runtime type name. n counts from 1 across all open
            // windows, in window order and then layout order; n = 0 finds nothing and throws.
            var typeName = kind == "toggle" ? "CustomToggle" : kind == "button" ? "CustomButton" : "CustomTextBox";
            var control = Eto.Forms.Application.Instance.Windows.SelectMany(w => w.AllControls)
                .Where(c => c.GetType().Name == typeName).ElementAtOrDefault(n - 1)
                ?? throw new InvalidDataException($"no {kind} {n} in an open window");
            // The protected OnXxx methods are fetched from Control by reflection. Invoking them
            // dispatches virtually, so overrides in the control's own type run.
            void Raise(string handler, EventArgs e) => typeof(Eto.Forms.Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
            void Key(Eto.Forms.Keys key, char? ch)
            {
                Raise("OnKeyDown", new Eto.Forms.KeyEventArgs(key, Eto.Forms.KeyEventType.KeyDown, ch));
                Raise("OnKeyUp", new Eto.Forms.KeyEventArgs(key, Eto.Forms.KeyEventType.KeyUp, ch));
            }
            // Switches and buttons get only a press and a release at (1,1).
            if (kind != "text")
            {
                var e = new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, new Eto.Drawing.PointF(1, 1));
                Raise("OnMouseDown", e);
                Raise("OnMouseUp", e);
                return;
            }
            Raise("OnGotFocus", EventArgs.Empty);
            var current = (string)control.GetType().GetProperty("Text").GetValue(control);
            // The box gets one Backspace for each character its text holds before anything is
            // typed.
            for (int i = current.Length; i > 0; i--) Key(Eto.Forms.Keys.Backspace, null);
            foreach (var ch in text)
                Key(char.IsDigit(ch) ? Eto.Forms.Keys.D0 + (ch - '0') : char.IsLetter(ch) ? Eto.Forms.Keys.A + (char.ToUpperInvariant(ch) - 'A') : ch == ' ' ? Eto.Forms.Keys.Space : Eto.Forms.Keys.None, ch);
        }

        /// <summary>
        /// Rectangles are yielded lazily, in four passes: parallel text lists, nested option lists,
        /// handler-named fields, then fields named after the label.
        /// </summary>
        private static IEnumerable<RectangleF> Candidates(object attributes, string label)
        {
            var fields = new List<(string Name, object Value)>();
            // Each level of the type chain is read with DeclaredOnly, so private fields of base
            // classes are included and none is added twice.
            for (var t = attributes.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    fields.Add((f.Name, f.GetValue(attributes)));
            bool Same(string text) => string.Equals(text?.Trim(), label, StringComparison.OrdinalIgnoreCase);
            var rectLists = fields.Select(f => f.Value).OfType<List<RectangleF>>().ToList();
            var nestedRects = fields.Select(f => f.Value).OfType<List<List<RectangleF>>>().ToList();
            // A text list pairs with any rectangle list of the same length. For example, texts
            // ["Play","Stop"] with two rectangles yield the second rectangle for "Stop".
            foreach (var texts in fields.Select(f => f.Value).OfType<List<string>>())
                for (int i = 0; i < texts.Count; i++)
                    if (Same(texts[i]))
                        foreach (var rects in rectLists.Where(r => r.Count == texts.Count)) yield return rects[i];
            // A nested rectangle list is used only when its outer count matches and its g-th list
            // is long enough for index i.
            foreach (var groups in fields.Select(f => f.Value).OfType<List<List<string>>>())
                for (int g = 0; g < groups.Count; g++)
                    for (int i = 0; i < groups[g].Count; i++)
                        if (Same(groups[g][i]))
                            foreach (var rects in nestedRects.Where(r => r.Count == groups.Count && r[g].Count > i)) yield return rects[g][i];
            foreach (var handler in fields.Where(f => f.Value is Delegate d && d.Method.Name.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                // A field "_PlayAction" whose delegate's method name contains the label gives the
                // prefix "Play", so RectangleF fields starting with "Play" are yielded.
                var prefix = handler.Name.Replace("Action", "").TrimStart('_');
                foreach (var rect in fields.Where(f => f.Value is RectangleF && f.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                    yield return (RectangleF)rect.Value;
            }
            // The label itself is the last resort: "PreviewButton" matches a field named
            // PreviewButtonBounds.
            foreach (var rect in fields.Where(f => f.Value is RectangleF && f.Name.StartsWith(label, StringComparison.OrdinalIgnoreCase)))
                yield return (RectangleF)rect.Value;
        }

        private static void Print(string id, GH_Component component)
        {
            // The component's message is shown in brackets only when it is non-empty.
            Console.WriteLine($"{id}: {component.Name}{(string.IsNullOrEmpty(component.Message) ? "" : " [" + component.Message + "]")}");
            // Messages are printed errors first, then warnings, then remarks.
            foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (var message in component.RuntimeMessages(level))
                    Console.WriteLine($"  {level}: {message}");
            // Only referenced geometry in an input's own data is listed, with its document id.
            foreach (var input in component.Params.Input)
                foreach (var goo in Own(input).OfType<IGH_GeometricGoo>().Where(g => g.IsReferencedGeometry))
                    Console.WriteLine($"  {input.Name} references {goo.ReferenceID}: {Text(goo)}");
            foreach (var output in component.Params.Output)
            {
                // Wrapped objects are unwrapped, and other goo is shown through ScriptVariable.
                var items = output.VolatileData.AllData(true).Select(g => g is GH_ObjectWrapper w ? w.Value : g.ScriptVariable()).ToList();
                Console.WriteLine($"  {output.Name} ({items.Count}):");
                foreach (var item in items.Take(20))
                    Console.WriteLine("    " + (item?.ToString() ?? "<null>").Replace("\n", "\n    "));
                // At most 20 items are printed; the rest are only counted.
                if (items.Count > 20) Console.WriteLine($"    ... {items.Count - 20} more");
            }
        }
    }
}
