using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using BellaNex.Components.CA;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.UI.Controls;
using Eto.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;

// Grasshopper and Eto run on one UI thread, and the plug-in and its stand-ins keep static state (the focused
// control, the open windows, the host's pick queues): the tests run one at a time, as a person's actions do.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BellaNex.Tests
{
    // What the tests share: outputs, canvas clicks, the settings window's controls, reflection on internals, the CA chain.
    internal static class TestHost
    {
        /// <summary>
        /// Static and NonPublic are included, so private, static and instance members are all
        /// found.
        /// </summary>
        internal const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly Assembly Plugin = typeof(Melvofen_ComponentTemplate).Assembly;

        // The values of an output (ScriptVariable unwraps a GH_ObjectWrapper too).
        internal static List<object> Output(GH_Component component, int index) =>
            component.Params.Output[index].VolatileData.AllData(true).Select(g => g.ScriptVariable()).ToList();

        // --- internals, by reflection (private members of base types included) ---

        // A field of an object, or a static one of a Type.
        private static FieldInfo FieldOf(object target, string name)
        {
            // GetField never returns a base type's private fields, so each type up the BaseType
            // chain is searched. A Type target means a static member.
            for (var t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, Hidden) is FieldInfo f) return f;
            // Throwing with the member's name makes a renamed field fail the test clearly instead
            // of surfacing later as a null.
            throw new MissingFieldException(target.ToString(), name);
        }

        internal static object Get(object target, string field) => FieldOf(target, field).GetValue(target is Type ? null : target);
        internal static void Set(object target, string field, object value) => FieldOf(target, field).SetValue(target is Type ? null : target, value);

        // A method of an object, or a static one of a Type; an object[] given as args receives the out values.
        internal static object Call(object target, string name, params object[] args)
        {
            // Matches by name and parameter count only. The first match in the most derived type
            // wins, so same-count overloads are not told apart. Exceptions arrive wrapped in
            // TargetInvocationException.
            for (var t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
                if (t.GetMethods(Hidden).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length) is MethodInfo method)
                    return method.Invoke(target is Type ? null : target, args);
            throw new MissingMethodException(target.ToString(), name);
        }

        /// <summary>
        /// Hidden lets non-public constructors be used.
        /// </summary>
        internal static object New(Type type, params object[] args) => Activator.CreateInstance(type, Hidden, null, args, null);

        // A click on the centre of a rectangle a component's attributes keep: a RectangleF, the index-th of a list,
        // or the option-th of the index-th list (an open drop-down). Returns the document to solve.
        internal static GH_Document Click(GH_Component component, string field, int index = 0, int option = -1)
        {
            var attributes = component.Attributes;
            // The bounds fields are filled during layout, so they are read only after it.
            attributes.PerformLayout();
            object value = Get(attributes, field);
            // A single field holds a boxed RectangleF. Otherwise option < 0 picks from a flat
            // list, and option >= 0 from the index-th inner list.
            RectangleF rect = value as RectangleF? ?? (option < 0 ? ((List<RectangleF>)value)[index] : ((List<List<RectangleF>>)value)[index][option]);
            var e = new GH_CanvasMouseEvent(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
            // The canvas shows the component's own document, so whatever the click expires or
            // solves happens there.
            var canvas = new GH_Canvas { Document = component.OnPingDocument() };
            // Both down and up are sent, as a real click would, since a handler may act on either.
            attributes.RespondToMouseDown(canvas, e);
            attributes.RespondToMouseUp(canvas, e);
            return canvas.Document;
        }

        // --- the settings window (Eto) ---

        // Opens the component's settings window; the controls of its panel that holds `textBoxes` text boxes.
        internal static List<Control> Panel(Melvofen_ComponentTemplate component, int textBoxes)
        {
            Call(component, "OpenMelvofenSettings");
            // Single throws unless exactly one panel has that many text boxes, so panel sizes must
            // stay distinct. The window is opened again on every call.
            return ((List<TableLayout>)Get(component, "LayoutPanels")).Select(p => p.AllControls.ToList()).Single(c => c.OfType<CustomTextBox>().Count() == textBoxes);
        }

        internal static void Press(Control control)
        {
            // The point (1, 1) lies inside the control.
            var press = new MouseEventArgs(MouseButtons.Primary, Keys.None, new Eto.Drawing.PointF(1, 1));
            Call(control, "OnMouseDown", press);
            Call(control, "OnMouseUp", press);
        }

        // Clears the box with Backspace, then types the text key by key (digits and letters).
        internal static void Type(CustomTextBox box, string text)
        {
            // One Backspace per current character empties the box first. Each character becomes a
            // single KeyDown with no KeyUp.
            foreach (char c in new string('\b', box.Text.Length) + text)
                Call(box, "OnKeyDown", new KeyEventArgs((Keys)char.ToUpperInvariant(c), KeyEventType.KeyDown));
        }

        // --- the CA chain: a 15 x 6 ground cut into 1.5 cells (10 x 4): the entrance lies in cell 20, the exit in cell 19 ---

        internal static readonly Point3d Entrance = new Point3d(0.75, 3.75, 0);
        /// <summary>
        /// Cells are 1.5 wide, column = floor(x / 1.5) and row = floor(y / 1.5), and index = row *
        /// 10 + column. The entrance is at column 0, row 2, giving 20; the exit is at column 9, row
        /// 1, giving 19. Both points are cell centres.
        /// </summary>
        internal static readonly Point3d Exit = new Point3d(14.25, 2.25, 0);

        internal class CAChain
        {
            internal GH_Document Doc = new GH_Document();
            internal ConstructCAEnvironment Environment = new ConstructCAEnvironment();
            internal ConstructCAProgram EntranceProgram = new ConstructCAProgram();
            internal ConstructCAProgram ExitProgram = new ConstructCAProgram();
            internal ConstructCAAgentType Agent = new ConstructCAAgentType();
            internal Melvofen_CompileCASimulation Compile = new Melvofen_CompileCASimulation();
            internal RunCASimulation Run = new RunCASimulation();

            // The agent type walks its agents from the entrance to the exit; the run (not started yet) lets them enter for startPoints steps.
            internal static CAChain Build(int agents, int startPoints, bool withAgentType = true)
            {
                var c = new CAChain();
                // All components join the document before wiring, so every source is in the same
                // document.
                foreach (GH_Component component in new GH_Component[] { c.Environment, c.EntranceProgram, c.ExitProgram, c.Agent, c.Compile, c.Run })
                    c.Doc.AddObject(component, false);

                // Closed, with the last point repeating the first, as CreateFromClosedPolyline
                // needs.
                var outline = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(15, 0, 0), new Point3d(15, 3, 0), new Point3d(15, 6, 0), new Point3d(0, 6, 0), new Point3d(0, 3, 0), new Point3d(0, 0, 0) });
                GH_Document.SetPersistentData(c.Environment.Params.Input[1], Mesh.CreateFromClosedPolyline(outline));
                GH_Document.SetPersistentData(c.EntranceProgram.Params.Input[2], Entrance);
                GH_Document.SetPersistentData(c.ExitProgram.Params.Input[2], Exit);

                c.Agent.Params.Input[1].AddSource(c.ExitProgram.Params.Output[0]);
                c.Agent.Params.Input[7].AddSource(c.EntranceProgram.Params.Output[0]);
                GH_Document.SetPersistentData(c.Agent.Params.Input[6], (double)agents);

                GH_Document.SetPersistentData(c.Compile.Params.Input[0], true);
                // Without the agent type, compile input 1 stays unconnected.
                if (withAgentType) c.Compile.Params.Input[1].AddSource(c.Agent.Params.Output[0]);
                // Input 2 takes two sources, both programs.
                c.Compile.Params.Input[2].AddSource(c.EntranceProgram.Params.Output[0]);
                c.Compile.Params.Input[2].AddSource(c.ExitProgram.Params.Output[0]);
                c.Compile.Params.Input[3].AddSource(c.Environment.Params.Output[0]);

                GH_Document.SetPersistentData(c.Run.Params.Input[0], startPoints);
                c.Run.Params.Input[2].AddSource(c.Compile.Params.Output[1]);

                // Schedules a solution without expiring everything; the run itself is not started
                // here.
                c.Doc.NewSolution(false);
                return c;
            }
        }
    }
}
