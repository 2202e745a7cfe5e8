/*
 * Base class for the plugin's Grasshopper components, holding per-instance simulation data,
 * display settings and UI state, plus a static logger, benchmark, version string and run flags
 * shared by every instance. Preview support reports a clipping box built from the component's own
 * parameters. PlaySimulation and StepSimulation ask the owning document to re-solve this component
 * once it is initialized and _Solution is false, and ToggleRecorder flips the connection's
 * recording flag. OpenMelvofenSettings assembles the settings window from sidebar, button and
 * table builders and shows it, one window at a time, through the _WinformUI.isActive flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        #region Class Declarations

        internal Melvofen_Connection melvofenConnection = new Melvofen_Connection();

        // Static fields - shared across all instances
        internal static readonly BellaNex.Utilities.Logger Logger = new BellaNex.Utilities.Logger();
        internal static readonly BellaNex.Utilities.Benchmark Benchmark = new BellaNex.Utilities.Benchmark();
        /// <summary>
        /// Read once when the type is initialized; GetVersion puts "Version " in front of it.
        /// </summary>
        internal static readonly string Version = _VersionConfigurations._BuildCommitID;
        internal string myMenuMessage;

        // Simulation class referencing
        internal static Melvofen_SimulationClasses _SimulationClasses;

        internal BellaNex.UIUX.EtoFormsUI _WinformUI = new UIUX.EtoFormsUI();

        internal string _Recorder = BellaNex.Properties.Resources.Rec;
        /// <summary>
        /// Colors are picked by fixed index, so the intuitive color list needs at least 20 entries.
        /// </summary>
        internal System.Drawing.Color _CentralElementColor = _ColorConfiguration._IntuitiveColorList[0];
        internal System.Drawing.Color _RecorderColor = _ColorConfiguration._IntuitiveColorList[19];
        internal System.Drawing.Color _PedColor = System.Drawing.Color.Black;
        internal double _PedSizeConstant = 12;
        internal int _StepCount = 0;
        internal int _MaxSpeedCount = 88;

        /// <summary>
        /// Because these flags are static, setting either one in any component is seen by every
        /// component that derives from this base.
        /// </summary>
        internal static bool IsProSimulationRunning = false;
        internal static bool _ShouldResetAgents = false;

        // UI
        internal List<Eto.Drawing.Color> GradientElementColor = new List<Eto.Drawing.Color>()
        {
            _ColorConfiguration._ColorCats[0],
            _ColorConfiguration._ColorCats[4],
            _ColorConfiguration._ColorCats[17],
            _ColorConfiguration._ColorCats[19],
            _ColorConfiguration._ColorCats[20],
        };

        internal int _ListEditor = 0;
        internal int _ComponentCount = 88;
        /// <summary>
        /// _Initialized and _Solution together gate PlaySimulation and StepSimulation, which act
        /// only when the first is true and the second is false, so with these defaults neither does
        /// anything.
        /// </summary>
        internal bool _Initialized = false;
        internal bool _Solution = true;
        internal bool HonorEnvironmentChange = false;

        // Backfill parameters
        private string Backfill0 = "";
        private string Backfill1 = "";

        // Primary parameters
        internal Melvofen_Network_SimulationData _NetworkSimulationData = new Melvofen_Network_SimulationData();
        internal Melvofen_CA_SimulationData _AgentSimulationData = new Melvofen_CA_SimulationData();
        internal Melvofen_Physics_SimulationData _PhysicsSimulationData = new Melvofen_Physics_SimulationData();

        // UI
        private List<Eto.Forms.TableLayout> _TableLayout = new List<Eto.Forms.TableLayout>();
        /// <summary>
        /// Cleared and refilled each time the settings window is built.
        /// </summary>
        private List<UIUX.CustomButton> ButtonLayout = new List<UIUX.CustomButton>();
        /// <summary>
        /// Set only when a window is shown, so it holds the most recently opened settings form.
        /// </summary>
        private Eto.Forms.Form form;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the Melvofen_ComponentTemplate class.
        /// </summary>
        public Melvofen_ComponentTemplate(string name, string nickname, string description, string category, string subcategory) : base(name, nickname, description, category, subcategory) { }
        #endregion

        #region Melvofen Calculation
        public override void ComputeData()
        {
            base.ComputeData();
        }
        #endregion

        #region UI
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
        }

        /// <summary>
        /// Get clipping box of this component on canvas.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Starting from Empty means a component with no preview-capable parameters reports
                // an empty box; Union then grows it to enclose each box in turn.
                Rhino.Geometry.BoundingBox boundingBox = Rhino.Geometry.BoundingBox.Empty;

                // Only parameters that implement IGH_PreviewObject and report themselves
                // preview-capable contribute to the box.
                foreach (IGH_PreviewObject item in Params.OfType<IGH_PreviewObject>())
                {
                    if (item.IsPreviewCapable)
                    {
                        boundingBox.Union(item.ClippingBox);
                    }
                }

                return boundingBox;
            }
        }

        /// <summary>
        /// Override this method to indicate wether your component has anything to show in the preview.
        /// </summary>
        public override bool IsPreviewCapable
        {
            get
            {
                // Always true, even when ClippingBox comes back empty.
                return true;
            }
        }
        #endregion

        #region Methods
        protected string GetVersion() { return "Version " + Version; }

        /// <summary>
        /// Returns measurement units
        /// </summary>
        protected string GetUnits()
        {
            // Reads the active Rhino document's model units each time the method is called.
            Rhino.UnitSystem Units = Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem;

            switch (Units)
            {
                case Rhino.UnitSystem.Feet:
                    return BellaNex.Properties.Resources.StaticUnitDesFE;

                case Rhino.UnitSystem.Inches:
                    return BellaNex.Properties.Resources.StaticUnitDesINC;

                case Rhino.UnitSystem.Miles:
                    return BellaNex.Properties.Resources.StaticUnitDesFM;

                case Rhino.UnitSystem.Millimeters:
                    return BellaNex.Properties.Resources.StaticUnitDesMM;

                case Rhino.UnitSystem.Centimeters:
                    return BellaNex.Properties.Resources.StaticUnitDesCM;

                case Rhino.UnitSystem.Meters:
                    return BellaNex.Properties.Resources.StaticUnitDesM;

                // Any other unit system, such as yards or kilometers, yields null, and callers
                // must handle that.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Play Simulation
        /// </summary>
        protected void PlaySimulation()
        {
            if (_Initialized && _Solution == false)
            {
                GH_Document ghDocument = OnPingDocument();

                // OnPingDocument gives null when the component is not in a document, and then no
                // solution is scheduled.
                if (ghDocument != null)
                {
                    // Asks the document for a new solution after 88 milliseconds. Inside the
                    // callback, ExpireSolution(false) marks this component expired without
                    // starting a solve itself, because the scheduled solution recomputes it.
                    ghDocument.ScheduleSolution(88, delegate (GH_Document doc)
                    {
                        ExpireSolution(false);
                    });
                }
            }
        }

        /// <summary>
        /// Uses the same guard and the same delayed re-solve as PlaySimulation.
        /// </summary>
        protected void StepSimulation()
        {
            if (_Initialized && _Solution == false)
            {
                GH_Document ghDocument = OnPingDocument();

                if (ghDocument != null)
                {
                    ghDocument.ScheduleSolution(88, delegate (GH_Document doc)
                    {
                        ExpireSolution(false);
                    });
                }
            }
        }

        /// <summary>
        /// Toggles the recorder state.
        /// </summary>
        protected void ToggleRecorder()
        {
            // Each call inverts the flag, so two calls restore the original state.
            melvofenConnection._IsRecording = !melvofenConnection._IsRecording;
        }

        protected void OpenMelvofenSettings()
        {
            // If the form is already open, return.
            if (_WinformUI.isActive) { return; }

            // Cleared before rebuilding so that controls from an earlier window do not stay next
            // to the new ones.
            _TableLayout.Clear();
            ButtonLayout.Clear();

            // On Windows this equals the panel height. Elsewhere the conditional's 37 is
            // multiplied by _RoundingRadius before it is added, so with a radius of 10 the form is
            // 370 pixels taller.
            int FormHeight = _ColorConfiguration._PanelHeight + (BellaNex.Utilities.OperatingSystemClass._IsWindows ? 0 : 37)
                                                              * _ColorConfiguration._RoundingRadius;

            Eto.Forms.Form myform = _WinformUI.GenerateMainWindow($"Melvofen Settings   |   ⓘ", _ColorConfiguration._PanelWidth, FormHeight);

            UIUX.CustomPanel _MainWindow = new UIUX.CustomPanel(_ColorConfiguration._PanelWidth, _ColorConfiguration._PanelHeight, _ColorConfiguration._RoundingRadius);

            Eto.Forms.Label _PanelTitle = _WinformUI.GenerateTitle("MELVOFEN", _ColorConfiguration._HeaderFontSize, _ColorConfiguration._TitleColor, Eto.Forms.TextAlignment.Left);

            // This is the sidebar, with its north-west and south-west corners given the main
            // rounding radius.
            UIUX.CustomPanel CenterPanel = new UIUX.CustomPanel(_ColorConfiguration._SidebarWidth, _ColorConfiguration._PanelHeight, 2)
            {
                _NWCornerRadius = _ColorConfiguration._RoundingRadius,
                _SWCornerRadius = _ColorConfiguration._RoundingRadius,
                _BorderThickness = 2,
                _BackgroundColor = _ColorConfiguration._ColorCats[0]
            };

            Eto.Forms.PixelLayout ContainerPixelLayout = new Eto.Forms.PixelLayout
            {
                Width = _ColorConfiguration._PanelWidth,
                Height = _ColorConfiguration._PanelHeight,
                BackgroundColor = Eto.Drawing.Colors.Transparent
            };

            // Places the title just right of the sidebar, with its top at the panel height minus
            // the bottom padding and the label's preferred height.
            Eto.Drawing.Point TitlePosition = new Eto.Drawing.Point(_ColorConfiguration._PanelPadding + _ColorConfiguration._SidebarWidth,
                                                                    _MainWindow.Height - (_ColorConfiguration._BottomPadding + (int)_PanelTitle.GetPreferredSize().Height));

            // Both panels are placed at the origin, so the sidebar overlaps the left part of the
            // main panel.
            ContainerPixelLayout.Add(_MainWindow, x: 0, y: 0);
            ContainerPixelLayout.Add(CenterPanel, x: 0, y: 0);
            ContainerPixelLayout.Add(_PanelTitle, TitlePosition);

            // These builders add their controls straight into ContainerPixelLayout. The sidebar
            // buttons are positioned against CenterPanel, and the main buttons against _MainWindow
            // together with the form.
            GenerateCustomRayLayout(ContainerPixelLayout, CenterPanel);
            GenerateToggleButtonLayout(ContainerPixelLayout, CenterPanel);
            GenerateMainButtonLayout(myform, ContainerPixelLayout, _MainWindow);

            Eto.Forms.TableLayout versionTable = GenerateVersionNumber();
            Eto.Forms.TableLayout realtimeSimulationSwitch = GenerateRealtimeSimulationSwitchLayout();
            Eto.Forms.TableLayout informationSwitch = GenerateInformationSwitch();
            Eto.Forms.TableLayout unitsTable = GenerateUnitsTable();
            Eto.Forms.TableLayout physicsMultiplier = GeneratePhysicsMultiplierParameter();
            Eto.Forms.TableLayout staticAlphaTable = GenerateStaticAlphaCoefficientParameter();

            // All six tables are added at this one point, right of the sidebar and 17 vertical
            // paddings down, so they occupy the same area.
            Eto.Drawing.Point tablePosition = new Eto.Drawing.Point(_ColorConfiguration._SidebarWidth + _ColorConfiguration._PanelPadding,
                                                                    17 * _ColorConfiguration._VerticalPadding);

            ContainerPixelLayout.Add(versionTable, tablePosition);
            ContainerPixelLayout.Add(realtimeSimulationSwitch, tablePosition);
            ContainerPixelLayout.Add(informationSwitch, tablePosition);
            ContainerPixelLayout.Add(unitsTable, tablePosition);
            ContainerPixelLayout.Add(physicsMultiplier, tablePosition);
            ContainerPixelLayout.Add(staticAlphaTable, tablePosition);

            myform.Content = ContainerPixelLayout;

            // Storing the form and setting isActive here is what makes later calls return at the
            // early check.
            if (_WinformUI.isActive == false)
            {
                this.form = myform;
                myform.Show();
                _WinformUI.isActive = true;
            }
        }

        private List<UIUX.CustomButton> GenerateCustomRayLayout(Eto.Forms.PixelLayout buttonPixelLayout, UIUX.CustomPanel mainPanel)
        {
            // Square button side: the sidebar width less four margins, so a sidebar of 80 with a
            // margin of 5 gives 60.
            int ButtonWidth = _ColorConfiguration._SidebarWidth - 4 * _ColorConfiguration._ButtonMargin;
            List<Bitmap> ActiveButtonIco = new List<Bitmap>() { BellaNex.Properties.Resources.gemini_1, Properties.Resources.all_of_us_1, Properties.Resources.other_pedestrians_1, Properties.Resources.layout_1 };
            // The icon, action and tooltip lists are indexed together, and the loop runs over
            // HoverButtonIco, so each list needs the same four entries in the same order.
            List<Action> ButtonActions = new List<Action> { () => _VisibilityEnum(_SimulationVariables.A),
                                                            () => _VisibilityEnum(_SimulationVariables.B),
                                                            () => _VisibilityEnum(_SimulationVariables.C),
                                                            () => _VisibilityEnum(_SimulationVariables.D)};
            List<Bitmap> HoverButtonIco = new List<Bitmap>() { BellaNex.Properties.Resources.gemini, Properties.Resources.all_of_us, Properties.Resources.other_pedestrians, Properties.Resources.layout };
            List<Bitmap> RegularButtonIco = new List<Bitmap>() { BellaNex.Properties.Resources.gemini_2, Properties.Resources.all_of_us_2, Properties.Resources.other_pedestrians_2, Properties.Resources.layout_2 };

            List<string> ButtonToolTip = new List<string>() { "Network", "All of Us", "Other Pedestrians", "Physics" };

            List<UIUX.CustomButton> ButtonList = new List<UIUX.CustomButton>();
            int ButtonCount = 0;
            while (ButtonCount < HoverButtonIco.Count)
            {
                // A new ButtonActionEvent for each button ties that button to its own action
                // through ExecuteAction.
                ButtonActionEvent localButton = new ButtonActionEvent();

                localButton.Button_Switch = new UIUX.CustomButton(
                    ButtonWidth, ButtonWidth,
                    UIUX.CustomControls.ResizeBitmap(HoverButtonIco[ButtonCount]),
                    UIUX.CustomControls.ResizeBitmap(ActiveButtonIco[ButtonCount]),
                    UIUX.CustomControls.ResizeBitmap(RegularButtonIco[ButtonCount]),
                    _ColorConfiguration._RoundingRadius)
                {
                    _BackgroundColor = Eto.Drawing.Colors.Transparent,
                    _BorderColor = Eto.Drawing.Colors.White,
                    ToolTip = ButtonToolTip[ButtonCount]
                };
                localButton._ButtonActions = ButtonActions[ButtonCount];

                // A button whose action is null gets no Click handler.
                if (localButton._ButtonActions != null)
                {
                    localButton.Button_Switch.Click += localButton.ExecuteAction;
                }
                ButtonList.Add(localButton.Button_Switch);

                // The left offset is a quarter of the spare width, and the buttons run down from
                // _VerticalPadding. With a panel width of 80, side 60, padding 20 and spacing 10,
                // x is 5 and y is 20, 90, 160 and 230.
                Eto.Drawing.Point ButtonPosition = new Eto.Drawing.Point(
                    (mainPanel.Width - ButtonWidth) / 4,
                    _ColorConfiguration._VerticalPadding + (ButtonCount * (ButtonWidth + _ColorConfiguration._ButtonSpacing)));

                buttonPixelLayout.Add(localButton.Button_Switch, ButtonPosition);
                // Also recorded in ButtonLayout, which OpenMelvofenSettings clears before each
                // rebuild.
                ButtonLayout.Add(localButton.Button_Switch);

                ButtonCount++;
            }

            return ButtonList;
        }
        #endregion
    }
}
