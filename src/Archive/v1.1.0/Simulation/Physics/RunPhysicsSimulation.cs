using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using GH_IO.Serialization;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Properties;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using Color = Eto.Drawing.Color;

namespace BellaNex.Archive.v1._1._0.Simulation.Physics
{
    /// <summary>
    /// Executes a physics-based pedestrian simulation with dynamic agent behavior management. 
    /// Processes agent movement through defined network infrastructure while accounting for 
    /// individual demographic characteristics and environmental conditions. 
    /// Handles agent spawning, navigation, and basic interaction patterns using physics-based movement algorithms. 
    /// Provides continuous simulation updates while managing agent states and transitions.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Run Simulation component instead.")]
    public class RunPhysicsSimulation : Melvofen_ComponentTemplate
    {
        // INPUTS
        private int _run, _stepType, _stepValue, _vizlist, _status;

        // PRIVATE VARIABLES
        private Melvofen_Physics_Simulation _Model = new();
        private Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> _AgentPool;
        public List<Melvofen_Physics_AgentInstance> _ActiveAgentInstances;
        private List<Melvofen_Physics_AgentInstance> _ArrivedAgentInstances;
        private List<Point3d> _DestinationPointCache;
        private Melvofen_Physics_SimulationData _SimulationData;
        private List<Melvofen_Physics_AgentInstance> _SimulationBuffer;
        private List<Point3d> __AgentPoss;
        private List<Point3d> __DestinationPoss;
        private bool _Initialized, _ToggleSimulation;


        /// <summary>
        /// Constructs a new RunPhysicsSimulation component with physics-based pedestrian simulation capabilities.
        /// Initializes the shared logger, timer and display toggles of the component.
        /// </summary>
        public RunPhysicsSimulation()
          : base(
              "Run Physics Simulation",  // Name: The component's display name in Grasshopper
              "Run ApSim",              // Nickname: Short name shown when component is collapsed
              "Executes a physics-based pedestrian simulation with dynamic agent behavior management. " +              // Description: A comprehensive explanation of the component's functionality
                  "Processes agent movement through defined network infrastructure while accounting for " +
                  "individual demographic characteristics and environmental conditions. " +
                  "Handles agent spawning, navigation, and basic interaction patterns using physics-based movement algorithms. " +
                  "Provides continuous simulation updates while managing agent states and transitions.",
              "Melvofen",                   // Category: The main category this component belongs to
              "Simulation")            // Subcategory: The subcategory within the main category
        {
            FirstToggleDefault = false;
            SecondToggleDefault = true;
            ActiveSettings = ComponentSettings.Physics;
            statusText = GetUnits();

            SharedLogger._Component = this;
            SharedLogger.IsEnabled = false;
            SharedLogger.IsVerbose = false;
            PerformanceTimer._Enabled = false;

            Parameters.ShowInputs = false;
            Parameters.ShowOutputs = false;
            Parameters.ShowStatus = false;
        }



        /// <summary>
        /// Creates the custom attributes (buttons) for the component.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new ToggleComponentAttributes(this, new() { placeholderText, reset }, new() { ResetModelParameters, OpenMelvofenSettings }, PlaySimulation, PauseSimulation, StepSimulation);
        }




        // =================================================================================================== +
        // COMPONENT INFORMATION
        /// <summary>
        /// Gets the globally unique identifier (GUID) for this component.
        /// Serves as the component's unique identifier in the Grasshopper environment.
        /// </summary>
        public override Guid ComponentGuid => new("253780b1-4c1f-4f39-9d07-376d888b5785");


        /// <summary>
        /// Gets the exposure level that determines where this component appears in the Grasshopper UI.
        /// The component is hidden from the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;





        // =================================================================================================== +
        // INPUT/OUTPUT
        /// <summary>
        /// Registers all the input parameters for this component.
        /// This method defines the type, nickname, name, and description of each input parameter
        /// that will be presented to users in the Grasshopper canvas.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            _run = pManager.AddBooleanParameter(play, play, Melvofen_DescriptionTemplate.RunSimulation_run,  GH_ParamAccess.item, false);
            _stepType = pManager.AddGenericParameter(stepType, stepType, Melvofen_DescriptionTemplate.RunSimulation_stepType, GH_ParamAccess.item);
            _stepValue = pManager.AddIntegerParameter(stepValue, stepValue, Melvofen_DescriptionTemplate.RunSimulation_stepValue, GH_ParamAccess.item, kSetting_SimStepValue);

            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// Defines the type, nickname, name, and description of each output parameter.
        /// This method is called automatically by the Grasshopper framework when setting up the component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _vizlist = pManager.AddGenericParameter(Melvofen_DescriptionTemplate.vizlist, Melvofen_DescriptionTemplate.vizlist, Melvofen_DescriptionTemplate.RunSimulation_vizlist, GH_ParamAccess.item);
            _status = pManager.AddTextParameter(Melvofen_DescriptionTemplate.status, Melvofen_DescriptionTemplate.status, Melvofen_DescriptionTemplate.RunSimulation_status, GH_ParamAccess.item);
        }



        // ==================================================================================================== +
        // SOLVER
        /// <summary>
        /// Executes prior to the main SolveInstance method to perform setup tasks.
        /// Logs the call and refreshes the component settings, version message and units.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            SharedLogger.Log(nameof(BeforeSolveInstance), nameof(RunPhysicsSimulation));
            ActiveSettings = ComponentSettings.Physics;
            Message = GetVersion();
            statusText = GetUnits();
        }

        /// <summary>
        /// Executes after the main SolveInstance method to perform cleanup and post-processing tasks.
        /// Performs additional operations after the component has completed its solution calculations.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            SharedLogger.Log(nameof(AfterSolveInstance), nameof(RunPhysicsSimulation));
        }

        #region PREVIEW
        /// <summary>
        /// Renders wire-like preview elements in the viewport that connect geometric components.
        /// Draws the agent and destination points.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            try
            {
                args.Display.DrawPoints(__AgentPoss, PointStyle.RoundSimple, (float)ScaleValue, PrimaryColor);
                args.Display.DrawPoints(__DestinationPoss, PointStyle.RoundSimple, (float)ScaleValue, SecondaryColor);
            }
            catch (Exception ex) { SharedLogger.Log("Error In DrawViewportWires: " + ex.Message, nameof(DrawViewportWires)); }
        }

        /// <summary>
        /// Renders 3D mesh preview elements in the viewport that correspond to component output data.
        /// True 3D representation of component outputs in the viewport for visual analysis and verification.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);

            if (!_Model.IsEnabled) return;
            if (!FirstToggleDefault) return;


            // Draw cells
            foreach (var cell in _Model.GroundCells.Values)
            {
                try
                {
                    Mesh mesh = cell._MeshCell;
                    if (mesh == null || !mesh.IsValid)
                    { continue; }

                    args.Display.DrawMeshFalseColors(mesh);
                }
                catch { }
            }

            DisplayMaterial wallsMaterial = new DisplayMaterial(PrimaryColor);
            DisplayMaterial agentsMaterial = new DisplayMaterial(SecondaryColor);

            foreach (var go in _ActiveAgentInstances)
            {
                try
                {
                    if (go.Character.IsActive == false || go._History._ActiveTime == 0) continue;
                    if (go.Character._Geometry.Count == 0) continue;
                    GeometryBase geo = go.Character._Geometry[go._History._ActiveTime % go.Character._Geometry.Count];
                    if (geo == null || !geo.IsValid)
                    { continue; }

                    DisplayMaterial gomaterial = go._State._CurrentStatus == Melvofen_Physics_AgentBehaviourStatus.Walking ? wallsMaterial : agentsMaterial;
                    switch (geo)
                    {
                        case Mesh m: args.Display.DrawMeshShaded(m, gomaterial); break;
                        case Brep b: args.Display.DrawBrepShaded(b, gomaterial); break;
                        case SubD s: args.Display.DrawSubDShaded(s, gomaterial); break;
                        default: break;
                    }
                }
                catch (Exception ex) { SharedLogger.Log("Error In DrawViewportMeshes: " + ex.Message, nameof(DrawViewportMeshes)); }
            }
        }

        /// <summary>
        /// Gets the clipping box that defines the 3D region for preview rendering.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get {
                if (!_Model.IsEnabled)
                { return BoundingBox.Empty;}
                BoundingBox box = _Model._Environment._Boundary.GetBoundingBox(false);
                Vector3d diagonal = box.Diagonal;
                box.Inflate(diagonal.Length * 4);
                return box; }
        }
        #endregion




        // ==================================================================================================== +
        // EVENTS AND METHODS
        // e.g. UI Interaction

        #region USER INTERFACE
        /// <summary>
        /// Gets a collection of keywords associated with this component for improved searchability.
        /// </summary>
        public override IEnumerable<string> Keywords => new string[] 
        {
            "Simulation",
            "Pedestrian",
        };

        /// <summary>
        /// Gets the icon representing the component displayed in the Grasshopper toolbar and canvas.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage39;
        #endregion



        #region RESET
        /// <summary>
        /// Resets all simulation-related data structures and buffers to their initial states
        /// and disposes the cached display bitmaps.
        /// </summary>
        private void ResetSimulationBuffer()
        {
            __AgentPoss.Clear();
            __DestinationPoss.Clear();
            _ArrivedAgentInstances.Clear();
            _DestinationPointCache.Clear();
            _ActiveAgentInstances.Clear();
            _AgentPool.Clear();

            _Model = new();
            _ToggleSimulation = true;
            _SimulationBuffer.Clear();
            _SimulationData = new();
            _Initialized = true;
            IsAutoRun = true;
            UpdateCounter = 0;

            foreach (var bitmap in Parameters.DisplayBitmaps)
            {
                bitmap?.Dispose();
            }
            Parameters.DisplayBitmaps.Clear();
        }


        /// <summary>
        /// Saves the component's state to storage
        /// </summary>
        /// <param name="writer">The writer interface for storing component state</param>
        /// <returns>True if the component state is successfully written</returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // USER INTERFACE
            writer.SetInt32("___FrameIndex", Parameters.FrameIndex);
            writer.SetString("TEXT_START", Parameters.OpenCommentWindow);
            writer.SetString("TEXT_STOP", Parameters.CloseCommentWindow);
            writer.SetInt32("_Version", Parameters.Version);
            writer.SetDrawingColor("DRAW_DESTINATION_COL", SecondaryColor);
            writer.SetDrawingColor("DRAW_PRIMARY_COL", PrimaryColor);
            writer.SetBoolean("DRAW_A", SecondToggleDefault);
            writer.SetBoolean("VIEW_LOG", isPaused);
            writer.SetDouble("DRAW_DISPLAYSIZE", ScaleValue);
            writer.SetInt32("CELL_MESH_RESOLUTION", FirstCount);
            writer.SetInt32("SECOND_COUNT", SecondCount);
            writer.SetBoolean("DRAW_PREVIEW", FirstToggleDefault);


            // DISPLAY COLOR LIBRARY
            writer.SetInt32("COL_LIBR_A_COUNTER", GradientColors.Count);
            for (int i = 0; i < GradientColors.Count; i++)
            {
                writer.SetDrawingColor($"COL_LIBR_A_COUNTER_a{i}", UiTheme.ToSystemColor(GradientColors[i]));
            }


            return base.Write(writer);
        }


        /// <summary>
        /// Loads and verifies the component's state from storage
        /// </summary>
        /// <param name="reader">The reader interface for accessing stored component state</param>
        /// <returns>True if the component state is successfully loaded and verified, 
        /// false otherwise</returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // USER INTERFACE
            reader.TryGetInt32("___FrameIndex", ref Parameters.FrameIndex);
            reader.TryGetString($"TEXT_START", ref Parameters.OpenCommentWindow);
            reader.TryGetString($"TEXT_STOP", ref Parameters.CloseCommentWindow);
            reader.TryGetInt32($"_Version", ref Parameters.Version);
            reader.TryGetDrawingColor($"DRAW_DESTINATION_COL", ref SecondaryColor);
            reader.TryGetDrawingColor("DRAW_PRIMARY_COL", ref PrimaryColor);
            reader.TryGetBoolean($"DRAW_A", ref SecondToggleDefault);
            reader.TryGetBoolean($"VIEW_LOG", ref isPaused);
            reader.TryGetDouble($"DRAW_DISPLAYSIZE", ref ScaleValue);
            reader.TryGetInt32($"CELL_MESH_RESOLUTION", ref FirstCount);
            reader.TryGetInt32("SECOND_COUNT", ref SecondCount);
            reader.TryGetBoolean($"DRAW_PREVIEW", ref FirstToggleDefault);


            // DISPLAY COLOR LIBRARY
            List<Color> _DisplayColors = new();
            int count = 0;
            reader.TryGetInt32("COL_LIBR_A_COUNTER", ref count);
            for (int i = 0; i < count; i++)
            {
                System.Drawing.Color col = System.Drawing.Color.White;
                if (reader.TryGetDrawingColor($"COL_LIBR_A_COUNTER_a{i}", ref col)) { _DisplayColors.Add(UiTheme.ToEtoColor(col)); }
            }
            GradientColors = _DisplayColors;


            return base.Read(reader);
        }




        /// <summary>
        /// Schedules a reset of the simulation on the active Grasshopper document.
        /// </summary>
        private void ResetModelParameters()
        {
            GH_Document doc = OnPingDocument();
            if (doc != null)
            {
                doc.ScheduleSolution(5, OnScheduledReset);
            }
        }


        /// <summary>
        /// Toggles the pause state, resets the simulation buffers and expires the solution.
        /// </summary>
        private void OnScheduledReset(GH_Document doc)
        {
            isPaused = !isPaused;
            ResetSimulationBuffer();
            ExpireSolution(false);
        }


        /// <summary>
        /// Expires the solution when scheduled by the document.
        /// </summary>
        private void OnScheduledExpire(GH_Document doc)
        {
            ExpireSolution(false);
        }



        /// <summary>
        /// Opens and initializes the simulation settings window for component customization
        /// </summary>
        private void OpenSimulationSettings()
        {
            Form sW = FormsUi.CreateWindow("Simulation Settings", 500, 500);
            Label CellDispCol = FormsUi.CreateLabel("Color of Cells");
            ColorPicker _WallDispCol_CP = FormsUi.CreateColorPicker(PrimaryColor);
            ColorPicker _AgentDispCol_CP = FormsUi.CreateColorPicker(SecondaryColor);
            Label AgentDispCol = FormsUi.CreateLabel("Color of Agents");
            Label size = FormsUi.CreateLabel("Size");
            NumericStepper size_NS = FormsUi.CreateNumericStepper(ScaleValue, 1);

            _WallDispCol_CP.ValueChanged += (s, e) => { PrimaryColor = UiTheme.ToSystemColor(_WallDispCol_CP.Value); };
            _AgentDispCol_CP.ValueChanged += (s, e) => { SecondaryColor = UiTheme.ToSystemColor(_AgentDispCol_CP.Value); };
            size_NS.ValueChanged += (s, e) => { ScaleValue = (float)size_NS.Value; RhinoDoc.ActiveDoc.Views.Redraw(); };

            TableLayout Layout = new()
            {
                Padding = new Padding(10),
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell() { ScaleWidth = true }, new TableCell(CellDispCol), _WallDispCol_CP, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell() { ScaleWidth = true }, new TableCell(AgentDispCol), _AgentDispCol_CP, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell() { ScaleWidth = true }, new TableCell(size), size_NS, new TableCell() { ScaleWidth = true })
                }
            };

            TableLayout outerLayout = new()
            {
                Padding = new Padding(10),
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(new TableCell() { ScaleWidth = true }, new TableCell(FormsUi.CreateGroupBox("Display", Layout)), new TableCell() { ScaleWidth = true })
                }
            };

            sW.Content = outerLayout;

            if (!FormsUi.IsWindowClosed)
            {
                sW.Show();
                FormsUi.IsWindowClosed = true;
            }
        }



        #endregion
    }
}
