/*
 * Event handlers for the component's capture and colour controls, each copying a control's value
 * into the owning component's Cache or properties. Toggle handlers copy the toggle's state into a
 * cache flag and then call UpdateIsCapturing. Numeric handlers parse a text box, check the number
 * against a range from 1 to a ConstantSource bound, and write to the cache only when both checks
 * pass. The save-location picker is queued on the UI thread and stores the chosen folder and file
 * name. The colour handlers convert picker colours to system colours, and the redraw toggle also
 * redraws Rhino's active views.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Grasshopper.Kernel;
using BellaNex.UI.Controls;
using Rhino;
using Color = Eto.Drawing.Color;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private sealed partial class ControlBindings
        {
            /// <summary>
            /// Reads the toggle's own _ToggleState rather than the state argument.
            /// UpdateIsCapturing runs after the flag is set, so it sees the new value.
            /// </summary>
            internal void HandleFirstToggle(object sender, bool state)
            {
                Owner.Cache.SaveFrameFiles = FirstToggle._ToggleState;
                Owner.Cache.UpdateIsCapturing();
            }

            internal void HandleSecondToggle(object sender, bool state)
            {
                Owner.Cache.KeepFramesForGif = SecondToggle._ToggleState;
                Owner.Cache.UpdateIsCapturing();
            }

            /// <summary>
            /// Two checks gate the write: the parse result and IsOutOfRange. If the parse fails or
            /// IsOutOfRange returns false, the range message is shown and DelayDivisor keeps its
            /// old value. For example, if "30" parses and IsOutOfRange(30, 1, max) returns true,
            /// ApplyErrorState runs and DelayDivisor becomes 30.
            /// </summary>
            internal void HandleFirstValueChanged(object sender, EventArgs e)
            {
                int min = 1;
                int max = ConstantSource.a(92);
                int raw;
                var validated = NumericParser(FirstTextBox, out raw);

                if (!validated || !IsOutOfRange(raw, min, max))
                {
                    ApplyValueLabel(FirstTextBox, FirstLabel, $"Значение вне диапазона {min}..{max}");
                    return;
                }

                ApplyErrorState(FirstTextBox, FirstLabel, FirstKey);
                Owner.Cache.DelayDivisor = raw;
            }

            /// <summary>
            /// Uses the same gate as HandleFirstValueChanged, with a ConstantSource upper bound,
            /// and writes CaptureInterval only when both checks pass.
            /// </summary>
            internal void HandleSecondValueChanged(object sender, EventArgs e)
            {
                int min = 1;
                int max = ConstantSource.a(93);
                int raw;
                var validated = NumericParser(SecondTextBox, out raw);

                if (!validated || !IsOutOfRange(raw, min, max))
                {
                    ApplyValueLabel(SecondTextBox, SecondLabel, $"Значение вне диапазона {min}..{max}");
                    return;
                }

                ApplyErrorState(SecondTextBox, SecondLabel, IdSource);
                Owner.Cache.CaptureInterval = raw;
            }

            /// <summary>
            /// CaptureWidth and CaptureHeight share the same ConstantSource bound, so both
            /// dimensions accept the same range.
            /// </summary>
            internal void HandleThirdValueChanged(object sender, EventArgs e)
            {
                int min = 1;
                int max = ConstantSource.a(48);
                int raw;
                var validated = NumericParser(ThirdTextBox, out raw);

                if (!validated || !IsOutOfRange(raw, min, max))
                {
                    ApplyValueLabel(ThirdTextBox, ThirdLabel, $"Значение вне допустимого диапазона {min}..{max}.");
                    return;
                }

                ApplyErrorState(ThirdTextBox, ThirdLabel, ThirdKey);
                Owner.Cache.CaptureWidth = raw;
            }

            internal void HandleFourthValueChanged(object sender, EventArgs e)
            {
                int min = 1;
                int max = ConstantSource.a(48);
                int raw;
                var validated = NumericParser(FourthTextBox, out raw);

                if (!validated || !IsOutOfRange(raw, min, max))
                {
                    ApplyValueLabel(FourthTextBox, FourthLabel, $"Значение вне допустимого диапазона {min}..{max}.");
                    return;
                }

                ApplyErrorState(FourthTextBox, FourthLabel, FourthKey);
                Owner.Cache.CaptureHeight = raw;
            }

            /// <summary>
            /// The delegate is created on first use and stored in DeferredAction, so later clicks
            /// reuse it. AsyncInvoke queues the dialog on the UI thread, and the event handler
            /// returns before the dialog opens.
            /// </summary>
            internal void ColorConverter(object sender, EventArgs e)
            {
                Application.Instance.AsyncInvoke(DeferredAction ?? (DeferredAction = PickSaveLocation));
            }

            internal void PickSaveLocation()
            {
                try
                {
                    // The default FileName only pre-fills the dialog; the name the user confirms
                    // replaces it.
                    var dialog = new SaveFileDialog
                    {
                        Title = "Сохранить профиль",
                        FileName = "IndoorPedestrianSimulator-Profiles"
                    };

                    // Nothing is stored when the dialog is cancelled. A null parent shows the
                    // dialog without an owner window.
                    if (dialog.ShowDialog(null) == DialogResult.Ok)
                    {
                        var path = dialog.FileName;
                        // The chosen path is split in two: the directory becomes OutputFolder and
                        // the file name becomes FileNamePrefix. For example, a path of
                        // folder/run.png gives the folder "folder" and the prefix "run.png".
                        var fileName = System.IO.Path.GetFileName(path);
                        var dirName = System.IO.Path.GetDirectoryName(path);

                        Owner.Cache.OutputFolder = dirName;
                        Owner.Cache.FileNamePrefix = fileName;

                        // Only the directory is shown in the label, and Invalidate makes the label
                        // repaint with the new text.
                        FifthLabel.Text = dirName;
                        FifthLabel.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the dialog or the cache writes is caught here and
                    // reported on the Rhino command line instead of being thrown.
                    global::Rhino.RhinoApp.WriteLine("Collector error: " + ex.Message);
                }
            }
        }

        private sealed partial class ColorAndGradientHandlers
        {
            public CustomColorPicker FirstColorPicker;
            /// <summary>
            /// This is the component whose picker colours and toggle flag these handlers set.
            /// </summary>
            public Melvofen_ComponentTemplate Owner;
            public CustomColorPicker SecondColorPicker;
            public CustomTextBox GradientValueBox;
            public Label GradientValueLabel;
            public string GradientKey;
            public CustomToggle RedrawToggle;
            public CustomToggle SecondRedrawToggle;
            public CustomGradientEditor GradientEditor;
            public CustomTextBox FirstValueBox;
            public Label FirstValueLabel;
            public string FirstDefault;
            public CustomTextBox SecondValueBox;
            public Label SecondValueLabel;
            public string SecondDefault;

            internal void HandleFirstColorChanged(object sender, EventArgs e)
            {
                Color c = FirstColorPicker._Color;
                // Converts the Eto colour to a system colour before storing it on the component.
                Owner.FirstPickerColor = AppTheme.ToSystemColor(c);
            }

            internal void HandleSecondColorChanged(object sender, EventArgs e)
            {
                Color c = SecondColorPicker._Color;
                Owner.SecondPickerColor = AppTheme.ToSystemColor(c);
            }

            internal void HandleRedrawToggle(object sender, bool state)
            {
                // Reads _ToggleState rather than the state argument. Redrawing the active
                // document's views lets the viewport show the new setting right away.
                Owner.FirstToggleOn = RedrawToggle._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }
}
