/*
 * Grasshopper component that, while running, advances a cloned network simulation by one iteration
 * per solve. It hands EndSimulationStep a callback that expires the component so that the next
 * iteration can run. The toggle and stop actions wired into the attributes do not change state
 * directly. Instead they schedule a document solution whose callback flips or clears IsRunning,
 * resets all working state and restarts the controller. SolveInstance keeps the clone, the agent
 * lists and the point lists as state shared across solves, and the viewport overrides draw those
 * same lists as points, coloured curves and shaded agent geometry. Write and Read persist display
 * and capture settings with the document.
 */
using GH_IO.Serialization;
using g = Grasshopper.Kernel;
using BellaNex.Domain.Network;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Components.Network
{
    /// <summary>
    /// Simulate
    /// </summary>
    public partial class RunNetworkSimulation : Melvofen_ComponentTemplate
    {
        #region usefull for grasshopper
        /// <summary>
        /// The attributes get two labels, each with a matching action (ScheduleToggle wrapped in a
        /// lambda to fit the Action list, and OpenMelvofenSettings), plus the play, pause, step and
        /// stop handlers.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new SimulationComponentAttributes( this, new List<string> { DisplayText, StringLookup.Get("", 57759) },
                                                                        new List<Action> { ()=>{ ScheduleToggle();  }, OpenMelvofenSettings },
                                                                        PlaySimulation, PauseSimulation, StepSimulation, ScheduleStop );
        }

        /// <summary>
        /// Scalar settings are stored first, then the gradient as a count followed by one colour
        /// per index under a shared key prefix plus the index, so Read can rebuild the list in
        /// order.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDrawingColor(StringLookup.Get("", 59312), FirstPickerColor);
            writer.SetDrawingColor(StringLookup.Get("", 60157), SecondPickerColor);
            writer.SetInt32(StringLookup.Get("", 59763), FirstIntValue);
            writer.SetInt32(StringLookup.Get("", 60694), MaximumIndex);
            writer.SetDouble(StringLookup.Get("", 60797), DoubleValue);
            writer.SetBoolean(StringLookup.Get("", 58157), SecondToggleOn);
            writer.SetBoolean(StringLookup.Get("", 61439), FirstToggleOn);
            writer.SetBoolean(StringLookup.Get("", 59081), IsRunning);
            writer.SetInt32(StringLookup.Get("", 61411), Cache.DelayDivisor);
            writer.SetInt32(StringLookup.Get("", 62074), Cache.CaptureInterval);
            writer.SetInt32(StringLookup.Get("", 60656), Cache.CaptureHeight);
            writer.SetInt32(StringLookup.Get("", 61764), Cache.CaptureWidth);
            writer.SetString(StringLookup.Get("", 60188), Cache.FileNamePrefix);
            writer.SetString(StringLookup.Get("", 62456), Cache.OutputFolder);
            writer.SetInt32(StringLookup.Get("", 58963), GradientColors.Count);

            for (int index = 0; index < GradientColors.Count; index++)
            {
                // The gradient holds Eto colours, so each one is converted to a System.Drawing
                // colour because the writer stores only those.
                writer.SetDrawingColor($"{StringLookup.Get("", 62504)}{index}", AppTheme.ToSystemColor(GradientColors[index]));
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // read it back the way you have written it
            var colorCount = 0;
            // Each TryGet leaves its field untouched when the key is absent, so any value missing
            // from a saved file keeps its constructor or field default.
            reader.TryGetDrawingColor(StringLookup.Get("", 58365), ref FirstPickerColor);
            reader.TryGetDrawingColor(StringLookup.Get("", 61300), ref SecondPickerColor);
            reader.TryGetInt32(StringLookup.Get("", 59737), ref FirstIntValue);
            reader.TryGetInt32(StringLookup.Get("", 58877), ref MaximumIndex);
            reader.TryGetDouble(StringLookup.Get("", 60465), ref DoubleValue);
            reader.TryGetBoolean(StringLookup.Get("", 57355), ref SecondToggleOn);
            reader.TryGetBoolean(StringLookup.Get("", 58386), ref FirstToggleOn);
            reader.TryGetBoolean(StringLookup.Get("", 59432), ref IsRunning);
            reader.TryGetInt32(StringLookup.Get("", 61569), ref Cache.DelayDivisor);
            reader.TryGetInt32(StringLookup.Get("", 60877), ref Cache.CaptureInterval);
            reader.TryGetInt32(StringLookup.Get("", 61373), ref Cache.CaptureHeight);
            reader.TryGetInt32(StringLookup.Get("", 60297), ref Cache.CaptureWidth);
            reader.TryGetString(StringLookup.Get("", 59239), ref Cache.FileNamePrefix);
            reader.TryGetString(StringLookup.Get("", 60070), ref Cache.OutputFolder);
            reader.TryGetInt32(StringLookup.Get("", 61681), ref colorCount);

            var colors = new List<Eto.Drawing.Color>();
            // Only colours that are found are added, so a missing entry shortens the list rather
            // than leaving a gap; with a count of 0 the gradient becomes empty.
            for (var index = 0; index < colorCount; index++)
            {
                var color = System.Drawing.Color.White;
                if (reader.TryGetDrawingColor($"{StringLookup.Get("", 59727)}{index}", ref color))
                {
                    colors.Add(AppTheme.ToEtoColor(color));
                }
            }

            // The gradient is replaced, not merged, so any colours set before reading are
            // discarded.
            GradientColors = colors;
            // Capture size is clamped to at least 1, so a stored width of 0 becomes 1.
            Cache.CaptureWidth = Math.Max(1, Cache.CaptureWidth);
            Cache.CaptureHeight = Math.Max(1, Cache.CaptureHeight);
            return base.Read(reader);
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                // Only a ready simulation with an environment contributes a box; otherwise
                // BoundingBox.Empty adds nothing to the preview clipping.
                if ( _simulation.IsReady && _simulation._Environment != null )
                {
                    var box = _simulation._Environment.Bounds;
                    var diagonal = box.Diagonal;
                    // The bounds grow by a tenth of the diagonal on every side; for example, a 30
                    // by 40 by 0 box has a diagonal of 50, so each face moves out by 5.
                    box.Inflate( diagonal.Length * 0.1 );
                    return box;
                }
                return BoundingBox.Empty;
            }
        }

        protected override void RegisterInputParams(g.GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads the generic input as the compiled simulation and the integer
            // (default 0) as the execution speed, which it clamps up to 1.
            _inputDataIndex = pManager.AddGenericParameter(StringLookup.Get("", 59254), StringLookup.Get("", 59254), StringLookup.Get("", 61064), g.GH_ParamAccess.item);
            _inputIntegerIndex = pManager.AddIntegerParameter(StringLookup.Get("", 62746), StringLookup.Get("", 62746), StringLookup.Get("", 57360), g.GH_ParamAccess.item, 0);
            _inputToggleIndex = pManager.AddBooleanParameter(StringLookup.Get("", 62376), StringLookup.Get("", 62376), StringLookup.Get("", 62276), g.GH_ParamAccess.item, false);

           for (int index = 0; index < pManager.ParamCount; index++)
            {
                pManager[index].WireDisplay = g.GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(g.GH_Component.GH_OutputParamManager pManager)
        {
            _outputDataIndex = pManager.AddGenericParameter(StringLookup.Get("", 59460), StringLookup.Get("", 59460), StringLookup.Get("", 59687), g.GH_ParamAccess.item);
            _outputTextIndex = pManager.AddTextParameter(StringLookup.Get("", 59600), StringLookup.Get("", 59600), StringLookup.Get("", 58835), g.GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            Log.Add(StringLookup.Get("", 59200), StringLookup.Get("", 61394));
            // ActiveState is set to Choice.Second before every solve pass, the same value the
            // constructor sets.
            ActiveState = Choice.Second;
            PrepareBeforeSolveInstance(true);
        }

        protected override void AfterSolveInstance()
        {
            Log.Add(StringLookup.Get("", 60878), StringLookup.Get("", 62505));
            base.AfterSolveInstance();
        }
        #endregion

        #region variables

        private int _inputDataIndex;
        private int _inputIntegerIndex;
        private int _inputToggleIndex;
        private int _outputDataIndex;
        private int _outputTextIndex;
        /// <summary>
        /// This holds the last input object seen; SolveInstance compares against it by reference to
        /// detect a new upstream simulation and clone it again.
        /// </summary>
        private Melvofen_Network_Simulation _previousSimulation;
        /// <summary>
        /// This is the working copy advanced each iteration, replaced either by a clone of the
        /// input or by a fresh object in ResetSimulation.
        /// </summary>
        private Melvofen_Network_Simulation _simulation = new Melvofen_Network_Simulation();
        /// <summary>
        /// This is taken from the clone's AgentsByPoint and passed to AssignFootpathAgents on every
        /// iteration.
        /// </summary>
        private Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _agentsByLocation = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>();
        private SimulationController _controller = new SimulationController();

        /// <summary>
        /// This flag makes StartController and StopController act only on a change of state, so
        /// Start and Stop are never called twice in a row.
        /// </summary>
        private bool _controllerIdle = true;

        //vars for visualization
        public List<Melvofen_Network_AgentInstance> _ActiveAgentInstances = new List<Melvofen_Network_AgentInstance>();
        /// <summary>
        /// These are the agents handed out so far; their count minus the active count is reported
        /// as arrived in the status message.
        /// </summary>
        private List<Melvofen_Network_AgentInstance> _queuedAgents = new List<Melvofen_Network_AgentInstance>();
        /// <summary>
        /// GetAgentPool fills this each iteration, and it then becomes the new active list.
        /// </summary>
        private List<Melvofen_Network_AgentInstance> _selectedAgents = new List<Melvofen_Network_AgentInstance>();
        private List<Point3d> _groupLocations = new List<Point3d>();

        private Melvofen_Network_SimulationData _simulationData = new Melvofen_Network_SimulationData();
        private List<Melvofen_Network_AgentInstance> _waitingAgents = new List<Melvofen_Network_AgentInstance>();
        /// <summary>
        /// CollectAgentLocations fills the first three buckets and the viewport draws them as
        /// points; _primaryPoints also drives the curve colouring.
        /// </summary>
        private List<Point3d> _primaryPoints = new List<Point3d>();
        private List<Point3d> _secondaryPoints = new List<Point3d>();
        private List<Point3d> _accentPoints = new List<Point3d>();
        private List<Point3d> _otherPoints = new List<Point3d>();
        private bool _groupLocationsDirty;
        private bool _agentLocationsDirty;
        #endregion

        public RunNetworkSimulation()
          : base(StringLookup.Get("", 58981), StringLookup.Get("", 58981), StringLookup.Get("", 61254), StringLookup.Get("", 57698), StringLookup.Get("", 57581))
        {
            // Both toggles start on, so the network curves are drawn by default.
            FirstToggleOn = true;
            SecondToggleOn = true;
            PerformanceBenchmark._Enabled = false;
            Cache.IsCapturing = false;
            Cache.KeepFramesForGif = false;
            Cache.SaveFrameFiles = false;
            InitializeComponentState(false, false);
            // The controller starts disabled and idle, and it first starts when ResetSimulation
            // runs from a toggle or stop callback.
            _controller.IsEnabled = false;
            ActiveState = Choice.Second;
        }
        private void ScheduleToggle()
        {
            // The 85 ms scheduled solution defers the toggle, so the change to IsRunning and the
            // reset happen between solves rather than inside the UI event.
            var document = OnPingDocument();
            if (document != null)
                document.ScheduleSolution(85, ToggleCallback);
        }
        private void StopController()
        {
            if (!_controllerIdle)
            {
                _controller.Stop();
                _controllerIdle = true;
            }
        }
        private void StartController(string caption)
        {
            // Returning early when already started keeps repeated resets from starting the
            // controller twice.
            if (_controllerIdle == false) return;

            _controller.Start(caption);
            // A start error is only logged; the controller is marked started regardless, so
            // StopController will still call Stop later.
            var error = _controller.GetLastError();
            if (!string.IsNullOrEmpty(error))
                Log.Add(string.Concat(StringLookup.Get("", 60739), error), StringLookup.Get("", 59556));
            _controllerIdle = false;
        }
        private void ResetSimulation()
        {
            // Every piece of run state is cleared and ChangeCount returns to 0, so the next
            // running solve starts at iteration 0 and clones the input again if the fresh
            // simulation reports not ready.
            Cache.DisposeFrames(true);
            _agentLocationsDirty = true;
            _groupLocationsDirty = true;
            _simulation = new Melvofen_Network_Simulation();
            _simulationData = new Melvofen_Network_SimulationData();
            _ActiveAgentInstances.Clear();
            _queuedAgents.Clear();
            _agentsByLocation.Clear();
            _selectedAgents.Clear();
            _groupLocations.Clear();
            _waitingAgents.Clear();
            _primaryPoints.Clear();
            _secondaryPoints.Clear();
            _accentPoints.Clear();
            _otherPoints.Clear();
            AutoStart = true;
            ChangeCount = 0;
            // This is also reached from StopCallback, so the controller starts here and is stopped
            // again by the next solve, which sees IsRunning false.
            StartController(StringLookup.Get("", 58704));
        }
        private void ScheduleStop()
        {
            // A stop request while not running is ignored, so no reset is scheduled.
            if (IsRunning)
            {
                var document = base.OnPingDocument();
                if (document != null)
                    document.ScheduleSolution(85, StopCallback);
            }
        }
        /// <summary>
        /// While running: takes a copy of the compiled simulation when none is ready, advances it one iteration
        /// (releasing agents at their gates, pairing and counting down socializing agents, moving walking agents
        /// along their paths, counting agents on the curves) and schedules the next iteration; outputs the
        /// simulation data and the state.
        /// </summary>
        protected override void SolveInstance(g.IGH_DataAccess DA)
        {
            Melvofen_Network_Simulation input = null;
            int executionSpeed = 0;
            // Without connected data the solve ends silently and both outputs stay unset.
            if (!DA.GetData(_inputDataIndex, ref input)) return;
            DA.GetData(_inputIntegerIndex, ref executionSpeed);

            // A null or not-ready input gives a warning and leaves both outputs unset.
            if (input == null || !input.IsReady)
            {
                AddRuntimeMessage(g.GH_RuntimeMessageLevel.Warning, "Network2 holds no compiled network simulation.");
                return;
            }

            // While stopped, the controller is stopped and the current simulation data is still
            // output alongside a stopped message.
            if (!IsRunning)
            {
                StopController();
                DA.SetData(_outputDataIndex, _simulationData);
                DA.SetData(_outputTextIndex, "Stopped. Press the run button to start the simulation.");
                return;
            }

            // Comparison is by reference, so an upstream recompute that yields a new object
            // restarts from iteration 0 even when its content is unchanged.
            if (!_simulation.IsReady || !ReferenceEquals(_previousSimulation, input))
            {
                _previousSimulation = input;
                _simulation = input.Clone();
                _agentsByLocation = _simulation.AgentsByPoint;
                // Each path curve is wrapped with 0 and Color.Empty; DrawViewportWires skips
                // empty-coloured curves until ResolveCurveColors assigns them a colour.
                _simulation._Environment.NetworkCurves = _simulation._PathNetwork._PathNetworkCurves
                    .Select(curve => new Melvofen_Network_Curve(curve, 0, Color.Empty)).ToList();
                _simulationData = new Melvofen_Network_SimulationData();
                _ActiveAgentInstances.Clear();
                _queuedAgents.Clear();
                ChangeCount = 0;
            }

            // Iterations are zero-based here, so the first step runs with 0 and Refresh below
            // receives 1.
            int iteration = ChangeCount;

            // The added flag reports whether any agent was released this step, and it feeds the
            // finish test below.
            _simulation.AssignFootpathAgents(_agentsByLocation, _queuedAgents, _ActiveAgentInstances, iteration, out bool added);
            var interactionTree = _simulation.GetAgentPool(_ActiveAgentInstances, _selectedAgents, _waitingAgents, _groupLocations);
            // The active list is rebuilt from the agents GetAgentPool selected, so agents left out
            // are no longer stepped or drawn as meshes.
            _ActiveAgentInstances.Clear();
            _ActiveAgentInstances.AddRange(_selectedAgents);

            // The steps run in this order each iteration, with point collection and curve
            // colouring last, after the locations have been updated.
            _simulation.RunSocialStep(_selectedAgents, interactionTree, _simulationData, iteration);
            _simulation.RunParallelBatches(_selectedAgents, iteration);
            _simulation.UpdateAgentLocations(_selectedAgents);
            _simulation.CollectAgentLocations(_selectedAgents, _primaryPoints, _secondaryPoints, _accentPoints);
            // The distance range ends are truncated to int, so a range of 2.5 to 10.9 is passed as
            // 2 and 10.
            _simulation.ResolveCurveColors(_simulation._Environment.NetworkCurves, _primaryPoints, GradientColors,
                (int)_simulation._SimulationDefaults.DistanceRange.T0, (int)_simulation._SimulationDefaults.DistanceRange.T1);
            _simulationData.Refresh(_queuedAgents, _ActiveAgentInstances, iteration + 1);

            // ChangeCount counts completed iterations and is the value used for the capture
            // request and the messages.
            ChangeCount += 1;
            Cache.RequestCapture(ChangeCount);

            // The run finishes only when this step released no agent and none remain active; an
            // empty queue with 3 agents still walking keeps it running.
            bool finished = !added && _ActiveAgentInstances.Count == 0;
            if (finished)
                StopController();
            // A speed of 0 is passed as 1, and EndSimulationStep's result picks the message; in
            // the running message, 40 queued and 15 active agents report 25 arrived.
            string message = EndSimulationStep(finished, ChangeCount, Math.Max(1, executionSpeed), ExpireCallback)
                ? $"Finished after {ChangeCount} iterations: {_queuedAgents.Count} agents reached their last target."
                : $"Iteration {ChangeCount}: {_primaryPoints.Count} walking, {_secondaryPoints.Count} socializing, {_accentPoints.Count} at a target, {_queuedAgents.Count - _ActiveAgentInstances.Count} arrived.";

            DA.SetData(_outputDataIndex, _simulationData);
            DA.SetData(_outputTextIndex, message);
        }

        private void ExpireCallback ( g.GH_Document document )
        {
            // ExpireSolution(false) marks the component expired without starting a solution
            // itself.
            ExpireSolution(false);
        }
        private void ToggleCallback ( g.GH_Document document )
        {
            // The callback flips the run state and resets in both directions, so toggling on
            // starts from iteration 0 and toggling off clears the results.
            IsRunning = !IsRunning;
            ResetSimulation();
            AttachContext(DashboardView.Active);
            ExpireSolution(false);
        }
        private void StopCallback ( g.GH_Document document )
        {
            // This forces the stopped state, clears all results through the reset and attaches the
            // Idle dashboard context.
            IsRunning = false;
            ResetSimulation();
            AttachContext(DashboardView.Idle);
            ExpireSolution(false);
        }
        public override void DrawViewportWires( g.IGH_PreviewArgs args )
        {

            base.DrawViewportWires( args );
            // Points are drawn before the toggle check, so agent points show even when
            // FirstToggleOn is off; the toggle gates only the curves, and DoubleValue sets the
            // point size.
            args.Display.DrawPoints(_primaryPoints, Rhino.Display.PointStyle.Simple, (float)DoubleValue, FirstPickerColor );
            args.Display.DrawPoints(_secondaryPoints, Rhino.Display.PointStyle.Simple, (float)DoubleValue, SecondPickerColor);
            args.Display.DrawPoints(_accentPoints, Rhino.Display.PointStyle.Simple, (float)DoubleValue, AccentColor);
            if (FirstToggleOn == false)
                return;

            if (_simulation == null || _simulation._Environment == null || _simulation._Environment.NetworkCurves == null || _simulation._Environment.NetworkCurves.Count <= 0)
            {
                return;
            }
            // The loop works on an array copy, so changes to the curve list during drawing do not
            // disturb it.
            var curves = _simulation._Environment.NetworkCurves.ToArray();
            for (var index = 0; index < curves.Length; index++)
            {
                var curve = curves[index];
                try
                {
                    if (curve.Geometry == null)
                        continue;
                    if (curve.Geometry.IsValid == false)
                        continue;
                    // Curves still holding the Color.Empty assigned at cloning are skipped.
                    if (curve.Color.IsEmpty == true)
                        continue;
                    args.Display.DrawCurve(curve.Geometry, curve.Color, 4);
                }
                catch
                {
                    // A failing curve is skipped silently so that the remaining curves still draw.
                    continue;
                }
            }
        }

        public override void DrawViewportMeshes ( g.IGH_PreviewArgs args )
        {
            base.DrawViewportMeshes( args );
            // Nothing is shaded until a simulation is ready.
            if (_simulation.IsReady == false)
            {
                return;
            }

            // The two materials are built once per redraw and shared by all agents.
            var firstMaterial = new Rhino.Display.DisplayMaterial(FirstPickerColor);
            var secondMaterial = new Rhino.Display.DisplayMaterial(SecondPickerColor);
            var agents = _ActiveAgentInstances.ToArray();
            for (var index = 0; index < agents.Length; index++)
            {
                var agent = agents[index];
                try
                {
                    // Agents that are disabled or have an active time of 0 are skipped.
                    if (!agent.Character.IsEnabled || agent._History._ActiveTime == 0) continue;
                    if (agent.Character._Geometry.Count == 0) continue;
                    // The shape cycles with active time; for example, with 3 geometries and an
                    // active time of 7 the index is 7 % 3 = 1.
                    var geometry = agent.Character._Geometry[agent._History._ActiveTime % agent.Character._Geometry.Count];
                    if (geometry == null || !geometry.IsValid) continue;
                    // Agents in status C use the first picker colour, and all others use the
                    // second.
                    var material = agent._State._CurrentStatus == AgentStatus.C ? firstMaterial : secondMaterial;

                    // Only meshes, Breps and SubDs are shaded; any other geometry type matches no
                    // case and is not drawn.
                    switch (geometry)
                    {
                        case Mesh mesh: args.Display.DrawMeshShaded( mesh, material ); break;
                        case Brep brep: args.Display.DrawBrepShaded( brep, material ); break;
                        case SubD subD: args.Display.DrawSubDShaded( subD, material ); break;
                    }
                }
                catch (Exception exception)
                {
                    // A failing agent is logged and skipped, so the remaining agents still draw.
                    Log.Add(string.Concat(StringLookup.Get("", 62986), exception.Message), StringLookup.Get("", 58966));
                }
            }
        }

        public override IEnumerable<string> Keywords
        {
            get
            {
                return new string[] { StringLookup.Get( "", 61153 ), StringLookup.Get( "", 59564 ) };
            }
        }

        public override g.GH_Exposure Exposure
        {
            get { return g.GH_Exposure.primary; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ResourceImage30; }
        }

        public override System.Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved documents by this id, so it has to
            // stay the same.
            get { return new System.Guid( StringLookup.Get( "", 58062 ) ); }
        }
    }
}
