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

        private Melvofen_CA_Simulation baseSimulation;
        private Melvofen_CA_Simulation simulation;
        private Dictionary<int, List<Melvofen_CA_AgentInstance>> scheduledAgents;
        private SimulationController simulationController;
        private bool isExporting;
        public List<Melvofen_CA_AgentInstance> _ActiveAgentInstances;
        private List<Melvofen_CA_AgentInstance> pendingAgents;
        private Melvofen_CA_SimulationData simulationData;
        private List<Melvofen_CA_AgentInstance> completedAgents;
        private bool resetPending;
        private bool rebuildPending;

        public RunCASimulation() : base(
            "Run CA Simulation", "Run CA Simulation",
            "Run the C.A. Simulation for Rhino objects.", "", "")
        {
            PerformanceBenchmark._Enabled = false;
            Cache.sx = false;
            Cache.sy = false;
            Cache.sz = false;
            FirstToggleOn = true;
            SecondToggleOn = false;
            simulationController.sn = false;
            InitializeComponentState(false, false);
            ActiveState = Choice.First;
        }

        public override void CreateAttributes()
        {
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
            writer.SetInt32("Components", GradientColors.Count);
            for (int counter = 0; counter < GradientColors.Count; counter++)
                writer.SetDrawingColor($"Component{counter}", AppTheme.ToSystemColor(GradientColors[counter]));

            writer.SetInt32("PointSize", Cache.tc);
            writer.SetInt32("PanelOriginSize", Cache.td);
            writer.SetInt32("PanelSize", Cache.tb);
            writer.SetDouble("Rotation", DoubleValue);
            writer.SetInt32("S", MaximumIndex);
            writer.SetInt32("Sp", FirstIntValue);
            writer.SetString("Venv", Cache.o);
            writer.SetString("Venva", Cache.n);
            writer.SetInt32("SWa", Cache.ta);

            writer.SetBoolean("RenderColors", SecondToggleOn);
            writer.SetBoolean("RenderPanels", FirstToggleOn);
            writer.SetBoolean("RenderFloor", IsRunning);

            writer.SetDrawingColor("Color", FirstPickerColor);
            writer.SetDrawingColor("PanelOriginColor", SecondPickerColor);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            int totalComponents = 0;
            List<Eto.Drawing.Color> list = new();
            reader.TryGetInt32("PointSize", ref Cache.tc);
            reader.TryGetInt32("PanelOriginSize", ref Cache.td);
            reader.TryGetInt32("PanelSize", ref Cache.tb);
            reader.TryGetDouble("Rotation", ref DoubleValue);
            reader.TryGetInt32("S", ref MaximumIndex);
            reader.TryGetInt32("Sp", ref FirstIntValue);
            reader.TryGetString("Venv", ref Cache.o);
            reader.TryGetString("Venva", ref Cache.n);
            reader.TryGetInt32("SWa", ref Cache.ta);
            Cache.td = Math.Max(1, Cache.td);
            Cache.tc = Math.Max(1, Cache.tc);

            reader.TryGetBoolean("RenderColors", ref SecondToggleOn);
            reader.TryGetBoolean("RenderPanels", ref FirstToggleOn);
            reader.TryGetBoolean("RenderFloor", ref IsRunning);

            reader.TryGetDrawingColor("Color", ref FirstPickerColor);
            reader.TryGetDrawingColor("PanelOriginColor", ref SecondPickerColor);

            reader.TryGetInt32("Components", ref totalComponents);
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
                    BoundingBox boundingBox = simulation._Environment._Ground.GetBoundingBox(false);
                    boundingBox.Inflate(boundingBox.Diagonal.Length * 2.0);
                    empty = boundingBox;
                }
                return empty;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            startPointsInputIndex = pManager.AddIntegerParameter("S", "S", "Disable/Enable addition of start points in agents simulation.", GH_ParamAccess.item, 70);
            resetInputIndex = pManager.AddBooleanParameter("Initialize", "Initialize", "Reset simulation.", GH_ParamAccess.item, false);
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
            Log.a("set_to_melvofen_ca_agent_paths_preview_canvas", "RunCASimulation");
            PrepareBeforeSolveInstance(true);
            ActiveState = Choice.First;
        }

        protected override void AfterSolveInstance()
        {
            Log.a("tempTextCoords", "tempTextCoordsDesc");
            base.AfterSolveInstance();
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (!simulation.IsEnabled)
                return;

            base.DrawViewportMeshes(args);
            if (!FirstToggleOn)
                return;

            DisplayMaterial cellMaterial = new(FirstPickerColor);
            DisplayMaterial displayMaterial = new(SecondPickerColor);
            foreach (GroundCellClass cell in simulation.GroundCells.Values)
            {
                try
                {
                    Mesh _MeshCell = cell._MeshCell;
                    if (_MeshCell == null || !_MeshCell.IsValid)
                        continue;

                    args.Display.DrawMeshFalseColors(_MeshCell);
                    if (!cell.Character.a || cell.Agents.Count == 0)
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
            bool flag = document != null;
            if (!flag)
                return;

            document.ScheduleSolution(85, new GH_Document.GH_ScheduleDelegate(ToggleRun));
        }

        private void StartSettingsExport()
        {
            if (isExporting)
                return;

            simulationController.a();
            isExporting = true;
        }

        private void FinishSettingsExport(string fileName)
        {
            if (!isExporting)
                return;

            simulationController.d(fileName);
            string str = simulationController.c();
            if (!string.IsNullOrEmpty(str))
            {
                Log.a($"MelvofenSettings file extracted into selected base directory: {str}", "MelvofenSettings");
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
            FinishSettingsExport("RunCASimulation");
            completedAgents.Clear();
            Cache.b(true);
            AutoStart = true;
            ChangeCount = 0;
        }

        private void ScheduleStop()
        {
            if (!IsRunning)
                return;

            GH_Document document = OnPingDocument();
            bool flag = document != null;
            if (!flag)
                return;

            document.ScheduleSolution(85, new GH_Document.GH_ScheduleDelegate(StopAndReset));
        }

        private void Refresh(GH_Document document)
        {
            ExpireSolution(false);
        }

        private void ToggleRun(GH_Document document)
        {
            IsRunning = !IsRunning;
            AttachContext(default);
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
