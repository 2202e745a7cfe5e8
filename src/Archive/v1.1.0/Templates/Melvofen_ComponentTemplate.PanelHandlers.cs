/*
 * Event handlers for a component's panel controls, in three nested classes that copy edits from
 * custom text boxes, color pickers, toggles and a gradient editor onto the owning component.
 * Numeric text is parsed with GhValueReader.TryParseNumber and truncated to int, and text that
 * fails to parse leaves the target unchanged. The save handler opens a dialog on the Eto UI thread
 * and stores the chosen file name and directory separately on the owner's Parameters. The load
 * handler picks a data set by the current settings value, passes it to a RouteClient built from
 * the owner's query text, and shows the parsed reply in a status label.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Archive.v1._1._0.Utilities;
using Rhino;
using System;
using System.Collections.Generic;
using System.IO;

namespace BellaNex.Archive.v1._1._0.Templates
{
    /// <summary>
    /// Abstract base class defining a template for Grasshopper components that manage simulation data within the Rhino environment.
    /// This class provides common functionalities such as managing component appearance, simulation data storage, and user interface interactions.
    /// </summary>
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private sealed partial class ComponentControls
        {
            /// <summary>
            /// The parsed double is cast to int, which drops the fraction toward zero: 4.8 becomes
            /// 4 and -4.8 becomes -4. Text that fails to parse leaves FirstValue as it was.
            /// </summary>
            internal void ApplyValueF(object sender, EventArgs e)
            {
                string text = TextFirst.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (parsed)
                {
                    OwnerComponent.Parameters.FirstValue = (int)value;
                }
            }

            /// <summary>
            /// Uses the same parse-and-truncate rule as ApplyValueF, writing to SecondValue.
            /// </summary>
            internal void ApplyValueAdm(object sender, EventArgs e)
            {
                string text = TextSecond.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (parsed)
                {
                    OwnerComponent.Parameters.SecondValue = (int)value;
                }
            }

            /// <summary>
            /// Uses the same rule, writing to ThirdValue.
            /// </summary>
            internal void ApplyValueE(object sender, EventArgs e)
            {
                string text = TextThird.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (parsed)
                {
                    OwnerComponent.Parameters.ThirdValue = (int)value;
                }
            }

            /// <summary>
            /// AsyncInvoke queues PromptSaveFile on the UI thread and returns without waiting for
            /// the dialog. The delegate is created on the first call and reused on every later one.
            /// </summary>
            internal void InvokeOnUiThread(object sender, EventArgs e)
            {
                Application application = Application.Instance;
                if (Callback == null)
                {
                    Callback = new Action(PromptSaveFile);
                }
                application.AsyncInvoke(Callback);
            }

            internal void PromptSaveFile()
            {
                try
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Title = StringLookup.Resolve("", 58457);
                    dialog.FileName = StringLookup.Resolve("", 63362);

                    // Passing null gives the dialog no owner window. Any result other than Ok
                    // leaves FileName and DirectoryPath untouched.
                    if (dialog.ShowDialog((Window)null) == DialogResult.Ok)
                    {
                        string path = dialog.FileName;
                        // The path is split so that a choice such as out/run.json stores the
                        // directory out and the bare name run.json separately.
                        string directory = Path.GetDirectoryName(path);
                        string fileName = Path.GetFileName(path);

                        OwnerComponent.Parameters.FileName = fileName;
                        OwnerComponent.Parameters.DirectoryPath = directory;

                        // Only the directory is shown, and Invalidate makes the label repaint with
                        // the new text.
                        StatusLabel.Text = directory;
                        StatusLabel.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the dialog or the path handling is written to the Rhino
                    // command line with its message, so it does not propagate out of the UI
                    // callback.
                    RhinoApp.WriteLine(StringLookup.Resolve("", 63728) + ex.Message);
                }
            }
        }

        /// <summary>
        /// The caller assigns these fields before attaching the handlers, and each handler needs
        /// its own control and owner set before its event fires.
        /// </summary>
        private sealed class AppearanceHandlers
        {
            public CustomColorPicker firstColorPicker;
            public Melvofen_ComponentTemplate owner;
            public CustomColorPicker secondColorPicker;
            public CustomTextBox thicknessTextBox;
            public CustomToggle firstToggle;
            public CustomToggle secondToggle;
            public CustomGradientEditor gradientEditor;
            public CustomTextBox widthTextBox;
            public CustomTextBox heightTextBox;

            internal void SetFirstColor(object sender, EventArgs e)
            {
                Color color = firstColorPicker._Color;
                owner.PrimaryColor = UiTheme.ToSystemColor(color);
            }

            internal void SetSecondColor(object sender, EventArgs e)
            {
                Color color = secondColorPicker._Color;
                owner.SecondaryColor = UiTheme.ToSystemColor(color);
            }

            /// <summary>
            /// Text that fails to parse returns early, so neither ScaleValue nor the viewports
            /// change. A parsed value is truncated to int, and the active document's views are
            /// redrawn to show it.
            /// </summary>
            internal void ApplyThicknessFromText(object sender, EventArgs e)
            {
                string text = thicknessTextBox.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (!parsed)
                {
                    return;
                }
                owner.ScaleValue = (int)value;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            /// <summary>
            /// The state is read back from the toggle control, not from the state argument. It is
            /// stored in a static of the enclosing class, so it is not tied to owner. The views are
            /// then redrawn.
            /// </summary>
            internal void OnFirstToggleChanged(object sender, bool state)
            {
                FirstToggleDefault = firstToggle._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void OnSecondToggleChanged(object sender, bool state)
            {
                SecondToggleDefault = secondToggle._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            /// <summary>
            /// Builds a new list of stop colors in the editor's order and replaces the owner's list
            /// with it, so the editor's stop collection is not shared.
            /// </summary>
            internal void CopyGradientStops(object sender, EventArgs e)
            {
                List<Color> colors = new List<Color>();
                foreach (CustomGradientEditor.GradientStop stop in gradientEditor.stops)
                {
                    colors.Add(stop.Color);
                }
                owner.GradientColors = colors;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            /// <summary>
            /// Width and height text go to FirstCount and SecondCount with the same truncation, but
            /// unlike the thickness handler they request no redraw.
            /// </summary>
            internal void ApplyWidthFromText(object sender, EventArgs e)
            {
                string text = widthTextBox.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (parsed)
                {
                    owner.FirstCount = (int)value;
                }
            }

            internal void ApplyHeightFromText(object sender, EventArgs e)
            {
                string text = heightTextBox.textValue;
                bool parsed = GhValueReader.TryParseNumber(text, out double value);
                if (parsed)
                {
                    owner.SecondCount = (int)value;
                }
            }
        }

        private sealed class ClickHandlers
        {
            public Melvofen_ComponentTemplate owner;
            public CustomTextBox nameTextBox;
            public Label statusLabel;

            /// <summary>
            /// Stores the raw text as QueryText, which LoadSimulationData later passes to
            /// RouteClient.
            /// </summary>
            internal void SetAgeFromText(object sender, EventArgs e)
            {
                owner.QueryText = nameTextBox.textValue;
            }

            internal void LoadSimulationData(object sender, EventArgs e)
            {
                // ActiveSettings is read from the enclosing class, not from owner.
                ComponentSettings settings = ActiveSettings;
                RouteClient client = new RouteClient(owner.QueryText, RouteClient.ServiceMode.Remote);

                // Each known setting passes its matching data set and the owner's statusText to
                // SaveFootpath before the fetch.
                switch (settings)
                {
                    case ComponentSettings.Network:
                        client.SaveFootpath<Melvofen_Network_SimulationData>(owner.networkData, owner.statusText);
                        break;
                    case ComponentSettings.CellularAutomaton:
                        client.SaveFootpath<Melvofen_CA_SimulationData>(owner.agentData, owner.statusText);
                        break;
                    case ComponentSettings.Physics:
                        client.SaveFootpath<Melvofen_Physics_SimulationData>(owner.physicsData, owner.statusText);
                        break;
                    default:
                        return;
                }

                // The fetched reply is parsed into one text, kept as the owner's LabelText and
                // shown in the status label.
                string response = client.FetchRouteFromBaseUrl();
                owner.LabelText = client.ParseJsonBlock(response);
                statusLabel.Text = owner.LabelText;
                statusLabel.Invalidate();
            }
        }

        // Enumerates the types of inputs that can be handled by the component.
        internal enum ComponentSettings
        {
            Network,
            CellularAutomaton,
            Physics,
            /// <summary>
            /// Unspecified has no case above, so it makes LoadSimulationData return before
            /// contacting the client and leaves the label unchanged.
            /// </summary>
            Unspecified
        }
    }
}
