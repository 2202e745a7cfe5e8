/*
 * Runs a compiled physics simulation step by step inside a Grasshopper component and shows and
 * exports the result. The compiled simulation arrives as input; a new input reference, or a reset,
 * makes a fresh copy that all stepping, drawing and JSON export then read. Each solution either
 * shows the starting state or, while running, advances a batch of physics steps through
 * StepPhysics, which moves agents and colours ground cells. Button clicks and flags never change
 * state inline: they schedule a solution whose callback resets or toggles the run and then expires
 * the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Color = Eto.Drawing.Color;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Physics;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Algorithms;
using Newtonsoft.Json.Linq;

namespace BellaNex.Components.Physics
{
    /// <summary>
    /// Grasshopper component that owns one run of a physics simulation, driven by repeated
    /// solutions of the document.
    /// </summary>
    public class RunPhysicsSimulation : Melvofen_ComponentTemplate
    {
        int _Input_Index_SimulationData;
        int _Input_Index_Steps_Count;
        int _Input_Index_UseNetwork_Count;
        int _Output_Index_Agents;
        int _Output_Index_SimulationJson;

        /// <summary>
        /// The simulation object last received on the input, kept by reference so SolveInstance can
        /// tell when a new one arrives.
        /// </summary>
        Melvofen_Physics_Simulation _ActiveSimulation;
        /// <summary>
        /// Working copy that is stepped, drawn and exported; it starts as an empty simulation until
        /// the first input arrives.
        /// </summary>
        Melvofen_Physics_Simulation _RenderSimulation = new Melvofen_Physics_Simulation();
        /// <summary>
        /// Agents still waiting to enter, grouped by origin point; StartSimulation points this at
        /// the working copy's own dictionary, so AddNewAgents draws from it.
        /// </summary>
        Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> _ActiveAgentsInstances_PerPosition = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();
        SimulationController _SimulationController = new SimulationController();
        /// <summary>
        /// Pairs StartMeasurement with EndMeasurement so the controller is started at most once
        /// before it is stopped.
        /// </summary>
        bool _GH_S_Work_Done;
        public List<Melvofen_Physics_AgentInstance> _ActiveAgentInstances = new List<Melvofen_Physics_AgentInstance>();
        List<Melvofen_Physics_AgentInstance> _RenderAgentInstances = new List<Melvofen_Physics_AgentInstance>();
        List<Point3d> _RenderMarkers = new List<Point3d>();
        /// <summary>
        /// Step totals and counters for the current run; replaced on every start and reset.
        /// </summary>
        Melvofen_Physics_SimulationData _StepResults = new Melvofen_Physics_SimulationData();
        List<Melvofen_Physics_AgentInstance> _LastFrameData = new List<Melvofen_Physics_AgentInstance>();
        List<Point3d> _LastMarkers = new List<Point3d>();
        List<Point3d> _LastVisitedMarkers = new List<Point3d>();
        bool _ApplicationSettingsJustChanged;
        bool _ShouldRunNonInteractiveSimulation;

        /// <summary>
        /// Sets the initial state: listening, not capturing frames, with timing off and the second
        /// toggle on.
        /// </summary>
        public RunPhysicsSimulation()
          : base("Melvofen Run Physics Simulation",
                 "Melvofen Run Physics Simulation",
                 "Runs Physics Simulation. You can control your GPU, CPU and Multithreading options from your BellaNex settings icon.\n" +
                 "Northgate Studio | Step 6\n\n",
                 "BellaNex", "Simulation Setup")
        {
            _SimulationController.Enabled = false;
            IsRunning = true;
            ActiveState = Choice.Second;
            PerformanceBenchmark._Enabled = false;
            FirstToggleOn = false;
            Cache.IsCapturing = false;
            Cache.KeepFramesForGif = false;
            Cache.SaveFrameFiles = false;
            InitializeComponentState(false, false);
            SecondToggleOn = true;
        }

        #region Overrides

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage39;
        public override Guid ComponentGuid => new Guid("17728250-E74B-4BB6-BD9A-F8FD1E7C958E");
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        public override IEnumerable<string> Keywords => new[] { "run", "simulation" };

        #region Main Methods

        /// <summary>
        /// Each label in the list matches, by position, the action at the same position, so the
        /// text button toggles running and the second button opens settings.
        /// </summary>
        public override void CreateAttributes()
        {
            // Create the Attributes.
            m_attributes = new SimulationComponentAttributes(this,
                                                  new List<string>() { DisplayText, "Settings" },
                                                  new List<Action>() { ToggleRunning, OpenMelvofenSettings },
                                                  PlaySimulation,
                                                  PauseSimulation,
                                                  StepSimulation,
                                                  ListenForFlags);
        }

        /// <summary>
        /// Stores the component's settings in the document; every key must match the key read back
        /// in Read, since the values are paired only by key name.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDrawingColor("_Melvofen_RenderAgentPlyColor", FirstPickerColor);
            writer.SetInt32("_Melvofen_PendingStepCount", FirstIntValue);
            writer.SetBoolean("_Melvofen_AlwaysProcess", FirstToggleOn);
            writer.SetDrawingColor("_Melvofen_RenderMarkersPlyColor", SecondPickerColor);
            writer.SetDouble("_Melvofen_RenderMarkerThicknessNum", DoubleValue);
            writer.SetInt32("_Melvofen_SimulationStepsSlider", MaximumIndex);
            writer.SetBoolean("_Melvofen_ListenForConnections", IsRunning);
            writer.SetInt32("_Melvofen_StepsCount", Cache.DelayDivisor);
            writer.SetInt32("physicsStepsSlider", Cache.CaptureInterval);
            writer.SetInt32("numberOfThreadsPerBlock", Cache.CaptureHeight);
            writer.SetInt32("numberOfBlocks", Cache.CaptureWidth);
            writer.SetString("_Melvofen_SliderName", Cache.FileNamePrefix);
            writer.SetBoolean("_Melvofen_ReactivateUntilStopSignal", SecondToggleOn);
            writer.SetString("_Melvofen_LoadedUserSettings", Cache.OutputFolder);
            writer.SetInt32("_Melvofen_FrameGraph_Count", GradientColors.Count);

            // One colour per gradient entry, converted from Eto to System.Drawing colours because
            // the writer only stores the latter.
            for (int i = 0; i < GradientColors.Count; i++)
                writer.SetDrawingColor($"_Melvofen_FrameGraph_Color_{i}", AppTheme.ToSystemColor(GradientColors[i]));

            return base.Write(writer);
        }

        /// <summary>
        /// Restores the settings written by Write; a TryGet call that finds no key leaves the
        /// current field value in place.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            reader.TryGetDrawingColor("_Melvofen_RenderAgentPlyColor", ref FirstPickerColor);
            reader.TryGetInt32("_Melvofen_PendingStepCount", ref FirstIntValue);
            reader.TryGetBoolean("_Melvofen_AlwaysProcess", ref FirstToggleOn);
            reader.TryGetDrawingColor("_Melvofen_RenderMarkersPlyColor", ref SecondPickerColor);
            reader.TryGetDouble("_Melvofen_RenderMarkerThicknessNum", ref DoubleValue);
            reader.TryGetInt32("_Melvofen_SimulationStepsSlider", ref MaximumIndex);
            reader.TryGetBoolean("_Melvofen_ListenForConnections", ref IsRunning);
            reader.TryGetInt32("_Melvofen_StepsCount", ref Cache.DelayDivisor);
            reader.TryGetInt32("physicsStepsSlider", ref Cache.CaptureInterval);
            reader.TryGetInt32("numberOfThreadsPerBlock", ref Cache.CaptureHeight);
            // Zero or a negative stored value would become 1, so later uses of this value never
            // see less than one.
            Cache.CaptureHeight = Math.Max(1, Cache.CaptureHeight); // Ensure at least 1
            reader.TryGetInt32("numberOfBlocks", ref Cache.CaptureWidth);
            Cache.CaptureWidth = Math.Max(1, Cache.CaptureWidth); // Ensure at least 1
            reader.TryGetString("_Melvofen_SliderName", ref Cache.FileNamePrefix);
            reader.TryGetBoolean("_Melvofen_ReactivateUntilStopSignal", ref SecondToggleOn);
            reader.TryGetString("_Melvofen_LoadedUserSettings", ref Cache.OutputFolder);

            // Read Graph Data
            int graphCount = 0;
            reader.TryGetInt32("_Melvofen_FrameGraph_Count", ref graphCount);

            System.Collections.Generic.List<Color> tempGraphColors = new System.Collections.Generic.List<Color>();

            // Colours missing from the file are skipped, so the restored gradient can hold fewer
            // entries than the stored count.
            for (int i = 0; i < graphCount; i++)
            {
                System.Drawing.Color tempColor = System.Drawing.Color.White;
                bool hadColor = reader.TryGetDrawingColor($"_Melvofen_FrameGraph_Color_{i}", ref tempColor);
                if (hadColor)
                    tempGraphColors.Add(AppTheme.ToEtoColor(tempColor));
            }
            GradientColors = tempGraphColors;
            return base.Read(reader);
        }

        /// <summary>
        /// The preview box is empty while the working copy is not recording, so nothing of it
        /// enlarges the view extents.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                if (!_RenderSimulation.IsRecording) return BoundingBox.Empty;

                BoundingBox bbox = ((GeometryBase)_RenderSimulation._Environment._Boundary).GetBoundingBox(false);
                Vector3d diag = bbox.Diagonal;
                // Grows the boundary box by half its diagonal length on every side, so agents
                // drawn around the boundary stay inside the clipping box; a diagonal of length 10
                // adds 5 on each side.
                bbox.Inflate(diag.Length * 0.5);

                return bbox;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each Add call returns the parameter's index, which is stored so SolveInstance and
            // the outputs address parameters by index.
            _Input_Index_SimulationData = pManager.AddGenericParameter(
                "_Melvofen_SimulationData_InputParam", "_Melvofen_SimulationData_InputParam", "BellaNex", GH_ParamAccess.item);

            // Defaults to 960 steps per solution when nothing is connected.
            _Input_Index_Steps_Count = pManager.AddIntegerParameter(
                "_Melvofen_Steps_Count", "_Melvofen_Steps_Count", "(Optional) Provide a value to override how many physics steps per second we solve. If no input is provided, we use the simulation's default physics tick rate (960 steps/ second).\n\n" +
                                             "Northgate Studio | Step 6",
                                             GH_ParamAccess.item, 960);

            _Input_Index_UseNetwork_Count = pManager.AddBooleanParameter("Use Network", "Use Network", "(Optional) If you would like to use a predefined network setup, disjoint from physics, plug a boolean here.\n\n" +
                                                                                                       "Northgate Studio | Step 6",
                                                                                                       GH_ParamAccess.item, false);

            // Every input's wire is drawn faint.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _Output_Index_Agents = pManager.AddGenericParameter(
                "Agents", "Agents", "Result agents from the simulation.",
                GH_ParamAccess.item);

            _Output_Index_SimulationJson = pManager.AddTextParameter(
                "JSON Simulation Data", "JSON Simulation Data", "JSON file with all simulation agent data, environment size, number of steps, and more.",
                GH_ParamAccess.item);
        }

        #endregion

        protected override void BeforeSolveInstance()
        {
            Log.Write("-", "RunPhysicsSimulation");

            bool performanceOptions = true;

            // The flag is passed to the template's preparation each time before solving.
            PrepareBeforeSolveInstance(performanceOptions);

            // The active state is reset to the second choice before each solution.
            ActiveState = Choice.Second;
        }

        protected override void AfterSolveInstance()
        {
            Log.Write("-", "RunPhysicsSimulation");

            base.AfterSolveInstance();
        }

        /// <summary>
        /// Draws the point markers from the last physics step: moved locations in the first colour
        /// and standing locations in the second.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            try
            {
                // Copies the lists to arrays first; StepPhysics replaces the lists after each step
                // rather than editing them.
                Point3d[] markers = _LastMarkers.ToArray();
                Point3d[] visitedMarkers = _LastVisitedMarkers.ToArray();

                args.Display.DrawPoints(markers, PointStyle.RoundSimple, (float)DoubleValue, FirstPickerColor);
                args.Display.DrawPoints(visitedMarkers, PointStyle.RoundSimple, (float)DoubleValue, SecondPickerColor);
            }
            catch (Exception e)
            {
                Log.Write("Draw error: " + e.Message, "RunPhysicsSimulation");
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Nothing is drawn until a run is recording, and ground cells and agents are drawn
            // only while the first toggle is on.
            if (_RenderSimulation.IsRecording == false) return;
            base.DrawViewportMeshes(args);
            if (FirstToggleOn == false) return;

            // Draw Ground Colors
            Melvofen_Physics_GroundCell[] cells = _RenderSimulation.GroundCells.Values.ToArray();
            var agents = _ActiveAgentInstances.ToArray();

            // A cell without a valid mesh is skipped, and a failure drawing one cell does not stop
            // the rest.
            for (int i = 0; i < cells.Length; i++)
            {
                var cell = cells[i];

                try
                {
                    var mesh = cell._MeshCell;
                    if (mesh == null || !mesh.IsValid) continue;
                    args.Display.DrawMeshFalseColors(mesh);
                }
                catch { }
            }

            // Draw Agents
            DisplayMaterial Material1 = new DisplayMaterial(FirstPickerColor);
            DisplayMaterial Material2 = new DisplayMaterial(SecondPickerColor);

            for (int d = 0; d < agents.Length; d++)
            {
                var instance = agents[d];

                try
                {
                    // Disabled agents and agents that have not yet been active for a step are not
                    // drawn.
                    if (!instance.character.IsEnabled ||
                        instance._History._ActiveTime == 0) continue;

                    if (instance.character._Geometry.Count == 0) continue;

                    // Cycles through the character's geometry frames by active time; with 3 frames
                    // and an active time of 7 the frame at index 1 is drawn.
                    var geomObj = instance.character._Geometry[instance._History._ActiveTime % instance.character._Geometry.Count];
                    if (geomObj == null || !geomObj.IsValid) continue;

                    // Walking agents use the first colour; every other status uses the second.
                    var drawMaterial = (instance._State._CurrentStatus == AgentStatus.Walking) ? Material1 : Material2;

                    // Only meshes, Breps and SubDs are drawn; any other geometry type is silently
                    // ignored.
                    switch (geomObj)
                    {
                        case Mesh mesh: args.Display.DrawMeshShaded(mesh, drawMaterial); break;
                        case Brep brep: args.Display.DrawBrepShaded(brep, drawMaterial); break;
                        case SubD subd: args.Display.DrawSubDShaded(subd, drawMaterial); break;
                        default: break;
                    }
                }
                catch (Exception e) { Log.Write($"DrawViewportMeshes Exception draws null; {e.Message}", "RunPhysicsSimulation"); }
            }
        }

        /// <summary>
        /// One solution: read inputs, restart the run if needed, advance a batch of steps while
        /// running, then publish agents and JSON.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Melvofen_Physics_Simulation simulation = null;
            int steps = 0;
            bool useNetwork = false;

            // Without simulation input the solution ends here and no outputs are set.
            if (!DA.GetData(_Input_Index_SimulationData, ref simulation)) return;
            DA.GetData(_Input_Index_Steps_Count, ref steps);
            DA.GetData(_Input_Index_UseNetwork_Count, ref useNetwork);
            // A zero or negative step count ends the solution with a warning before anything is
            // started or stepped.
            if (steps <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The number of physics steps must be greater than zero.");
                return;
            }

            // A newly compiled simulation, or a reset, starts the run over from a copy of the compiled one; that solution shows the start
            bool started = false;
            // A restart happens on a new input reference or after a reset, even if the input is
            // the same object as before.
            if (!ReferenceEquals(simulation, _ActiveSimulation) || _ShouldRunNonInteractiveSimulation)
            {
                _ActiveSimulation = simulation;
                StartSimulation();
                started = true;
            }

            // Steps while running: the given number of physics steps per solution while playing, or once per step request
            bool stepRequested = IsExpanded;
            IsExpanded = false;
            bool agentsLeft = true;
            // The solution that starts a run takes no steps, so its outputs show the starting
            // state.
            if (IsRunning && !started && (AutoStart || stepRequested))
            {
                StartMeasurement();
                // Stops early once no agent is left; if all agents finish on the 300th of 960
                // steps, StepPhysics runs 300 times.
                for (int i = 0; i < steps && agentsLeft; i++)
                    agentsLeft = StepPhysics();
                EndMeasurement("Physics steps");
                // A frame capture is requested with the iteration total reached after the batch.
                Cache.RequestCapture(_StepResults._TotalIterations);
            }

            if (!IsRunning)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Physics simulation stopped: click the run button to start it.");
            else if (!agentsLeft)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Physics simulation completed after {_StepResults._TotalIterations} steps: every agent arrived.");

            DA.SetDataList(_Output_Index_Agents, _RenderAgentInstances);
            DA.SetData(_Output_Index_SimulationJson, SimulationToJson());

            // Step_OnSchedule is handed over as the callback for the next step; when the call
            // returns true, automatic starting is turned off.
            if (IsRunning && EndSimulationStep(!agentsLeft, _StepResults._TotalIterations, 1, Step_OnSchedule))
                AutoStart = false;
        }

        #endregion

        #region Component Methods

        // Starts the run from a copy of the compiled simulation: no agent has entered yet.
        void StartSimulation()
        {
            _RenderSimulation = _ActiveSimulation.CreateCopy();
            _ActiveAgentsInstances_PerPosition = _RenderSimulation.AgentsByOrigin;
            _ActiveAgentInstances.Clear();
            _RenderAgentInstances.Clear();
            _LastMarkers.Clear();
            _LastVisitedMarkers.Clear();
            _StepResults = new Melvofen_Physics_SimulationData();
            _StepResults.ConfigureSimulation(_RenderAgentInstances, _ActiveAgentInstances, _RenderSimulation.GroundCells.Values.ToList(), 0);
            // Clearing the reset flag here keeps later solutions from restarting again until the
            // next reset.
            _ShouldRunNonInteractiveSimulation = false;
        }

        // One physics step: agents due at their gates enter, arrived agents leave, reached waypoints give way to the next,
        // socializing agents count their interaction down, walking agents may start an interaction with a neighbour,
        // walking agents move by the forces acting on them, and the ground cells around each agent record its visit.
        // Returns false when no agent is left in the simulation or waiting to enter.
        bool StepPhysics()
        {
            // The iteration total read here is the step number that new agents are scheduled
            // against.
            int runtime = _StepResults._TotalIterations;
            Melvofen_Physics_Environment environment = _RenderSimulation._Environment;
            Melvofen_Physics_SimulationDefaults defaults = _RenderSimulation._SimulationDefaults;

            _RenderSimulation.AddNewAgents(_ActiveAgentsInstances_PerPosition, _ActiveAgentInstances, _RenderAgentInstances, runtime, out bool agentsWaiting);
            foreach (Melvofen_Physics_AgentInstance agent in _ActiveAgentInstances)
            {
                // Newly entered agents still carry the FALSE status and are set walking before any
                // other phase sees them.
                if (agent._State._CurrentStatus == AgentStatus.FALSE)
                    agent._State._CurrentStatus = AgentStatus.Walking;
            }

            // The spatial grid returned here serves both the neighbour search and the movement
            // step below.
            SpatialHashGrid<Melvofen_Physics_AgentInstance> population = _RenderSimulation.CollectFinishedAgents(_ActiveAgentInstances);
            _RenderSimulation.UpdateAgentsInParallel(_ActiveAgentInstances);

            foreach (Melvofen_Physics_AgentInstance agent in _ActiveAgentInstances)
            {
                if (agent._State._CurrentStatus != AgentStatus.Socializing) continue;

                // Each socializing step adds to the agent's socializing time and counts its
                // interaction down; starting at 3, the velocity is restored on the third step.
                agent._History._TimeSocializing += 1;
                agent._State.Index -= 1;
                if (agent._State.Index <= 0)
                    agent.RestoreVelocity();
            }

            // Only agents walking at this point may start an interaction; the set is passed to
            // every interaction attempt.
            HashSet<Melvofen_Physics_AgentInstance> available = new HashSet<Melvofen_Physics_AgentInstance>(_ActiveAgentInstances.Where(agent => agent._State._CurrentStatus == AgentStatus.Walking));
            foreach (Melvofen_Physics_AgentInstance agent in _ActiveAgentInstances)
            {
                // Membership and status are both tested again for each agent before it tries to
                // interact with its neighbours.
                if (!available.Contains(agent) || agent._State._CurrentStatus != AgentStatus.Walking) continue;

                // Each successful interaction adds one to the run's social interaction total.
                if (agent.TryInteractWithNeighbors(agent.FindNeighbors(population), environment, defaults, available))
                    _StepResults._TotalSocialInteractions += 1;
            }

            _RenderSimulation.StepAgents(_ActiveAgentInstances, population, out List<Point3d> movedLocations, out List<Point3d> standingLocations);
            _LastMarkers = movedLocations;
            _LastVisitedMarkers = standingLocations;

            // The gradient is converted once per step into ARGB integers for the ground cell
            // colouring.
            int[] palette = GradientColors.Select(color => AppTheme.ToSystemColor(color).ToArgb()).ToArray();
            foreach (Melvofen_Physics_AgentInstance agent in _ActiveAgentInstances)
            {
                agent.RecordHistory();

                double personalSpace = agent._Characteristics._PersonalSpace;
                // Looks up ground cells within the agent's personal space; the returned indices go
                // through CellIndices to reach the cell keys.
                _RenderSimulation.Waypoints.CollectInRadius(agent._State._CurrentLocation, personalSpace, out List<int> cellIndices);
                foreach (int index in cellIndices)
                {
                    Melvofen_Physics_GroundCell cell = _RenderSimulation.GroundCells[_RenderSimulation.CellIndices[index]];
                    // Density falls linearly from 1 at the agent to 0 at the edge of its personal
                    // space; a cell 0.5 from an agent with a radius of 2 gets 0.75.
                    double density = EasingMapper.Map(agent._State._CurrentLocation.DistanceTo(cell._Location), 0, personalSpace, 1, 0, EasingMapper.Linear);
                    cell.AddFieldVector(agent._State._CurrentVelocity);
                    cell.ApplyVisit(true, palette, null, 0, MaximumIndex, density);
                }
            }

            // Step data is rebuilt from the current lists with the count one past the step just
            // taken.
            _StepResults.ConfigureSimulation(_RenderAgentInstances, _ActiveAgentInstances, _RenderSimulation.GroundCells.Values.ToList(), runtime + 1);

            // The run goes on while agents are still waiting to enter or any agent is active, even
            // if none is active right now.
            return agentsWaiting || _ActiveAgentInstances.Count > 0;
        }

        // The simulation data as JSON: the environment's extent, the number of steps, the totals, and per agent its
        // status and, step by step, its location, velocity and state.
        string SimulationToJson()
        {
            // Builds one entry per agent that has been rendered, listing each recorded step from
            // its start iteration.
            JArray agents = new JArray();
            foreach (Melvofen_Physics_AgentInstance agent in _RenderAgentInstances)
            {
                JArray steps = new JArray();
                // The same index reads the velocity and socialization lists, so both must be at
                // least as long as the footpath.
                for (int i = agent._History._StartIteration; i < agent._History._Footpath.Count; i++)
                {
                    Point3d location = agent._History._Footpath[i];
                    Vector3d velocity = agent._History._VelocityData[i];
                    steps.Add(new JObject
                    {
                        ["step"] = i,
                        ["location"] = new JArray(Math.Round(location.X, 3), Math.Round(location.Y, 3), Math.Round(location.Z, 3)),
                        ["velocity"] = new JArray(Math.Round(velocity.X, 3), Math.Round(velocity.Y, 3), Math.Round(velocity.Z, 3)),
                        ["state"] = agent._History._SocializationData[i]
                    });
                }

                agents.Add(new JObject
                {
                    ["id"] = $"{agent._Characteristics._ID.Item1}-{agent._Characteristics._ID.Item2}",
                    ["agentType"] = agent._Characteristics._AgentType,
                    ["status"] = agent._State._CurrentStatus.ToString(),
                    ["startStep"] = agent._History._StartIteration,
                    ["activeTime"] = agent._History._ActiveTime,
                    ["socialInteractions"] = agent._History._SocialInteractions,
                    ["steps"] = steps
                });
            }

            // Without an environment or boundary, the extent is BoundingBox.Empty.
            BoundingBox extent = _RenderSimulation._Environment?._Boundary?.GetBoundingBox(false) ?? BoundingBox.Empty;
            JObject data = new JObject
            {
                ["environment"] = new JObject
                {
                    ["min"] = new JArray(extent.Min.X, extent.Min.Y, extent.Min.Z),
                    ["max"] = new JArray(extent.Max.X, extent.Max.Y, extent.Max.Z)
                },
                ["steps"] = _StepResults._TotalIterations,
                ["totalSocialInteractions"] = _StepResults._TotalSocialInteractions,
                ["maxActiveAgents"] = _StepResults._MaxActiveAgents,
                ["averageSocialInteractions"] = _StepResults._AverageSocialInteractions,
                ["agents"] = agents
            };
            // Written compactly, without indentation or line breaks.
            return data.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The toggle happens in a scheduled callback, one millisecond out, so the state changes
        /// outside the solution in progress.
        /// </summary>
        void ToggleRunning()
        {
            GH_Document doc = OnPingDocument();

            if (doc != null)
            {
                doc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(ToggleRunning_OnSchedule));
            }
        }

        /// <summary>
        /// A second call before EndMeasurement does nothing, so nested batches are timed once.
        /// </summary>
        void StartMeasurement()
        {
            if (_GH_S_Work_Done) return;

            _SimulationController.Start();
            _GH_S_Work_Done = true;
        }

        /// <summary>
        /// Does nothing when no measurement is running, so a reset with no timing in progress logs
        /// nothing.
        /// </summary>
        void EndMeasurement(string label)
        {
            if (!_GH_S_Work_Done) return;

            _SimulationController.Stop(label);
            string report = _SimulationController.GetReport();

            if (!string.IsNullOrEmpty(report))
                Log.Write("Measurement: " + report, "RunPhysicsSimulation");

            _GH_S_Work_Done = false;
        }

        /// <summary>
        /// Discards the working run and marks it for restart, so the next solution copies the
        /// compiled simulation afresh, even if the input has not changed.
        /// </summary>
        void ResetSimulation()
        {
            _StepResults = new Melvofen_Physics_SimulationData();
            _LastMarkers.Clear();
            _LastFrameData.Clear();
            _RenderAgentInstances.Clear();
            _ShouldRunNonInteractiveSimulation = true;
            _RenderSimulation = new Melvofen_Physics_Simulation();
            // Automatic starting is turned back on, so after a restart stepping goes on without a
            // fresh step request.
            AutoStart = true;
            _ActiveAgentsInstances_PerPosition.Clear();
            _RenderMarkers.Clear();
            _LastVisitedMarkers.Clear();
            Cache.DisposeFrames(true);
            _ActiveAgentInstances.Clear();
            EndMeasurement("Reset");
            ChangeCount = 0;
            _ApplicationSettingsJustChanged = true;
            _ShouldRunNonInteractiveSimulation = true;
        }

        /// <summary>
        /// Flags are ignored while the simulation is not running; otherwise a reset and listening
        /// view are scheduled.
        /// </summary>
        void ListenForFlags()
        {
            if (!IsRunning) return;

            GH_Document doc = OnPingDocument();

            if (doc != null)
            {
                doc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(Run_OnSchedule));
            }
        }

        /// <summary>
        /// Marks the component expired without recomputing at once; the scheduled solution then
        /// solves it again.
        /// </summary>
        protected void Step_OnSchedule(GH_Document doc)
        {
            ExpireSolution(false);
        }

        /// <summary>
        /// Flips running, resets the run and shows the running view before expiring, so the next
        /// solution starts from the beginning.
        /// </summary>
        protected void ToggleRunning_OnSchedule(GH_Document doc)
        {
            IsRunning = !IsRunning;
            ResetSimulation();
            AttachContext(DashboardView.Running);
            ExpireSolution(false);
        }

        /// <summary>
        /// Resets the run and shows the listening view, then expires so the next solution restarts
        /// from the compiled simulation.
        /// </summary>
        protected void Run_OnSchedule(GH_Document doc)
        {
            ResetSimulation();
            AttachContext(DashboardView.Listening);
            ExpireSolution(false);
        }

        #endregion
    }
}
