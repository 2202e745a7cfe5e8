using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BellaNex.Components.CA;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.UI.Controls;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace BellaNex.Tests
{
    // Viewport capture (ImageCapture) switched on in the settings window's recording panel, during a CA run.
    public class CaptureTests
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        // One agent walks from an entrance to an exit over a 15 x 6 ground; the run is not started yet.
        private static (GH_Document doc, RunCASimulation run) Chain()
        {
            var doc = new GH_Document();
            var env = new ConstructCAEnvironment();
            var entrance = new ConstructCAProgram();
            var exit = new ConstructCAProgram();
            var agent = new ConstructCAAgentType();
            var compile = new Melvofen_CompileCASimulation();
            var run = new RunCASimulation();
            foreach (GH_Component component in new GH_Component[] { env, entrance, exit, agent, compile, run })
                doc.AddObject(component, false);

            var outline = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(15, 0, 0), new Point3d(15, 3, 0), new Point3d(15, 6, 0), new Point3d(0, 6, 0), new Point3d(0, 3, 0), new Point3d(0, 0, 0) });
            GH_Document.SetPersistentData(env.Params.Input[1], Mesh.CreateFromClosedPolyline(outline));
            GH_Document.SetPersistentData(entrance.Params.Input[2], new Point3d(0.75, 3.75, 0));
            GH_Document.SetPersistentData(exit.Params.Input[2], new Point3d(14.25, 2.25, 0));
            agent.Params.Input[1].AddSource(exit.Params.Output[0]);
            agent.Params.Input[7].AddSource(entrance.Params.Output[0]);
            GH_Document.SetPersistentData(agent.Params.Input[6], 1.0);
            GH_Document.SetPersistentData(compile.Params.Input[0], true);
            compile.Params.Input[1].AddSource(agent.Params.Output[0]);
            compile.Params.Input[2].AddSource(entrance.Params.Output[0]);
            compile.Params.Input[2].AddSource(exit.Params.Output[0]);
            compile.Params.Input[3].AddSource(env.Params.Output[0]);
            GH_Document.SetPersistentData(run.Params.Input[0], 200);
            run.Params.Input[2].AddSource(compile.Params.Output[1]);
            doc.NewSolution(false);
            return (doc, run);
        }

        private static void Raise(Eto.Forms.Control control, string method, EventArgs e)
            => typeof(Eto.Forms.Control).GetMethod(method, Hidden).Invoke(control, new object[] { e });

        private static void Press(Eto.Forms.Control control)
        {
            var press = new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, new Eto.Drawing.PointF(1, 1));
            Raise(control, "OnMouseDown", press);
            Raise(control, "OnMouseUp", press);
        }

        private static void Type(CustomTextBox box, string digits)
        {
            while (box.Text.Length > 0) Raise(box, "OnKeyDown", new Eto.Forms.KeyEventArgs(Eto.Forms.Keys.Backspace, Eto.Forms.KeyEventType.KeyDown));
            foreach (char d in digits) Raise(box, "OnKeyDown", new Eto.Forms.KeyEventArgs(Eto.Forms.Keys.D0 + (d - '0'), Eto.Forms.KeyEventType.KeyDown));
        }

        private static IEnumerable<Eto.Forms.Control> All(Eto.Forms.Control c)
            => new[] { c }.Concat(((IEnumerable<Eto.Forms.Control>)typeof(Eto.Forms.Control).GetProperty("Children", Hidden).GetValue(c)).Where(x => x != null).SelectMany(All));

        // Opens the run's settings window; in its recording panel presses the given toggles (0: frames as files,
        // 1: frames kept for the GIF), types the interval and a small capture size, and picks the folder with its button.
        private static string SwitchOn(RunCASimulation run, int interval, params int[] toggles)
        {
            typeof(Melvofen_ComponentTemplate).GetMethod("OpenMelvofenSettings", Hidden).Invoke(run, null);
            var panels = (List<Eto.Forms.TableLayout>)typeof(Melvofen_ComponentTemplate).GetField("LayoutPanels", Hidden).GetValue(run);
            var recording = panels.Select(p => All(p).ToList()).Single(c => c.OfType<CustomTextBox>().Count() == 4);
            foreach (int t in toggles) Press(recording.OfType<CustomToggle>().ElementAt(t));
            var boxes = recording.OfType<CustomTextBox>().ToList();
            Type(boxes[1], interval.ToString());
            Type(boxes[2], "16");
            Type(boxes[3], "9");

            string folder = Path.Combine(Path.GetTempPath(), "bellanex-capture-" + Guid.NewGuid().ToString("N"));
            Eto.Forms.SaveFileDialog.HostFileNames.Enqueue(Path.Combine(folder, "frame"));
            Press(recording.OfType<CustomButton>().First());
            return folder;
        }

        // Clicks the run button, then solves until the run has completed.
        private static int RunToTheEnd(GH_Document doc, RunCASimulation run)
        {
            var attributes = run.Attributes;
            attributes.PerformLayout();
            object boxes = attributes.GetType().GetField("Boxs", Hidden).GetValue(attributes);
            RectangleF rect = boxes is List<RectangleF> list ? list[0] : (RectangleF)boxes;
            var e = new GH_CanvasMouseEvent(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
            var canvas = new GH_Canvas { Document = doc };
            attributes.RespondToMouseDown(canvas, e);
            attributes.RespondToMouseUp(canvas, e);
            doc.SolveUntilIdle(2000);
            string message = (string)run.Params.Output[1].VolatileData.AllData(true).Single().ScriptVariable();
            Assert.StartsWith("CA simulation completed", message);
            return int.Parse(Regex.Match(message, @"step (\d+)").Groups[1].Value);
        }

        private static int[] Frames(string folder)
            => Directory.GetFiles(folder, "frame_*.png").Select(f => int.Parse(Regex.Match(Path.GetFileName(f), @"_(\d+)\.png").Groups[1].Value)).OrderBy(i => i).ToArray();

        [Fact]
        public void WithBothRecordingSwitchesOnARunWritesEachStepAsPngAndItsEndAsGif()
        {
            var (doc, run) = Chain();
            string folder = SwitchOn(run, 1, 0, 1);
            int steps = RunToTheEnd(doc, run);

            Assert.Equal(Enumerable.Range(1, steps), Frames(folder));
            using (var png = System.Drawing.Image.FromFile(Path.Combine(folder, "frame_1.png")))
                Assert.Equal(new Size(16, 9), png.Size);
            // every step once in the GIF: the last frame, captured by the step, is not captured again at the end
            using (var gif = SixLabors.ImageSharp.Image.Load(Path.Combine(folder, "frame.gif")))
                Assert.Equal(steps, gif.Frames.Count);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheFileSwitchAloneWritesEveryIntervalthStepAndTheLastButNoGif()
        {
            var (doc, run) = Chain();
            string folder = SwitchOn(run, 4, 0);
            int steps = RunToTheEnd(doc, run);

            Assert.NotEqual(0, steps % 4);
            Assert.Equal(Enumerable.Range(1, steps / 4).Select(i => 4 * i).Concat(new[] { steps }), Frames(folder));
            Assert.False(File.Exists(Path.Combine(folder, "frame.gif")));
            Directory.Delete(folder, true);
        }
    }
}
