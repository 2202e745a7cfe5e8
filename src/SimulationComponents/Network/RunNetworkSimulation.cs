/*
 * Defines a Grasshopper component that takes a network environment and two simulation options. It
 * saves its display settings in the document file and draws the current state of the simulation in
 * Rhino viewports. The constructor and Read change static settings on Melvofen_ComponentTemplate
 * and Melvofen_Network_SimulationDefaults, so they affect every instance of the component. The
 * preview methods only read the simulation object, the active agent list and the point lists. The
 * right-click settings action schedules a solution whose callback flips point-ID display, rebuilds
 * all simulation state through ResetComponent, and expires the component so it recomputes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.Display;

using BellaNex.Templates;
using BellaNex.DefaultParameters;
using BellaNex.Constructors.Network;
using BellaNex.CustomObjectClasses;

namespace BellaNex.SimulationComponents.Network
{
    public class RunNetworkSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Input and output indices are captured at registration, so later code can look parameters
        /// up by position even if the registration order changes.
        /// </summary>
        private int index_NetworkEnvironment;
        private int index_simulateThreaded;
        private int index_simulationSpeed;
        
        private int index_Message;
        private int index_LogData;

        /// <summary>
        /// Replaced with a fresh instance by ResetComponent, and read by ClippingBox and both
        /// preview methods through _IsInitialized and _Environment.
        /// </summary>
        private Melvofen_Network_Simulation _Simulation = new();

        /// <summary>
        /// Point3d keys compare coordinates exactly, so two points that differ only by
        /// floating-point noise become separate entries.
        /// </summary>
        private Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _Dictionary_CurrentAgentInstances = new();
        /// <summary>
        /// No initializer here, unlike the other collections, and DrawViewportMeshes iterates it
        /// whenever the simulation reports itself initialized.
        /// </summary>
        public List<Melvofen_Network_AgentInstance> _ActiveAgentInstances;

        private List<Melvofen_Network_AgentInstance> _AgentInstances = new();
        private List<Point3d> _WaitingApotheke = new();

        private Melvofen_Network_SimulationData _Data = new();
        private List<Melvofen_Network_AgentInstance> _AgentInstancesToRemove = new();

        /// <summary>
        /// These point lists are drawn on every wire preview whatever the toggle state, each list
        /// in its own display color.
        /// </summary>
        private List<Point3d> _Observers = new();
        private List<Point3d> _Receivers = new();
        private List<Point3d> _Properties = new();
        private List<Point3d> _Configuration = new();

        /// <summary>
        /// Both flags start false and are set true only by ResetComponent.
        /// </summary>
        private bool _Start_Run = false;
        private bool _Start_Triggered = false;

        /// <summary>
        /// Initializes a new instance of the RunNetworkSimulation class.
        /// </summary>
        public RunNetworkSimulation()
          : base(name: "Run Network Simulation", nickname: "Run Network Simulation",
                 description: "Simulates agent behavior in a network environment", category: "Melvofen", subCategory: "2_Simulation")
        {
            // The three analysis overlays live on shared static defaults, so constructing any
            // instance hides them for all instances.
            DefaultParameters.Melvofen_Network_SimulationDefaults._ShowAnalysisContour = false;
            DefaultParameters.Melvofen_Network_SimulationDefaults._ShowAnalysisRectangles = false;
            DefaultParameters.Melvofen_Network_SimulationDefaults._ShowAnalysisMesh = false;

            Melvofen_ComponentTemplate.CurrentState = Melvofen_ComponentTemplate.ComponentState.Idle;

            // The shared log is pointed at the newest component, and verbose output and auto-flush
            // are turned off.
            Melvofen_ComponentTemplate.Log._Component = this;
            Melvofen_ComponentTemplate.Log._Verbose = false;
            Melvofen_ComponentTemplate.Log._AutoFlush = false;

            Melvofen_ComponentTemplate.Profiler._Enabled = false;

            Melvofen_ComponentTemplate.ShowToggles = true;
            Melvofen_ComponentTemplate.GradientTriggerMethodEnabled = true;

            // Units are read here and read again before every solution in BeforeSolveInstance, so
            // a change to the document units takes effect on the next solve.
            unitSystem = GetUnits();
        }

        /// <summary>
        /// The two label strings and the two actions are paired by position, so the first label
        /// runs HandleRightClickSettingsMenu and the second runs OpenMelvofenSettings.
        /// </summary>
        public override void CreateAttributes() { m_attributes = new CustomComponentAttributes(this, 
            new List<string>() { _MelvofenSetting, "Open " + _MelvofenSetting }, new List<Action>() { HandleRightClickSettingsMenu, OpenMelvofenSettings },
            PlaySimulation, PauseSimulation, StepSimulation);}

        /// <summary>
        /// Each key written here is read back under the same name in Read, so renaming a key on one
        /// side loses that setting in saved files.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetDrawingColor("displayColorCurve_analysisOutput",this.displayColorCurve_analysisOutput);
            writer.SetDrawingColor("displayColorCurve_containerSource",this.displayColorCurve_containerSource);

            writer.SetInt32("_MaterialIndex",this._MaterialIndex);
            
            writer.SetDouble("_DisplayPointRadius",this._DisplayPointRadius);
            
            // These values come from static defaults, so every instance saves whatever the shared
            // value is at save time.
            writer.SetString("ContourAnalysisMesh", DefaultParameters.Melvofen_Network_SimulationDefaults._IdentifierMeshAnalysisContour);
            writer.SetString("ContourRectangles", DefaultParameters.Melvofen_Network_SimulationDefaults._IdentifierAnalysisRectangles);

            writer.SetBoolean("_DisplayPointIDs", _DisplayPointIDs);
            writer.SetBoolean("_GradientTriggerMethodEnabled",Melvofen_ComponentTemplate.GradientTriggerMethodEnabled);
            writer.SetBoolean("_ShowToggles",Melvofen_ComponentTemplate.ShowToggles);

            writer.SetInt32("_GradientColorTriggerWidth",this._GradientColorTriggerWidth);

            writer.SetInt32("_ContourCount", DefaultParameters.Melvofen_Network_SimulationDefaults._ContourCount);
            writer.SetInt32("_ContourResolution", DefaultParameters.Melvofen_Network_SimulationDefaults._ContourResolution);

            // The colors are stored as a count followed by indexed keys
            // "displayColorCollection_0", "_1" and so on, because the writer has no list type for
            // colors.
            writer.SetInt32("displayColorCollection.Count", this.displayColorCollection.Count);

            for (int i = 0; i < this.displayColorCollection.Count; i++)
            {
                // Eto colors are converted to System.Drawing colors because the writer only stores
                // the latter.
                writer.SetDrawingColor("displayColorCollection_" + i.ToString(), BellaNex.CustomObjectClasses.Melvofen_Conversion.ConvertToDrawingColor(this.displayColorCollection[i]));
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Each TryGet leaves the current field value unchanged when a key is absent, so files
            // saved without a key keep the constructor or field defaults.
            reader.TryGetDrawingColor("displayColorCurve_analysisOutput", ref this.displayColorCurve_analysisOutput);
            reader.TryGetDrawingColor("displayColorCurve_containerSource", ref this.displayColorCurve_containerSource);

            reader.TryGetInt32("_MaterialIndex", ref this._MaterialIndex);
            
            reader.TryGetDouble("_DisplayPointRadius", ref this._DisplayPointRadius);
            
            // Reading by ref into the static defaults means that loading one file changes these
            // values for every component in the session.
            reader.TryGetString("ContourAnalysisMesh", ref DefaultParameters.Melvofen_Network_SimulationDefaults._IdentifierMeshAnalysisContour);
            reader.TryGetString("ContourRectangles", ref DefaultParameters.Melvofen_Network_SimulationDefaults._IdentifierAnalysisRectangles);

            reader.TryGetBoolean("_DisplayPointIDs", ref _DisplayPointIDs);
            reader.TryGetBoolean("_GradientTriggerMethodEnabled", ref Melvofen_ComponentTemplate.GradientTriggerMethodEnabled);
            reader.TryGetBoolean("_ShowToggles", ref Melvofen_ComponentTemplate.ShowToggles);

            reader.TryGetInt32("_GradientColorTriggerWidth", ref this._GradientColorTriggerWidth);

            reader.TryGetInt32("_ContourCount", ref DefaultParameters.Melvofen_Network_SimulationDefaults._ContourCount);
            reader.TryGetInt32("_ContourResolution", ref DefaultParameters.Melvofen_Network_SimulationDefaults._ContourResolution);

            int colorCount = 0;
            // When the count key is missing, colorCount stays 0 and displayColorCollection becomes
            // an empty list.
            reader.TryGetInt32("displayColorCollection.Count", ref colorCount);

            List<Eto.Drawing.Color> Colors = new List<Eto.Drawing.Color>();
 
            for (int i = 0; i < colorCount; i++)
            {
                System.Drawing.Color color = System.Drawing.Color.White;

                // An index that is missing from the file is skipped rather than filled, so later
                // colors shift down. For example, a count of 3 with index 1 absent yields a list
                // of two colors, the saved index 2 ending up at index 1.
                if (reader.TryGetDrawingColor("displayColorCollection_" + i.ToString(), ref color))
                { }

                else
                {
                    continue;
                }

                Colors.Add(BellaNex.CustomObjectClasses.Melvofen_Conversion.ConvertToEtoColor(color));
            }

            // The collection is replaced outright, so colors the component held before the read
            // are discarded.
            this.displayColorCollection = Colors;

            return base.Read(reader);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.ai; } }

        public override IEnumerable<string> Keywords => new string[] { "Network", "Simulation" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override BoundingBox ClippingBox
        {
            get
            {
                if (_Simulation._IsInitialized)
                {
                    //This naively calculates a clippingbox based on the environment
                    BoundingBox clippingBox = _Simulation._Environment._BoundingBox;
                    // Each side is pushed out by half the diagonal length. For example, a box from
                    // 0 to 10 on X with zero height and depth has a diagonal of 10, so it grows to
                    // -5..15 on X and -5..5 on Y and Z.
                    clippingBox.Inflate(clippingBox.Diagonal.Length * 0.5);

                    return clippingBox;
                }
                else
                {
                    // An empty box lets Grasshopper ignore this component when it computes the
                    // viewport clipping range.
                    return BoundingBox.Empty;
                }
            }
        }

        /// <summary>
        /// Used to set up the components input parameters and their properties.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            index_NetworkEnvironment = pManager.AddGenericParameter("Network2", "Network2", "Inputs the network environment.", GH_ParamAccess.item);

            // Defaults are false for threaded execution and 0 for speed, which the description
            // calls real time.
            index_simulateThreaded = pManager.AddBooleanParameter("_ThreadedSimulation", "_ThreadedSimulation", "MelvofenThreadedSimulation [False]", GH_ParamAccess.item, false);
            index_simulationSpeed = pManager.AddIntegerParameter("_ExecutionSpeed", "_ExecutionSpeed", "Control simulation speed [0 = Real time]", GH_ParamAccess.item, 0);

            // Only covers the parameters registered above, so inputs added later keep their
            // default wire style.
            for (int i = 0; i < pManager.ParamCount; i++)
            { pManager[i].WireDisplay = GH_ParamWireDisplay.faint; }
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            index_Message = pManager.AddTextParameter("Message", "Message", "Simulation State", GH_ParamAccess.item);
            index_LogData = pManager.AddGenericParameter("Log_Agents", "Log_Agents", "Simulation Data", GH_ParamAccess.item);
        }
        #region Solve Instance

        protected override void BeforeSolveInstance()
        {
            // The component's message bar shows the version text and is refreshed on each solve.
            Message = GetVersion();

            unitSystem = GetUnits();

            // The shared state is reset to Idle at the start of every solution, whatever it was
            // left at before.
            Melvofen_ComponentTemplate.CurrentState = Melvofen_ComponentTemplate.ComponentState.Idle;

            BellaNex.Templates.Melvofen_ComponentTemplate.Log.Add("Solution started", "BeforeSolveInstance");
        }

        protected override void AfterSolveInstance()
        {
            BellaNex.Templates.Melvofen_ComponentTemplate.Log.Add("Solution finished", "AfterSolveInstance");

            base.AfterSolveInstance();
        }
        #endregion

        #region Viewport Drawings
        //This method overrides the base drawwire method and is called when the preview is called for the wires of a component
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Curves are drawn only when ShowToggles is true; this inverted flag is tested further
            // down.
            bool isCurveVisualizationHidden = Melvofen_ComponentTemplate.ShowToggles == false;

            //Draw the particle points
            args.Display.DrawPoints(this._Observers, PointStyle.RoundControlPoint, (float)this._DisplayPointRadius, displayColorCurve_analysisOutput);
            args.Display.DrawPoints(this._Receivers, PointStyle.RoundControlPoint, (float)this._DisplayPointRadius, displayColorCurve_containerSource);
            args.Display.DrawPoints(this._Properties, PointStyle.RoundControlPoint, (float)this._DisplayPointRadius, displayColorPush_Properties);

            // The base call comes after the custom points so that the component's standard wire
            // preview also appears.
            base.DrawViewportWires(args);

            if (isCurveVisualizationHidden == false)
            {
                // Each level is checked for null separately, so a partly built environment draws
                // nothing instead of throwing.
                if (_Simulation != null)
                {
                    if (_Simulation._Environment != null)
                    {
                        if (_Simulation._Environment._NetworkAxis != null)
                        {
                            if (_Simulation._Environment._NetworkAxis.Count > 0)
                            {
                                //Draw all curves of the environment mesh to give feedback to the user 
                                foreach (Melvofen_Network_Curve curve in _Simulation._Environment._NetworkAxis)
                                {
                                    try
                                    {
                                        // Curves that are null, invalid or have an empty color are
                                        // skipped, and any exception is swallowed per curve, so
                                        // one bad curve never stops the rest from drawing.
                                        if (curve._Curve == null) { continue; }
                                        if (!curve._Curve.IsValid) { continue; }
                                        if (curve._Color.IsEmpty) { continue; }

                                        // Curves are drawn with a line thickness of 2.
                                        args.Display.DrawCurve(curve._Curve, curve._Color, 2);

                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //This method overrides the base drawmesh method and is called when the preview is called for the meshes of a component
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);

            // Agents are drawn only after the simulation reports that it has been initialized.
            bool isAgentVisualizationHidden = _Simulation._IsInitialized == false;

            if(isAgentVisualizationHidden)
            { return; }

            //Draw all agent instances
            Rhino.Display.DisplayMaterial mat = new Rhino.Display.DisplayMaterial(displayColorCurve_containerSource);
            // Agents whose status is "AnalysisIsRunning" use this material, built from the
            // analysis-output color; all others use the container-source color.
            Rhino.Display.DisplayMaterial matAx = new Rhino.Display.DisplayMaterial(displayColorCurve_analysisOutput);

            foreach (Melvofen_Network_AgentInstance agent in _ActiveAgentInstances)
            {
                try
                {
                    if (agent._Agent._IsSpawned == false)
                    { continue; }

                    // An active time of 0 means the agent has not yet advanced, so it is not
                    // drawn.
                    if (agent._History._ActiveTime == 0)
                    { continue; }

                    // This empty-list check also guards the modulo below against division by zero.
                    if (agent._Agent._Geometry.Count == 0)
                    { continue; }

                    // The geometry list is cycled by active time. For example, with 3 shapes and
                    // an active time of 7, 7 % 3 = 1 selects the second shape.
                    GeometryBase geometry = agent._Agent._Geometry[agent._History._ActiveTime % agent._Agent._Geometry.Count];

                    if (geometry == null)
                    { continue; }

                    if (!geometry.IsValid)
                    { continue; }

                    Rhino.Display.DisplayMaterial material = agent._State._CurrentStatus == "AnalysisIsRunning" ? matAx : mat;

                    GeometryBase geo = geometry as GeometryBase;

                    // Only meshes, Breps and SubDs are drawn shaded; any other geometry type
                    // passes silently.
                    switch (geo)
                    {
                        case Mesh mesh: args.Display.DrawMeshShaded(mesh, material); break;
                        case Brep brep: args.Display.DrawBrepShaded(brep, material); break;
                        case SubD subd: args.Display.DrawSubDShaded(subd, material); break;
                        default: break;
                    }
                }
                catch (Exception e)
                {
                    // A failing agent is logged and skipped, so the remaining agents still draw in
                    // this frame.
                    BellaNex.Templates.Melvofen_ComponentTemplate.Log.Add("Error: " + e.Message, "Agent Distarction (Loop)");
                    continue;
                }
            }
        }
        #endregion

        public override Guid ComponentGuid => new Guid("{2E05F010-1A65-46B3-AD08-E69EFE30C8AB}");

        #region GH_DocumentObject.Menu_AppendItem
        private void HandleRightClickSettingsMenu()
        {
            // OnPingDocument gives null when the component is not in a document, and then the menu
            // action does nothing.
            GH_Document myDocument = OnPingDocument();

            if (myDocument != null)
            {
                // The work is deferred to a solution scheduled 100 ms later, so the state is not
                // changed during the menu callback itself.
                myDocument.ScheduleSolution(100, ScheduleHandleRightClickSettingsMenu);
            }
        }

        /// <summary>
        /// Expires this component without starting a solution of its own, in the shape
        /// ScheduleSolution expects for a callback.
        /// </summary>
        void ScheduleSolve(GH_Document document)
        {
            this.ExpireSolution(false);
        }

        void ScheduleHandleRightClickSettingsMenu(GH_Document document)
        {
            // Point-ID display is toggled, and then the whole simulation state is rebuilt.
            _DisplayPointIDs = !_DisplayPointIDs;

            ResetComponent();

            // Passing false marks the component expired without starting a new solution; the
            // solution already scheduled will recompute it.
            this.ExpireSolution(false);
        }
        #endregion

        private void ResetComponent()
        {
            // New simulation and data objects replace the old ones instead of being cleared, so
            // references still held elsewhere keep the old state.
            _Simulation = new Melvofen_Network_Simulation();
            _Data = new Melvofen_Network_SimulationData();

            _ActiveAgentInstances.Clear();

            _Dictionary_CurrentAgentInstances.Clear();
            _AgentInstances.Clear();

            _WaitingApotheke.Clear();

            _Observers.Clear();
            _Receivers.Clear();
            _Properties.Clear();
            _Configuration.Clear();

            _AgentInstancesToRemove.Clear();

            // The execution time is zeroed and the spawn queue re-enabled, so timing and spawning
            // restart from the beginning.
            m_executionTime_AgentSimulation = 0;
            IsSpawnQueueActive = true;

            // Both start flags are set true, marking that a fresh run was requested by this reset.
            _Start_Run = true;
            _Start_Triggered = true;
        }
    }
}
