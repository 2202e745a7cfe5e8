/*
 * Handles change events from settings controls: each handler reads a control, checks its input,
 * stores the result on Owner and redraws the active Rhino document's views. On rejected input,
 * ApplyValueLabel gets a hint and the handler returns, so Owner and the views stay unchanged. On
 * accepted input, ApplyErrorState runs before the value is stored. The two integer handlers bound
 * each other: FirstIntValue must stay below MaximumIndex and MaximumIndex above FirstIntValue, so
 * each check uses whatever the other handler last stored.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.UI.Controls;
using Rhino;
using System;
using System.Collections.Generic;
using Label = Eto.Forms.Label;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private sealed partial class ColorAndGradientHandlers
        {
            internal void OnToggleChanged(object sender, bool state)
            {
                // Reads the control's _ToggleState rather than the state argument.
                Owner.SecondToggleOn = SecondRedrawToggle._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void OnGradientChanged(object sender, EventArgs e)
            {
                // Copies the stop colors in editor order into a new list, so Owner does not hold
                // the editor's stop collection.
                var colors = new List<Color>();
                foreach (var stop in GradientEditor.stops)
                {
                    colors.Add(stop.Color);
                }
                Owner.GradientColors = colors;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void HandleDoubleValueChanged(object sender, EventArgs e)
            {
                // A parse failure and an out-of-range number take the same branch and get the same
                // range hint.
                if (!double.TryParse(GradientValueBox.currentText, out double value) || !IsWithinRange(value, MinimumStep, DefaultLimit))
                {
                    ApplyValueLabel(GradientValueBox, GradientValueLabel, $"{MinimumStep}..{DefaultLimit}");
                    return;
                }
                ApplyErrorState(GradientValueBox, GradientValueLabel, GradientKey);
                Owner.DoubleValue = value;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void OnFirstValueChanged(object sender, EventArgs e)
            {
                if (!NumericParser(FirstValueBox, out int value))
                {
                    ApplyValueLabel(FirstValueBox, FirstValueLabel, "");
                    return;
                }
                // The bound is strict: with MaximumIndex 10, the value 9 is stored but 10 is
                // rejected with the hint "10".
                if (!(value < Owner.MaximumIndex))
                {
                    ApplyValueLabel(FirstValueBox, FirstValueLabel, $"{Owner.MaximumIndex}");
                    return;
                }
                ApplyErrorState(FirstValueBox, FirstValueLabel, FirstDefault);
                Owner.FirstIntValue = value;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void OnSecondValueChanged(object sender, EventArgs e)
            {
                if (!NumericParser(SecondValueBox, out int value))
                {
                    ApplyValueLabel(SecondValueBox, SecondValueLabel, "");
                    return;
                }
                // The bound is strict: with FirstIntValue 3, the value 4 becomes MaximumIndex but
                // 3 is rejected with the hint "3".
                if (!(value > Owner.FirstIntValue))
                {
                    ApplyValueLabel(SecondValueBox, SecondValueLabel, $"{Owner.FirstIntValue}");
                    return;
                }
                ApplyErrorState(SecondValueBox, SecondValueLabel, SecondDefault);
                Owner.MaximumIndex = value;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }

        internal enum Choice
        {
            First,
            Second,
            Third,
            Fourth
        }
    }
}
