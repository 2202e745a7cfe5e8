/*
 * A hidden, obsolete Grasshopper component that hosts a cellular-automaton simulation and exposes
 * buttons to toggle it, open a settings window, and play, pause or step it. A toggle click is
 * queued through the document's solution scheduler, and its callback flips IsDisabled, discards
 * every piece of simulation state and expires the component. While the simulation object reports
 * itself enabled, the viewport draws each ground-cell mesh and the clipping box grows around the
 * ground geometry. Display settings edited in the window are persisted through Write and Read so
 * they survive saving and reopening the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

using BellaNex.Domain.Common;
using BellaNex.Domain.CA;

namespace BellaNex.Archive.v1._0._0
{
    /// <summary>
    /// The Obsolete attribute raises a compiler warning for code that references this class, and
    /// the hidden Exposure below keeps it off the toolbar.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in future versions. Please use the latest Run CA Simulation component.")]
    public class RunCASimulation : Melvofen_ComponentTemplate
    {
        #region [Variables]
        // Param Below (0-indexed)
        private int _NetworkFacets_Index;
        private int _AgentSpawnConfigs_Index;
        private int _Run_Index;

        // Param Right (0-indexed)
        private int _Metrics_Index;
        private int _RuntimeMessages_Index;

        // Simulation Variables
        private Melvofen_CA_Simulation _Simulation = new Melvofen_CA_Simulation();

        // Agent Instances
        private Dictionary<int, List<Melvofen_CA_AgentInstance>> _DictAgentsPerFrame = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
        /// <summary>
        /// Public, unlike its neighbours, but reset in the same way as the other agent lists.
        /// </summary>
        public List<Melvofen_CA_AgentInstance> _ActiveAgentInstances = new List<Melvofen_CA_AgentInstance>();
        private List<Melvofen_CA_AgentInstance> _NewAgents = new List<Melvofen_CA_AgentInstance>();

        // Data Export to GH
        private Melvofen_CA_SimulationData _SimulationData;
        private List<Melvofen_CA_AgentInstance> _CompletedAgents = new List<Melvofen_CA_AgentInstance>();

        // Control
        private bool _ClearSimulation = false;
        private bool _ResetSimulation = false;
        #endregion [Variables]

        #region [Constructors]
        /// <summary>
        /// Name and nickname are literal, and the three looked-up strings complete the template's
        /// constructor arguments.
        /// </summary>
        public RunCASimulation() : base(
            "RunCASimulation [Archieve v1.0.0]", "RunCASimulation_Archieve", StringLookup.j("", 57815), StringLookup.j("", 61170), StringLookup.j("", 59419)
            )
        {
            // Frame capture, GIF frame retention and frame-file saving all start switched off.
            Settings.IsCapturing = false;
            Settings.KeepFramesForGif = false;
            Settings.SaveFrameFiles = false;

            // DiagnosticLog is reached through the type, so it is shared: each newly constructed
            // component overwrites the owner stored in _Component.
            Melvofen_ComponentTemplate.DiagnosticLog.IsVerbose = false;
            Melvofen_ComponentTemplate.DiagnosticLog.IsEnabled = false;
            Melvofen_ComponentTemplate.DiagnosticLog._Component = this;

            Melvofen_ComponentTemplate.PerformanceTimer._Enabled = false;
        }
        #endregion [Constructors]

        #region [Attributes] 
        /// <summary>
        /// The attributes of the Simulation component.
        /// </summary>
        public override void CreateAttributes()
        {
            // The label list and action list line up by index: the first button shows Message and
            // queues a toggle, and the second opens the settings window. The three trailing
            // lambdas are the play, pause and step handlers.
            m_attributes = new ComponentButtonAttributes(
                this,
                new()
                {
                    Message,
                    StringLookup.j("", 57803),
                },
                new()
                {
                    () => { this.ScheduleToggleSimulation(); },
                    () => { this.ShowSettingsWindow(); },
                },
                
                () => { this.PlaySimulation(); },
                () => { this.PauseSimulation(); },
                () => { this.StepSimulation(); }
            );
        }
        #endregion [Attributes] 

        #region [Serialization]
        /// <summary>
        /// Write the component to GH.
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Stores the six display settings so they are restored when the document is reopened.
            writer.SetBoolean(StringLookup.j("", 63084), IsDisabled);
            writer.SetDrawingColor(StringLookup.j("", 58113), PrimaryColor);
            writer.SetDrawingColor(StringLookup.j("", 62225), SecondaryColor);
            writer.SetInt32(StringLookup.j("", 61123), RowCount);
            writer.SetDouble(StringLookup.j("", 57485), Threshold);
            writer.SetInt32(StringLookup.j("", 57446), ColumnWidth);

            // The base call runs last so the template's own state is written after these values.
            return base.Write(writer);
        }

        /// <summary>
        /// Read the component from GH.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Each TryGet call leaves its field unchanged when the key is missing, so a file
            // without a value keeps the current default.
            reader.TryGetBoolean(StringLookup.j("", 59940), ref IsDisabled);
            reader.TryGetDrawingColor(StringLookup.j("", 60737), ref PrimaryColor);
            reader.TryGetDrawingColor(StringLookup.j("", 57961), ref SecondaryColor);
            reader.TryGetInt32(StringLookup.j("", 59721), ref RowCount);
            reader.TryGetDouble(StringLookup.j("", 62430), ref Threshold);
            reader.TryGetInt32(StringLookup.j("", 57941), ref ColumnWidth);

            return base.Read(reader);
        }
        #endregion [Serialization]

        #region [Bounding Box]
        public override BoundingBox ClippingBox
        {
            get
            {
                // While the simulation is off an empty box is returned, so the component does not
                // enlarge zoom-extents or clipping.
                if (!this._Simulation.IsEnabled) return BoundingBox.Empty;
                BoundingBox bb = ((GeometryBase)_Simulation._Environment._Ground).GetBoundingBox(false);
                Vector3d diagonal = bb.Diagonal;
                // Inflate adds the amount on every side. For example, a 10 x 10 flat ground has a
                // diagonal of about 14.14, so each side grows by about 28.28 and the box becomes
                // about 66.6 units wide.
                bb.Inflate((double)diagonal.Length * 2.0);

                return bb;
            }
        }
        #endregion [Bounding Box]

        #region [Params]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic param with item access, so any single object can be wired in.
            this._NetworkFacets_Index = pManager.AddGenericParameter("MeshFacets", "MeshFacets", "The walkable mesh of the CA grid.", GH_ParamAccess.item);
            // The default value comes from ConstantSource rather than a literal.
            this._AgentSpawnConfigs_Index = pManager.AddIntegerParameter("AgentSpawnConfigs", "AgentSpawnConfigs", "The index for which MeshFacet(s) will generate the agent(s). Default=0.", GH_ParamAccess.item, ConstantSource.a(67));
            this._Run_Index = pManager.AddBooleanParameter("_Run", "_Run", "Run the simulation. Default=False.", GH_ParamAccess.item, false);

            // Every registered input is drawn with faint wires.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            this._Metrics_Index = pManager.AddGenericParameter("_Metrics", "_Metrics", "Pretty cool output listed here.", GH_ParamAccess.item);
            this._RuntimeMessages_Index = pManager.AddTextParameter("_RuntimeMessages", "_RuntimeMessages", "Runtime messages from calling the simulation.", GH_ParamAccess.item);
        }
        #endregion [Params]

        #region [Display]
        /// <summary>
        /// Before each solve, Message is refreshed with the version and Note with the units, then
        /// the start of the solve is logged.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            ((GH_Component)this).Message = GetVersion();
            Note = GetUnits();
            Melvofen_ComponentTemplate.DiagnosticLog.Log(StringLookup.j("", 58990), StringLookup.j("", 60771));
        }

        protected override void AfterSolveInstance()
        {
            Melvofen_ComponentTemplate.DiagnosticLog.Log(StringLookup.j("", 61284), StringLookup.j("", 62846));

            // The completion entry is logged before the base post-solve work runs.
            base.AfterSolveInstance();
        }
        #endregion [Display]

        #region [Preview]
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // This flag decides whether the cell meshes or the base preview are drawn.
            bool drawSimulationPreview = this._Simulation.IsEnabled;
            
            if (drawSimulationPreview)
            {
                // Each ground cell is drawn with its own vertex colours, and null or invalid
                // meshes are skipped.
                foreach (GroundCellClass cell in this._Simulation.GroundCells.Values)
                {
                    Mesh mesh = cell._MeshCell;

                    if (mesh is not null && mesh.IsValid)
                        args.Display.DrawMeshFalseColors(mesh);
                }

                // The early return keeps the base mesh preview from drawing on top of the cells.
                return;
            }

            base.DrawViewportMeshes(args);
        }
        #endregion [Preview]

        #region [IO]
        public override IEnumerable<string> Keywords
        {
            // Search keywords used when the component is looked up by name.
            get { return new string[] { StringLookup.j("", 61532), StringLookup.j("", 59215) }; }
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage14;
        /// <summary>
        /// Saved documents identify the component by this GUID, so it has to stay constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid(StringLookup.j("", 57788));
        #endregion [IO] 


        #region [Callbacks] 
        // Callbacks labels == CreateAttributes method.
        // Assigns specific instruction queuing per UI event. 
        #region [UIEvent]
        private void ScheduleToggleSimulation()
        {
            // OnPingDocument returns null when the component is not in a document, and in that
            // case the click does nothing.
            GH_Document doc = this.OnPingDocument();
            if (doc is not null)
            {
                // Scheduling runs ToggleSimulation between solutions instead of inside the button
                // handler, with a delay in milliseconds taken from ConstantSource.
                doc.ScheduleSolution(ConstantSource.a(85), this.ToggleSimulation);
            }
        }

        private void ShowSettingsWindow()
        {
            // The window and all of its controls are built on every call, even when the open check
            // below then returns early.
            Form _SettingsWindow = Ui.CreateWindow(StringLookup.j("", 58072), ConstantSource.a(144), ConstantSource.a(146));

            Label _FirstColorHeader = Ui.CreateLabel(StringLookup.j("", 61349));
            ColorPicker _FirstColorPicker = Ui.CreateColorPicker(PrimaryColor);
            // Eto colours are converted to System.Drawing colours before being stored, matching
            // what Write persists.
            _FirstColorPicker.ValueChanged += (sender, e) =>
            {
                PrimaryColor = AppTheme.ToSystemColor(_FirstColorPicker.Value);
            };

            Label _SecondColorHeader = Ui.CreateLabel(StringLookup.j("", 57467));
            ColorPicker _SecondColorPicker = Ui.CreateColorPicker(SecondaryColor);
            _SecondColorPicker.ValueChanged += (sender, e) =>
            {
                SecondaryColor = AppTheme.ToSystemColor(_SecondColorPicker.Value);
            };

            Label _SpeedHeader = Ui.CreateLabel(StringLookup.j("", 58688));
            NumericStepper _SpeedInput = Ui.CreateNumericStepper(Threshold, 1, ConstantSource.d(2), ConstantSource.d(2), ConstantSource.d(0));
            // The stepper value is stored in Threshold as a float, and the active Rhino views are
            // redrawn so previews pick up the change.
            _SpeedInput.ValueChanged += (sender, e) =>
            {
                Threshold = (float)_SpeedInput.Value;

                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            };

            Label _CountHeader = Ui.CreateLabel(StringLookup.j("", 61568));
            NumericStepper _CountInput = Ui.CreateNumericStepper(RowCount, 0, ConstantSource.d(0), ConstantSource.d(8), ConstantSource.d(0));
            // The stepper value is truncated to int before being stored in RowCount.
            _CountInput.ValueChanged += (sender, e) =>
            {
                RowCount = (int)_CountInput.Value;

                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            };

            Label _SizeHeader = Ui.CreateLabel(StringLookup.j("", 63290));
            NumericStepper _SizeInput = Ui.CreateNumericStepper(ColumnWidth, 0, ConstantSource.d(0), ConstantSource.d(8), ConstantSource.d(0));
            // ColumnWidth is updated the same way, with an int cast and a redraw.
            _SizeInput.ValueChanged += (sender, e) =>
            {
                ColumnWidth = (int)_SizeInput.Value;

                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            };

            TableLayout groupLayout = new TableLayout();
            groupLayout.Padding = new Eto.Drawing.Padding(ConstantSource.a(13));
            groupLayout.Spacing = new Eto.Drawing.Size(ConstantSource.a(13), ConstantSource.a(13));

            // Each row has stretching empty cells on both sides, which centre the label and
            // control horizontally.
            groupLayout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(_FirstColorHeader),
                new TableCell(_FirstColorPicker),
                new TableCell { ScaleWidth = true }
            ));
            groupLayout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(_SecondColorHeader),
                new TableCell(_SecondColorPicker),
                new TableCell { ScaleWidth = true }
            ));
            groupLayout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(_SpeedHeader),
                new TableCell(_SpeedInput),
                new TableCell { ScaleWidth = true }
            ));
            groupLayout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(_CountHeader),
                new TableCell(_CountInput),
                new TableCell { ScaleWidth = true }
            ));
            groupLayout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(_SizeHeader),
                new TableCell(_SizeInput),
                new TableCell { ScaleWidth = true }
            ));

            TableLayout layout = new TableLayout();
            layout.Padding = new Eto.Drawing.Padding(ConstantSource.a(13));
            layout.Spacing = new Eto.Drawing.Size(ConstantSource.a(13), ConstantSource.a(13));

            // The group box holding all five setting rows is centred in the outer layout the same
            // way.
            layout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true },
                new TableCell(Ui.CreateGroupBox(StringLookup.j("", 62889), groupLayout)),
                new TableCell { ScaleWidth = true }
            ));
            layout.Rows.Add(new TableRow(
                new TableCell { ScaleWidth = true }
            ));

            _SettingsWindow.Content = layout;

            // Ui.IsWindowOpen is checked only here; it is set to true after showing, so a second
            // click while the flag is set shows no new window.
            if (Ui.IsWindowOpen)
                return;

            _SettingsWindow.Show();
            Ui.IsWindowOpen = true;
        }
        #endregion [UIEvent]

        #region [BeforeSolve]
        /// <summary>
        /// Discards the simulation, its data and all agent lists, then sets both control flags,
        /// zeroes StepCount and re-enables solving.
        /// </summary>
        private void ResetSimulation()
        {
            this._Simulation = new Melvofen_CA_Simulation();
            this._DictAgentsPerFrame.Clear();
            this._ClearSimulation = true;
            this._ActiveAgentInstances.Clear();
            this._NewAgents.Clear();
            this._SimulationData = new Melvofen_CA_SimulationData();
            this._CompletedAgents.Clear();
            this._ResetSimulation = true;
            StepCount = 0;
            IsSolutionEnabled = true;
        }

        /// <summary>
        /// Its GH_Document parameter matches the ScheduleSolution callback signature. It expires
        /// the component without starting a recompute.
        /// </summary>
        private void ExpireOnSchedule(GH_Document doc)
        {
            this.ExpireSolution(false);
        }

        /// <summary>
        /// IsDisabled is flipped before the reset, so each click alternates the state while always
        /// starting from empty data. ExpireSolution(false) leaves the recompute to the scheduled
        /// solution that follows this callback.
        /// </summary>
        private void ToggleSimulation(GH_Document doc)
        {
            IsDisabled = !IsDisabled;
            this.ResetSimulation();
            this.ExpireSolution(false);
        }
        #endregion [BeforeSolve]
        #endregion [Callbacks]
    }
}
