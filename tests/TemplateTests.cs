/*
 * Tests two components by driving them the way a user would and then reading their private state.
 * Ruleset and Solve build a document around a ConstructRuleset and re-solve it, so each test can
 * check the first output as text after a drop-down click or a serialization round trip. Host is an
 * empty subclass of the template, so its settings window can be opened and its panels, text boxes,
 * toggle, colour picker and gradient editor exercised. Values that are not outputs are read back
 * from members named by string, such as "Cache" and "GradientColors".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Components.Common;
using BellaNex.Infrastructure.Grasshopper;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// Sets persistent data on the first five inputs so the component can solve without wires,
        /// and leaves the easing name, which goes on input 4, for each test to choose.
        /// </summary>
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

        /// <summary>
        /// Returns null when output 0 holds no item, as happens after an invalid easing; the
        /// rejection test relies on this.
        /// </summary>
        private static string Solve(GH_Document doc, ConstructRuleset rules)
        {
            doc.NewSolution(false);
            doc.SolveUntilIdle();
            return Output(rules, 0).FirstOrDefault()?.ToString();
        }

        [Fact]
        public void ConstructRulesetBuildsARulesetFromItsInputsAndRejectsAnUnknownEasing()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Assert.Contains("QuadIn", Solve(doc, rules));
            Assert.Empty(rules.RuntimeMessages(GH_RuntimeMessageLevel.Error));

            // Replaces only the easing and solves the same document again, so the earlier valid
            // solve shows that the null result comes from "Bounce" alone.
            GH_Document.SetPersistentData(rules.Params.Input[4], "Bounce");
            Assert.Null(Solve(doc, rules));
            Assert.Contains(rules.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Easing function Bounce is not valid"));
        }

        [Fact]
        public void AClickOnTheEasingDropDownPicksTheEasingOfTheNextSolution()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Solve(doc, rules);
            // The button of drop-down 2 is clicked first so its option list is open when the
            // option is clicked.
            Click(rules, "_buttonBounds", 2);
            Click(rules, "_optionBounds", 2, 4); // CubicOut
            // Input 4 still holds "QuadIn", yet the output carries "CubicOut", so the drop-down
            // choice overrides the persistent easing.
            Assert.Contains("CubicOut", Solve(doc, rules));
        }

        [Fact]
        public void TheLastEntryOfTheResponseDropDownPicksTheLastResponseProfile()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Solve(doc, rules);
            Click(rules, "_buttonBounds", 1);
            // Scrolling past the end puts the last option in view before it is clicked.
            Set(rules.Attributes, "_scrollPosition", 1000f); // scrolled to the end
            // The index is the entry count of list 1 minus one; with 5 entries it clicks option 4.
            Click(rules, "_optionBounds", 1, ((List<List<string>>)Get(rules.Attributes, "_contents"))[1].Count - 1);
            // The pick is checked in the queued field without another solve.
            Assert.Equal("ColorRamp", Get(rules, "_inputOutQueue"));
        }

        [Fact]
        public void WriteAndReadKeepTheDropDownsChoice()
        {
            var (doc, rules) = Ruleset("QuadIn");
            Solve(doc, rules);
            Click(rules, "_buttonBounds", 2);
            Click(rules, "_optionBounds", 2, 3); // CubicIn
            // Write records the drop-down choice in the chunk; the copy is built with "QuadIn" so
            // only Read can supply "CubicIn".
            var chunk = new GH_Chunk("x");
            rules.Write(chunk);

            var (doc2, copy) = Ruleset("QuadIn");
            copy.Read(chunk);
            Assert.Contains("CubicIn", Solve(doc2, copy));
        }

        /// <summary>
        /// Registers no parameters and solves nothing, so only the template's own settings UI is
        /// under test.
        /// </summary>
        public class Host : Melvofen_ComponentTemplate
        {
            public Host() : base("Host", "Host", "", "Melvofen", "Test") { }
            protected override void RegisterInputParams(GH_InputParamManager pManager) { }
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            protected override void SolveInstance(IGH_DataAccess DA) { }
            public override Guid ComponentGuid => new Guid("6C0E5B2A-3E55-4B7E-9C1B-1F0D2C8E7A41");
        }

        [Fact]
        public void TheSettingsWindowOpensWithItsPanelsAndTheSideButtonsSwitchThem()
        {
            var host = new Host();
            Call(host, "OpenMelvofenSettings");
            var form = (Eto.Forms.Form)Get(host, "HostForm");
            Assert.Equal("Melvofen ⏤ Settings", form.Title);
            Assert.True(form.Visible);
            var panels = (List<Eto.Forms.TableLayout>)Get(host, "LayoutPanels");
            // Opening the window builds all six panels; pressing "Settings" must leave exactly one
            // of them visible.
            Assert.Equal(6, panels.Count);
            var buttons = (List<BellaNex.UI.Controls.CustomButton>)Get(host, "Buttons");
            // the side button "Settings" shows the settings panel only
            Press(buttons.First(b => b.ToolTip == "Settings"));
            Assert.Single(panels, p => p.Visible);
        }

        [Fact]
        public void TypingIntoTheRecordingPanelSetsTheCaptureDelayIntervalAndSizeThroughTheNumberFilter()
        {
            var host = new Host();
            // Panel 4 holds the recording settings; its four text boxes are taken in the same
            // order as the names in settings.
            var boxes = Panel(host, 4).OfType<BellaNex.UI.Controls.CustomTextBox>().ToList();
            var cache = Get(host, "Cache");
            var settings = new[] { "DelayDivisor", "CaptureInterval", "CaptureWidth", "CaptureHeight" };
            for (int i = 0; i < 4; i++)
            {
                // For i = 0 the typed keys are "1x2"; the filter drops x, leaving "12" in the box
                // and 12 in DelayDivisor. For i = 3 the result is "15" and CaptureHeight 15.
                Type(boxes[i], "1x" + (2 + i)); // x, no digit: the filter rejects it
                Assert.Equal("1" + (2 + i), boxes[i].Text);
                Assert.Equal(12 + i, Get(cache, settings[i]));
            }
            // Shift with a digit types its symbol, which the filter rejects as well
            Call(boxes[0], "OnKeyDown", new Eto.Forms.KeyEventArgs(Eto.Forms.Keys.D3 | Eto.Forms.Keys.Shift, Eto.Forms.KeyEventType.KeyDown, '#'));
            Assert.Equal("12", boxes[0].Text);
        }

        [Fact]
        public void TheRecordingPanelsFileToggleSwitchesCapturingOnAndOff()
        {
            var host = new Host();
            var toggle = Panel(host, 4).OfType<BellaNex.UI.Controls.CustomToggle>().First();
            var cache = Get(host, "Cache");
            // Each press flips the toggle, so a second press must return IsCapturing to false.
            Press(toggle);
            Assert.True(toggle._ToggleState);
            Assert.Equal(true, Get(cache, "IsCapturing"));
            Press(toggle);
            Assert.Equal(false, Get(cache, "IsCapturing"));
        }

        [Fact]
        public void APickedColourInTheSettingsPanelBecomesTheComponentsColour()
        {
            var host = new Host();
            var picker = Panel(host, 3).OfType<BellaNex.UI.Controls.CustomColorPicker>().First();
            // The colour is queued before the press so the dialog answers with it. Eto takes red,
            // green, blue, alpha here, which gives the hex text #FF0A78C8 with alpha first.
            Eto.Forms.ColorDialog.HostColors.Enqueue(Eto.Drawing.Color.FromArgb(10, 120, 200, 255));
            Press(picker);
            Assert.Equal("#FF0A78C8", picker._Text);
            // System.Drawing takes alpha first. Comparing ToArgb values avoids the name and state
            // that Color equality also checks.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 10, 120, 200).ToArgb(), ((System.Drawing.Color)Get(host, "FirstPickerColor")).ToArgb());
        }

        [Fact]
        public void ARecolouredGradientStopChangesTheComponentsGradient()
        {
            var host = new Host();
            var editor = Panel(host, 3).OfType<BellaNex.UI.Controls.CustomGradientEditor>().First();
            // Stop 1 is clicked at its own marker position, with black queued, so only entry 1 of
            // the host's gradient colours should change.
            var stop = ((System.Collections.IList)Get(editor, "stops"))[1];
            var at = (Eto.Drawing.PointF)Call(editor, "GetMarkerPosition", stop);
            Eto.Forms.ColorDialog.HostColors.Enqueue(Eto.Drawing.Colors.Black);
            Call(editor, "OnMouseDown", new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, at));
            Assert.Equal(Eto.Drawing.Colors.Black, ((List<Eto.Drawing.Color>)Get(host, "GradientColors"))[1]);
        }
    }
}
