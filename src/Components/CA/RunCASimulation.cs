/*
 * Runs a compiled cellular-automaton simulation inside a Grasshopper component, advancing it at
 * most one step per solution. SolveInstance resets when Initialize is true or a different
 * simulation object arrives, then works on the result of Clone of that input. On the first running
 * solution after a reset it shows the starting state; after that it calls AdvanceSimulation while
 * playing or once per step request, and reports counts and agent positions as text. The clone, the
 * agent lists and the simulation data are fields kept between solutions, so reset, rebuild and
 * step must happen in that order. Button handlers schedule ToggleRun or StopAndReset on the
 * document instead of changing state during a solution, and DrawViewportMeshes draws the cloned
 * ground cells.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Display;
using Rhino.Geometry;

namespace BellaNex.Components.CA
{
    public class RunCASimulation : Melvofen_ComponentTemplate
    {
        private int simulationInputIndex;
        private int startPointsInputIndex;
        private int resetInputIndex;
        private int parametersOutputIndex;
        private int messageOutputIndex;

        /// <summary>
        /// The last simulation object received on input "S". It is compared by reference, so a new
        /// instance resets the run even if its content is the same, and it is kept so the working
        /// copy can be rebuilt from it after each reset.
        /// </summary>
        private Melvofen_CA_Simulation baseSimulation;
        /// <summary>
        /// Working copy that is stepped and drawn. ResetSimulationData replaces it with a fresh
        /// instance, and the next running solution replaces that with a clone of baseSimulation.
        /// </summary>
        private Melvofen_CA_Simulation simulation = new Melvofen_CA_Simulation();
        /// <summary>
        /// Agents grouped under integer keys, taken from the clone's AgentsByCell. The "waiting"
        /// figure in the message is the total across all groups minus the active and retired
        /// agents.
        /// </summary>
        private Dictionary<int, List<Melvofen_CA_AgentInstance>> scheduledAgents = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
        private SimulationController simulationController = new SimulationController();
        private bool isExporting;
        public List<Melvofen_CA_AgentInstance> _ActiveAgentInstances = new List<Melvofen_CA_AgentInstance>();
        /// <summary>
        /// Only the agents that entered during the latest step, because AdvanceSimulation clears
        /// this list before releasing any.
        /// </summary>
        private List<Melvofen_CA_AgentInstance> pendingAgents = new List<Melvofen_CA_AgentInstance>();
        private Melvofen_CA_SimulationData simulationData = new Melvofen_CA_SimulationData();
        private List<Melvofen_CA_AgentInstance> completedAgents = new List<Melvofen_CA_AgentInstance>();
        /// <summary>
        /// Both flags start true, so the first running solution both clones the input and shows
        /// step 0 before any step is taken.
        /// </summary>
        private bool resetPending = true;
        private bool rebuildPending = true;

        public RunCASimulation() : base(
            "Run CA Simulation", "Run CA Simulation",
            "Run the C.A. Simulation for Rhino objects.", BellaNexInfo.TabName, BellaNexInfo.CA_SubcategoryName)
        {
            // Benchmarking, frame capture and frame export start switched off, and the settings
            // controller is disabled until an export is started.
            PerformanceBenchmark._Enabled = false;
            Cache.IsCapturing = false;
            Cache.KeepFramesForGif = false;
            Cache.SaveFrameFiles = false;
            FirstToggleOn = true;
            SecondToggleOn = false;
            simulationController.IsEnabled = false;
            InitializeComponentState(false, false);
            ActiveState = Choice.First;
        }

        public override void CreateAttributes()
        {
            // Menu labels and menu actions are paired by position: the first label runs
            // ScheduleToggleRun and "Settings" runs OpenMelvofenSettings. The last four delegates
            // handle play, pause, step and stop.
            m_attributes = new SimulationComponentAttributes(
                this,
                new List<string>
                {
                    DisplayText,
                    "Settings",
                },
                new List<Action>
                {
                    new Action(ScheduleToggleRun),
                    new Action(OpenMelvofenSettings),
                },
                new Action(PlaySimulation),
                new Action(PauseSimulation),
                new Action(StepSimulation),
                new Action(ScheduleStop));
        }

        public override bool Write(GH_IWriter writer)
        {
            // The colour count is written first so Read knows how many "Component{n}" entries to
            // look for.
            writer.SetInt32("Components", GradientColors.Count);
            for (int counter = 0; counter < GradientColors.Count; counter++)
                writer.SetDrawingColor($"Component{counter}", AppTheme.ToSystemColor(GradientColors[counter]));

            // Key names must match those in Read exactly. Each key is tied to the field it stores,
            // whatever the name suggests, so renaming one side loses that value from saved
            // documents.
            writer.SetInt32("PointSize", Cache.DelayDivisor);
            writer.SetInt32("PanelOriginSize", Cache.CaptureInterval);
            writer.SetInt32("PanelSize", Cache.CaptureHeight);
            writer.SetDouble("Rotation", DoubleValue);
            writer.SetInt32("S", MaximumIndex);
            writer.SetInt32("Sp", FirstIntValue);
            writer.SetString("Venv", Cache.FileNamePrefix);
            writer.SetString("Venva", Cache.OutputFolder);
            writer.SetInt32("SWa", Cache.CaptureWidth);

            writer.SetBoolean("RenderColors", SecondToggleOn);
            writer.SetBoolean("RenderPanels", FirstToggleOn);
            // The run flag is saved too, so an opened document keeps whether the simulation was
            // running.
            writer.SetBoolean("RenderFloor", IsRunning);

            writer.SetDrawingColor("Color", FirstPickerColor);
            writer.SetDrawingColor("PanelOriginColor", SecondPickerColor);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            int totalComponents = 0;
            List<Eto.Drawing.Color> list = new();
            // TryGet leaves the current value in place when a key is missing, so older documents
            // keep the defaults.
            reader.TryGetInt32("PointSize", ref Cache.DelayDivisor);
            reader.TryGetInt32("PanelOriginSize", ref Cache.CaptureInterval);
            reader.TryGetInt32("PanelSize", ref Cache.CaptureHeight);
            reader.TryGetDouble("Rotation", ref DoubleValue);
            reader.TryGetInt32("S", ref MaximumIndex);
            reader.TryGetInt32("Sp", ref FirstIntValue);
            reader.TryGetString("Venv", ref Cache.FileNamePrefix);
            reader.TryGetString("Venva", ref Cache.OutputFolder);
            reader.TryGetInt32("SWa", ref Cache.CaptureWidth);
            // Both values are clamped to at least 1 after loading, so a stored 0 or a negative
            // value becomes 1.
            Cache.CaptureInterval = Math.Max(1, Cache.CaptureInterval);
            Cache.DelayDivisor = Math.Max(1, Cache.DelayDivisor);

            reader.TryGetBoolean("RenderColors", ref SecondToggleOn);
            reader.TryGetBoolean("RenderPanels", ref FirstToggleOn);
            reader.TryGetBoolean("RenderFloor", ref IsRunning);

            reader.TryGetDrawingColor("Color", ref FirstPickerColor);
            reader.TryGetDrawingColor("PanelOriginColor", ref SecondPickerColor);

            reader.TryGetInt32("Components", ref totalComponents);
            // A missing colour entry is skipped rather than filled with white, so the restored
            // gradient can be shorter than the saved count.
            for (int counter = 0; counter < totalComponents; counter++)
            {
                System.Drawing.Color color = System.Drawing.Color.White;
                if (reader.TryGetDrawingColor($"Component{counter}", ref color))
                    list.Add(AppTheme.ToEtoColor(color));
            }

            GradientColors = list;
            return base.Read(reader);
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                BoundingBox empty = BoundingBox.Empty;
                if (simulation.IsEnabled)
                {
                    // The box is grown by twice its diagonal in every direction. For example, a
                    // ground box with a diagonal of 10 is enlarged by 20 on each side, which keeps
                    // the viewport from clipping geometry near the ground.
                    BoundingBox boundingBox = simulation._Environment._Ground.GetBoundingBox(false);
                    boundingBox.Inflate(boundingBox.Diagonal.Length * 2.0);
                    empty = boundingBox;
                }
                return empty;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default of 70 means agents are released only during steps 0 to 69. After that,
            // AdvanceSimulation stops releasing them.
            startPointsInputIndex = pManager.AddIntegerParameter("S", "S", "Disable/Enable addition of start points in agents simulation.", GH_ParamAccess.item, 70);
            resetInputIndex = pManager.AddBooleanParameter("Initialize", "Initialize", "Reset simulation.", GH_ParamAccess.item, false);
            // Only the two inputs registered so far get faint wires, because the simulation input
            // is added after this loop.
            for (int index = 0; index < pManager.ParamCount; index++)
                pManager[index].WireDisplay = GH_ParamWireDisplay.faint;

            simulationInputIndex = pManager.AddGenericParameter("S", "S", "S.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            parametersOutputIndex = pManager.AddGenericParameter("P", "P", "P parameters.", GH_ParamAccess.item);
            messageOutputIndex = pManager.AddTextParameter("P", "P", "P.", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            Log.Log("set_to_melvofen_ca_agent_paths_preview_canvas", "RunCASimulation");
            // The state is set back to the first choice before every solution.
            PrepareBeforeSolveInstance(true);
            ActiveState = Choice.First;
        }

        protected override void AfterSolveInstance()
        {
            Log.Log("tempTextCoords", "tempTextCoordsDesc");
            base.AfterSolveInstance();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int startPoints = 0;
            bool initialize = false;
            Melvofen_CA_Simulation compiledSimulation = null;

            DA.GetData(startPointsInputIndex, ref startPoints);
            DA.GetData(resetInputIndex, ref initialize);
            if (!DA.GetData(simulationInputIndex, ref compiledSimulation) || compiledSimulation == null || !compiledSimulation.IsEnabled)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "RunCASimulation Input \"S\" has no compiled CA simulation");
                return;
            }

            // A newly compiled simulation, or Initialize, starts the run over
            if (initialize || !ReferenceEquals(baseSimulation, compiledSimulation))
            {
                baseSimulation = compiledSimulation;
                ResetSimulationData();
            }

            if (!IsRunning)
            {
                // While stopped, the last simulation data is still output but nothing is cloned or
                // stepped.
                DA.SetData(parametersOutputIndex, simulationData);
                DA.SetData(messageOutputIndex, "CA simulation stopped: click the run button to start it.");
                return;
            }

            if (rebuildPending)
            {
                // Stepping the result of Clone keeps baseSimulation available to start from again
                // after later resets.
                simulation = baseSimulation.Clone();
                scheduledAgents = simulation.AgentsByCell;
                rebuildPending = false;
            }

            // Playing steps once per solution, a step request once; right after a reset the start is shown first
            bool stepRequested = IsExpanded;
            // The step request is read and cleared at once, so one request advances exactly one
            // step, even when playing is off.
            IsExpanded = false;
            bool completed = false;
            if (resetPending)
            {
                // Step 0 is published with no simulated agents and the current active list, so the
                // starting state is visible before any agent moves.
                simulationData.Initialize(new List<Melvofen_CA_AgentInstance>(), _ActiveAgentInstances, new List<GroundCellClass>(simulation.GroundCells.Values), 0);
                resetPending = false;
            }
            else if (AutoStart || stepRequested)
            {
                // The current step number is passed as the iteration. After a reset it starts at
                // the 0 set above, and AdvanceSimulation stores iteration + 1 back for the next
                // call.
                completed = AdvanceSimulation(simulationData._TotalIterations, startPoints);
                Cache.RequestCapture(simulationData._TotalIterations);
            }

            string state = completed ? "completed, every agent retired" : AutoStart ? "running" : "paused";
            List<string> lines = new List<string>
            {
                $"CA simulation {state}: step {simulationData._TotalIterations}, {_ActiveAgentInstances.Count} active, {completedAgents.Count} retired, {scheduledAgents.Values.Sum(g => g.Count) - _ActiveAgentInstances.Count - completedAgents.Count} waiting"
            };
            foreach (Melvofen_CA_AgentInstance agent in _ActiveAgentInstances)
            {
                // Each agent's position is found by using its current location as a key into
                // GroundCells.
                Point3d location = simulation.GroundCells[agent._State._CurrentLocation]._Location;
                lines.Add($"agent {agent._Characteristics._ID.Item1}-{agent._Characteristics._ID.Item2}: cell {agent._State._CurrentLocation} at {location.X:0.##},{location.Y:0.##},{location.Z:0.##}");
            }
            foreach (Melvofen_CA_AgentInstance agent in pendingAgents)
            {
                lines.Add($"agent {agent._Characteristics._ID.Item1}-{agent._Characteristics._ID.Item2}: entered at cell {agent._Characteristics._Gate.Index}");
            }
            foreach (Melvofen_CA_AgentInstance agent in completedAgents)
            {
                lines.Add($"agent {agent._Characteristics._ID.Item1}-{agent._Characteristics._ID.Item2}: retired at cell {agent._State._CurrentLocation} after {agent._History._ActiveTime} steps");
            }

            DA.SetData(parametersOutputIndex, simulationData);
            DA.SetData(messageOutputIndex, string.Join("\n", lines));

            // Refresh is passed as the callback that expires this component. When the call returns
            // true, auto-play is turned off, so later solutions step only on request.
            if (EndSimulationStep(completed, simulationData._TotalIterations, 1, Refresh))
                AutoStart = false;
        }

        // One step of the simulation: agents due at their gates enter, agents on their last target retire,
        // reached targets give way to the next, and every active agent moves to a neighbouring cell.
        // Returns true when no agent is active or left to enter.
        private bool AdvanceSimulation(int iteration, int startPoints)
        {
            // Entrants from the previous step are dropped so the message lists only the agents
            // that entered in this step.
            pendingAgents.Clear();
            bool hasAgentsToSpawn = false;
            // Once the iteration reaches startPoints no release is attempted and hasAgentsToSpawn
            // stays false. For example, with startPoints 70, from iteration 70 on the run counts
            // as complete as soon as the active list is empty, even if agents never entered.
            if (iteration < startPoints)
            {
                simulation.ReleaseDelayedAgents(scheduledAgents, _ActiveAgentInstances, pendingAgents, simulation.GroundCells, iteration, out hasAgentsToSpawn);
            }
            foreach (Melvofen_CA_AgentInstance agent in pendingAgents)
            {
                agent._State._CurrentStatus = AgentStatus.Active;
            }

            // Active agents are split into those that keep moving and those that retire. Retired
            // agents are added to completedAgents for good, and the active list is rebuilt from
            // the rest.
            simulation.CollectArrivedAgents(_ActiveAgentInstances, simulation.GroundCells, out List<Melvofen_CA_AgentInstance> steppingAgents, out List<Melvofen_CA_AgentInstance> retiredAgents);
            completedAgents.AddRange(retiredAgents);
            _ActiveAgentInstances.Clear();
            _ActiveAgentInstances.AddRange(steppingAgents);

            // Agents whose targets were reached move on to their next target before the render
            // call. The render call receives the colour toggle, the gradient colours and the two
            // integer settings.
            simulation.AdvanceReachedTargets(_ActiveAgentInstances);
            simulation.RenderAgents(_ActiveAgentInstances, SecondToggleOn, GradientColors, FirstIntValue, MaximumIndex);

            List<Melvofen_CA_AgentInstance> simulationAgents = new List<Melvofen_CA_AgentInstance>(_ActiveAgentInstances);
            simulationAgents.AddRange(completedAgents);
            // Social interactions are summed over active and retired agents, so retiring an agent
            // does not lower the total.
            simulationData._TotalSocialInteractions = simulationAgents.Sum(agent => agent._History._SocialInteractions);
            simulationData.Initialize(simulationAgents, _ActiveAgentInstances, new List<GroundCellClass>(simulation.GroundCells.Values), iteration + 1);

            return !hasAgentsToSpawn && _ActiveAgentInstances.Count == 0;
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Nothing is drawn before the first clone, since a reset replaces the simulation with
            // a fresh instance.
            if (!simulation.IsEnabled)
                return;

            base.DrawViewportMeshes(args);
            if (!FirstToggleOn)
                return;

            DisplayMaterial cellMaterial = new(FirstPickerColor);
            DisplayMaterial displayMaterial = new(SecondPickerColor);
            // Every valid cell mesh is drawn in false colours. A cell's first character geometry
            // is drawn shaded, in the first picker colour, only when the cell is occupied and its
            // character is enabled.
            foreach (GroundCellClass cell in simulation.GroundCells.Values)
            {
                try
                {
                    Mesh _MeshCell = cell._MeshCell;
                    if (_MeshCell == null || !_MeshCell.IsValid)
                        continue;

                    args.Display.DrawMeshFalseColors(_MeshCell);
                    if (!cell.Character.IsEnabled || cell.Agents.Count == 0)
                        continue;

                    if (cell.Character._Geometry.Count == 0)
                        continue;

                    GeometryBase geometry = cell.Character._Geometry[0];
                    if (geometry == null || !geometry.IsValid)
                        continue;

                    DisplayMaterial material = cellMaterial;
                    if (geometry is Mesh mesh)
                        args.Display.DrawMeshShaded(mesh, material);
                    else if (geometry is Brep brep)
                        args.Display.DrawBrepShaded(brep, material);
                    else if (geometry is SubD subD)
                        args.Display.DrawSubDShaded(subD, material);
                }
                catch { }
            }
        }

        public override IEnumerable<string> Keywords
        {
            get => new[] { "BellaNex", "Discrete-Space Simulation" };
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage14;

        public override Guid ComponentGuid => new("681A6B46-D85E-4E1B-BD1F-45F4C8DEF7A2");

        private void ScheduleToggleRun()
        {
            GH_Document document = OnPingDocument();
            if (document == null)
                return;

            // The toggle runs in a solution scheduled 85 ms later, so the run state never changes
            // during the current solution. Without a document nothing happens.
            document.ScheduleSolution(85, new GH_Document.GH_ScheduleDelegate(ToggleRun));
        }

        private void StartSettingsExport()
        {
            if (isExporting)
                return;

            simulationController.Start();
            isExporting = true;
        }

        private void FinishSettingsExport(string fileName)
        {
            // Only acts after StartSettingsExport, so a reset without an active export does
            // nothing here. A non-empty report is logged.
            if (!isExporting)
                return;

            simulationController.Stop(fileName);
            string report = simulationController.GetReport();
            if (!string.IsNullOrEmpty(report))
            {
                Log.Log($"MelvofenSettings file extracted into selected base directory: {report}", "MelvofenSettings");
            }

            isExporting = false;
        }

        private void ResetSimulationData()
        {
            pendingAgents.Clear();
            resetPending = true;
            scheduledAgents.Clear();
            rebuildPending = true;
            _ActiveAgentInstances.Clear();
            simulationData = new Melvofen_CA_SimulationData();
            simulation = new Melvofen_CA_Simulation();
            // Any active settings export is finished as part of the reset.
            FinishSettingsExport("RunCASimulation");
            completedAgents.Clear();
            Cache.DisposeFrames(true);
            // Auto-play is switched back on, so after a reset a running component shows step 0 and
            // then plays on without a new request.
            AutoStart = true;
            ChangeCount = 0;
        }

        private void ScheduleStop()
        {
            // A stop is only scheduled while running. StopAndReset leaves IsRunning unchanged, so
            // the run starts over from step 0.
            if (!IsRunning)
                return;

            GH_Document document = OnPingDocument();
            if (document == null)
                return;

            document.ScheduleSolution(85, new GH_Document.GH_ScheduleDelegate(StopAndReset));
        }

        private void Refresh(GH_Document document)
        {
            // Marks the component expired without starting a new solution itself.
            ExpireSolution(false);
        }

        private void ToggleRun(GH_Document document)
        {
            IsRunning = !IsRunning;
            AttachContext(default);
            // The data is reset after expiring, but still before the scheduled solution runs, so
            // that solution already sees the reset state.
            ExpireSolution(false);
            ResetSimulationData();
        }

        private void StopAndReset(GH_Document document)
        {
            AttachContext(default);
            ResetSimulationData();
            ExpireSolution(false);
        }
    }
}
