using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using BellaNex.Components.Common;
using BellaNex.Infrastructure.Grasshopper;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace BellaNex.Tests
{
    public class TemplateTests
    {
        private static (GH_Document doc, ConstructRuleset rules) Ruleset(string easing)
        {
            var doc = new GH_Document();
            var rules = new ConstructRuleset();
            doc.AddObject(rules, false);
            GH_Document.SetPersistentData(rules.Params.Input[0], 0.5);
            GH_Document.SetPersistentData(rules.Params.Input[1], new Interval(0, 1));
            GH_Document.SetPersistentData(rules.Params.Input[2], 0.4);
            GH_Document.SetPersistentData(rules.Params.Input[3], 0.05);
            GH_Document.SetPersistentData(rules.Params.Input[4], easing);
            return (doc, rules);
        }

        private static string Solve(GH_Document doc, ConstructRuleset rules)
        {
            doc.NewSolution(false);
            doc.SolveUntilIdle();
            var items = rules.Params.Output[0].VolatileData.AllData(true).ToList();
            return items.Count == 0 ? null : ((items[0] as GH_ObjectWrapper)?.Value ?? items[0]).ToString();
        }

        // Clicks the centre of a rectangle the drop-down keeps (its buttons, or the options of an open list).
        private static void Click(GH_Document doc, IGH_Attributes attributes, string field, int index, int option = -1)
        {
            attributes.PerformLayout();
            var value = attributes.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(attributes);
            var rect = option < 0 ? ((List<RectangleF>)value)[index] : ((List<List<RectangleF>>)value)[index][option];
            var e = new GH_CanvasMouseEvent(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
            var canvas = new GH_Canvas { Document = doc };
            attributes.RespondToMouseDown(canvas, e);
            attributes.RespondToMouseUp(canvas, e);
        }

        [Fact]
        public void ConstructRulesetBuildsARulesetFromItsInputsAndRejectsAnUnknownEasing()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Assert.Contains("QuadIn", Solve(doc, rules));
            Assert.Empty(rules.RuntimeMessages(GH_RuntimeMessageLevel.Error));

            GH_Document.SetPersistentData(rules.Params.Input[4], "Bounce");
            Assert.Null(Solve(doc, rules));
            Assert.Contains(rules.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Easing function Bounce is not valid"));
        }

        [Fact]
        public void AClickOnTheEasingDropDownPicksTheEasingOfTheNextSolution()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Solve(doc, rules);
            Click(doc, rules.Attributes, "_buttonBounds", 2);
            Click(doc, rules.Attributes, "_optionBounds", 2, 4); // CubicOut
            Assert.Contains("CubicOut", Solve(doc, rules));
        }

        [Fact]
        public void WriteAndReadKeepTheDropDownsChoice()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Solve(doc, rules);
            Click(doc, rules.Attributes, "_buttonBounds", 2);
            Click(doc, rules.Attributes, "_optionBounds", 2, 3); // CubicIn
            var chunk = new GH_Chunk("x");
            rules.Write(chunk);

            var (doc2, copy) = Ruleset("QuadIn");
            copy.Read(chunk);
            Assert.Contains("CubicIn", Solve(doc2, copy));
        }

        public class Host : Melvofen_ComponentTemplate
        {
            public Host() : base("Host", "Host", "", "Melvofen", "Test") { }
            public void Open() => OpenMelvofenSettings();
            protected override void RegisterInputParams(GH_InputParamManager pManager) { }
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            protected override void SolveInstance(IGH_DataAccess DA) { }
            public override Guid ComponentGuid => new Guid("6C0E5B2A-3E55-4B7E-9C1B-1F0D2C8E7A41");
        }

        [Fact]
        public void TheSettingsWindowOpensWithItsPanelsAndTheSideButtonsSwitchThem()
        {
            var host = new Host();
            host.Open();
            var form = (Eto.Forms.Form)typeof(Melvofen_ComponentTemplate).GetField("HostForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host);
            Assert.Equal("Melvofen ⏤ Settings", form.Title);
            Assert.True(form.Visible);
            var panels = (List<Eto.Forms.TableLayout>)typeof(Melvofen_ComponentTemplate).GetField("LayoutPanels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host);
            Assert.Equal(6, panels.Count);
            var buttons = (List<BellaNex.UI.Controls.CustomButton>)typeof(Melvofen_ComponentTemplate).GetField("Buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host);
            // the side button "Settings" shows the settings panel only
            var settings = buttons.First(b => b.ToolTip == "Settings");
            var press = new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, new Eto.Drawing.PointF(1, 1));
            typeof(Eto.Forms.Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(settings, new object[] { press });
            typeof(Eto.Forms.Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(settings, new object[] { press });
            Assert.Single(panels, p => p.Visible);
        }

        private static object Field(object target, string name)
            => target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        private static readonly PropertyInfo ChildrenOf = typeof(Eto.Forms.Control).GetProperty("Children", BindingFlags.NonPublic | BindingFlags.Instance);

        private static IEnumerable<Eto.Forms.Control> All(Eto.Forms.Control c)
            => new[] { c }.Concat(((IEnumerable<Eto.Forms.Control>)ChildrenOf.GetValue(c)).Where(x => x != null).SelectMany(All));

        // The controls of the settings window's panel that holds `count` text boxes.
        private static List<Eto.Forms.Control> Panel(Host host, int count)
        {
            host.Open();
            var panels = (List<Eto.Forms.TableLayout>)typeof(Melvofen_ComponentTemplate).GetField("LayoutPanels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host);
            return panels.Select(p => All(p).ToList()).Single(c => c.OfType<BellaNex.UI.Controls.CustomTextBox>().Count() == count);
        }

        private static void Raise(Eto.Forms.Control control, string method, EventArgs e)
            => typeof(Eto.Forms.Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

        private static void Type(Eto.Forms.Control box, Eto.Forms.Keys key)
            => Raise(box, "OnKeyDown", new Eto.Forms.KeyEventArgs(key, Eto.Forms.KeyEventType.KeyDown));

        private static void Press(Eto.Forms.Control control)
        {
            var press = new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, new Eto.Drawing.PointF(1, 1));
            Raise(control, "OnMouseDown", press);
            Raise(control, "OnMouseUp", press);
        }

        [Fact]
        public void TypingIntoTheRecordingPanelSetsTheCaptureDelayIntervalAndSizeThroughTheNumberFilter()
        {
            var host = new Host();
            var boxes = Panel(host, 4).OfType<BellaNex.UI.Controls.CustomTextBox>().ToList();
            var cache = Field(host, "Cache");
            var settings = new[] { "DelayDivisor", "CaptureInterval", "CaptureWidth", "CaptureHeight" };
            for (int i = 0; i < 4; i++)
            {
                foreach (var _ in boxes[i].Text.ToList()) Type(boxes[i], Eto.Forms.Keys.Backspace);
                Type(boxes[i], Eto.Forms.Keys.D1);
                Type(boxes[i], Eto.Forms.Keys.X); // no digit: the filter rejects it
                Type(boxes[i], Eto.Forms.Keys.D2 + i);
                Assert.Equal("1" + (2 + i), boxes[i].Text);
                Assert.Equal(12 + i, Field(cache, settings[i]));
            }
        }

        [Fact]
        public void TheRecordingPanelsFileToggleSwitchesCapturingOnAndOff()
        {
            var host = new Host();
            var toggle = Panel(host, 4).OfType<BellaNex.UI.Controls.CustomToggle>().First();
            var cache = Field(host, "Cache");
            Press(toggle);
            Assert.True(toggle._ToggleState);
            Assert.Equal(true, Field(cache, "IsCapturing"));
            Press(toggle);
            Assert.Equal(false, Field(cache, "IsCapturing"));
        }

        [Fact]
        public void APickedColourInTheSettingsPanelBecomesTheComponentsColour()
        {
            var host = new Host();
            var picker = Panel(host, 3).OfType<BellaNex.UI.Controls.CustomColorPicker>().First();
            picker.SelectedColor = Eto.Drawing.Color.FromArgb(10, 120, 200, 255);
            Assert.Equal("#FF0A78C8", picker._Text);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 10, 120, 200).ToArgb(), ((System.Drawing.Color)Field(host, "FirstPickerColor")).ToArgb());
        }
    }
}
