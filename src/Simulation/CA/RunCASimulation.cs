/*
 * Hosts a cellular-automata simulation as a Grasshopper component: it takes an environment, a list
 * of integer agent instance sets and a clear-history flag, and offers a runtime item and a text
 * RhinoObjects output. Display and colour settings are saved and restored through Write and Read
 * under matching keys. The viewport draws every valid ground cell mesh of the current simulation
 * in false colours, plus shaded block geometry for blocked cells that hold aggregated geometry.
 * The menu toggle schedules a solution that flips _Simulation_ON, rebuilds all per-run state
 * through ResetSimulation and expires the component. Several flags live as static members of
 * Melvofen_ComponentTemplate, so the constructor, Read and BeforeSolveInstance write state shared
 * by every component built on that template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.ComponentModel;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Types.Transforms;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;

using BellaNex.DefaultParameters;
using BellaNex.CustomObjectClasses;
using BellaNex.Components.Spatial;
using BellaNex.Templates;
using BellaNex.UIUX;

namespace BellaNex.Simulation.CA
{
    /// <summary>
    /// I execute the entire Cellular Automata 
    /// simulation.
    /// </summary>
    public class RunCASimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Members reached through the Melvofen_ComponentTemplate type name are static, so these
        /// assignments affect every component on the template, and the most recently constructed
        /// one becomes _Communication._Component; the instance _Settings flags start with all three
        /// display options off.
        /// </summary>
        public RunCASimulation()
          : base
            (
              "RunCASimulation",
              "RunCASim",
              "Simulate Agents over the Environment.",
              "K++Test",
              "Agent-Based Modeling"
            )
        {
            Melvofen_ComponentTemplate._DebugColor = false;
            Melvofen_ComponentTemplate._Communication._Initialized = false;
            Melvofen_ComponentTemplate._Communication._Sending = false;
            this._Settings._Display_Option_2 = false;
            this._Units = GetUnits();
            this._Settings._Display_Option_3 = false;
            this._Settings._Display_Option_1 = false;
            Melvofen_ComponentTemplate._Playback._Enabled = false;
            Melvofen_ComponentTemplate._Communication._Component = this;
            Melvofen_ComponentTemplate._DrawShadedMesh = true;
            Melvofen_ComponentTemplate._ComponentType = Melvofen_ComponentTemplate.ComponentType.Simulation;
        }

        /// <summary>
        /// Each index is the position returned when its parameter is registered, set once in
        /// RegisterInputParams or RegisterOutputParams.
        /// </summary>
        private int _index_Environment;
        private int _index_AgentInstanceSets;
        private int _index_ClearHistory;
        private int _index_Runtime;
        private int _index_RhinoObjects;
        /// <summary>
        /// Both flags are set to true by ResetSimulation rather than back to their initial false.
        /// </summary>
        private bool _Run_Previously = false;
        private bool _ClearHistory_Previous = false;

        /// <summary>
        /// ResetSimulation swaps in a fresh instance, so drawing and ClippingBox always read
        /// whichever simulation is current.
        /// </summary>
        private Melvofen_CA_Simulation _CASim = new Melvofen_CA_Simulation();
        /// <summary>
        /// This and the following agent collections, together with _CASimData, are emptied or
        /// replaced together on every reset.
        /// </summary>
        private Dictionary<int, List<Melvofen_CA_AgentInstance>> _Dict_Pass_AgentInstances = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
        public List<Melvofen_CA_AgentInstance> _ActiveAgentInstances = new List<Melvofen_CA_AgentInstance>();
        private List<Melvofen_CA_AgentInstance> _QueueAgents = new List<Melvofen_CA_AgentInstance>();

        private Melvofen_CA_SimulationData _CASimData = new Melvofen_CA_SimulationData();
        private List<Melvofen_CA_AgentInstance> _Outdated_Agents = new List<Melvofen_CA_AgentInstance>();
        /// <summary>
        /// Menu labels and actions pair by position: the first label runs ToggleSimulation, the
        /// second runs OpenMelvofenSettings; the last three callbacks drive play, pause and step.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new UI_RunCASimulation(this, new List<string> { this._MenuItem_Settings, "Custom GUI: License Check" }, new List<Action>
            {
                () => ToggleSimulation(),
                () => OpenMelvofenSettings()
            }, () => PlaySimulation(), () => PauseSimulation(), () => StepSimulation());
        }
        /// <summary>
        /// Every key written here has a matching TryGet in Read; the gradient is stored as a count
        /// followed by one indexed colour per entry, converted from Eto to System.Drawing.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("Display_Index", this._Settings._Display_Index);
            writer.SetInt32("Color_Mode", this._Color_Mode);
            writer.SetDrawingColor("DrawShadedMesh_Color_Geometry", this._DrawShadedMesh_Color_Geometry);
            writer.SetDrawingColor("DrawShadedMesh_Color_Ground", this._DrawShadedMesh_Color_Ground);
            writer.SetBoolean("Simulation_ON", this._Simulation_ON);
            writer.SetInt32("Color_Steps", this._Color_Steps);
            writer.SetDouble("Color_Range", this._Color_Range);
            writer.SetInt32("Display_Level", this._Settings._Display_Level);
            writer.SetBoolean("DebugColor", Melvofen_ComponentTemplate._DebugColor);
            writer.SetInt32("Gradient_Colors_Count", this._Gradient_Colors.Count);
            writer.SetBoolean("DrawShadedMesh", Melvofen_ComponentTemplate._DrawShadedMesh);
            writer.SetString("Description", this._Settings._Description);
            writer.SetString("Label", this._Settings._Label);
            for (int i = 0; i < this._Gradient_Colors.Count; i++)
            {
                writer.SetDrawingColor($"Gradient_Color_{i}", EtoColorConversion.ToSystemDrawing(this._Gradient_Colors[i]));
            }
            return base.Write(writer);
        }
        /// <summary>
        /// TryGet calls leave a field unchanged when its key is absent, so older files keep current
        /// values for missing settings.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            int _Count = 0;
            List<Eto.Drawing.Color> _Colors = new List<Eto.Drawing.Color>();

            reader.TryGetString("Label", ref this._Settings._Label);
            reader.TryGetInt32("Display_Index", ref this._Settings._Display_Index);
            // These two targets are static, so reading one file changes the flags for all template
            // components.
            reader.TryGetBoolean("DrawShadedMesh", ref Melvofen_ComponentTemplate._DrawShadedMesh);
            reader.TryGetBoolean("DebugColor", ref Melvofen_ComponentTemplate._DebugColor);
            // _Count stays 0 without this key, which makes the loop below skip and the gradient
            // become an empty list.
            reader.TryGetInt32("Gradient_Colors_Count", ref _Count);
            reader.TryGetString("Description", ref this._Settings._Description);
            reader.TryGetDrawingColor("DrawShadedMesh_Color_Geometry", ref this._DrawShadedMesh_Color_Geometry);
            reader.TryGetBoolean("Simulation_ON", ref this._Simulation_ON);
            reader.TryGetDouble("Color_Range", ref this._Color_Range);
            reader.TryGetInt32("Display_Level", ref this._Settings._Display_Level);
            reader.TryGetInt32("Color_Mode", ref this._Color_Mode);
            reader.TryGetDrawingColor("DrawShadedMesh_Color_Ground", ref this._DrawShadedMesh_Color_Ground);
            reader.TryGetInt32("Color_Steps", ref this._Color_Steps);

            // Unreadable entries are skipped rather than replaced, so the list compacts: a count
            // of 3 with key Gradient_Color_1 missing yields two colours.
            for (int i = 0; i < _Count; i++)
            {
                System.Drawing.Color _Color = System.Drawing.Color.White;
                if (reader.TryGetDrawingColor($"Gradient_Color_{i}", ref _Color))
                {
                    _Colors.Add(EtoColorConversion.ToEto(_Color));
                }
            }
            // The stored gradient always replaces the existing one, even when nothing was read.
            this._Gradient_Colors = _Colors;
            return base.Read(reader);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            _index_Environment = pManager.AddGenericParameter("Melvofen_CA_Environment", "Melvofen_CA_Environment", "Melvofen_CA_Environment.", GH_ParamAccess.item);
            _index_AgentInstanceSets = pManager.AddIntegerParameter("AgentInstanceSets", "AgentInstanceSets", "AgentInstanceSets.", GH_ParamAccess.list);
            // ClearHistory defaults to false when nothing is connected.
            _index_ClearHistory = pManager.AddBooleanParameter("ClearHistory", "ClearHistory", "ClearHistory.", GH_ParamAccess.item, false);

            // Runs after the three inputs are added, so every input registered on this component
            // is drawn with a faint wire.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _index_Runtime = pManager.AddGenericParameter("Runtime", "Runtime", "Runtime.", GH_ParamAccess.item);
            _index_RhinoObjects = pManager.AddTextParameter("RhinoObjects", "RhinoObjects", "A collection of RhinoObjects representing all data.", GH_ParamAccess.item);
        }
        /// <summary>
        /// _ComponentType is static and can be changed by any template component, so it is
        /// reasserted before each solve; units are refreshed and the version is shown as the
        /// component message.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            Melvofen_ComponentTemplate._Communication.SendMelvofenInfo("Simulation_Run", "New");
            Melvofen_ComponentTemplate._ComponentType = Melvofen_ComponentTemplate.ComponentType.Simulation;
            this._Units = GetUnits();
            base.Message = GetVersion();
        }
        protected override void AfterSolveInstance()
        {
            // Pairs with the "New" message sent in BeforeSolveInstance, bracketing each solve.
            Melvofen_ComponentTemplate._Communication.SendMelvofenInfo("Simulation_Run", "Done");
            base.AfterSolveInstance();
        }
        /// <summary>
        /// Nothing extra is drawn until the simulation has a valid environment and shaded drawing
        /// is enabled.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);

            if (this._CASim._Environment_Valid is false) return;
            if (Melvofen_ComponentTemplate._DrawShadedMesh is false) return;

            // Materials are built once per draw call and reused for every cell.
            Rhino.Display.DisplayMaterial _Environment_ShadedMeshGround = new Rhino.Display.DisplayMaterial(this._DrawShadedMesh_Color_Ground);
            Rhino.Display.DisplayMaterial _Environment_ShadedMeshGeometry = new Rhino.Display.DisplayMaterial(this._DrawShadedMesh_Color_Geometry);

            foreach (GroundCellClass _Cell in this._CASim._CellRegistry.Values)
            {
                try
                {
                    Mesh _CellMesh = _Cell._MeshCell;
                    // Cells without a usable mesh are skipped entirely, including any block
                    // geometry they carry.
                    if (_CellMesh is null || _CellMesh.IsValid is false) continue;

                    // False-colour drawing uses the mesh's own vertex colours.
                    args.Display.DrawMeshFalseColors(_CellMesh);

                    // Block geometry is drawn only for cells that are blocked, hold aggregated
                    // geometry and have a non-null, valid first block geometry.
                    if (_Cell._Block._Blocked is false || _Cell._Aggregated_Geometry.Count is 0) continue;
                    if (_Cell._Block._Geometry.Count is 0) continue;
                    if (_Cell._Block._Geometry[0] is null || _Cell._Block._Geometry[0].IsValid is false) continue;

                    Rhino.Display.DisplayMaterial _ShadedMeshMode = _Environment_ShadedMeshGround;

                    // Only the first block geometry is drawn; types other than Mesh, Brep and SubD
                    // are passed over.
                    GeometryBase _Geometry = _Cell._Block._Geometry[0];
                    if (_Geometry is Mesh _MeshGeometry) { args.Display.DrawMeshShaded(_MeshGeometry, _ShadedMeshMode); }
                    else if (_Geometry is Brep _BrepGeometry) { args.Display.DrawBrepShaded(_BrepGeometry, _ShadedMeshMode); }
                    else if (_Geometry is SubD _SubDGeometry) { args.Display.DrawSubDShaded(_SubDGeometry, _ShadedMeshMode); }
                }
                catch { }
            }
        }
        /// <summary>
        /// Uses the ground's bounding box, requested with the blocks-only option off; without a
        /// valid environment it returns BoundingBox.Empty, so the component adds no extent to
        /// viewport clipping.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                if (this._CASim._Environment_Valid is true)
                {
                    bool _Only_Blocks_In_Bounding_Box = false;
                    BoundingBox _BB = this._CASim._Environment._Ground.GetBoundingBox(_Only_Blocks_In_Bounding_Box);

                    return _BB;
                }
                return BoundingBox.Empty;
            }
        }
        public override IEnumerable<string> Keywords
        {
            get
            {
                return new[] { "Melvofen_CA_SimulationEnvironment", "Melvofen_CA_Environment" };
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => BellaNex.Properties.Resources.CA_Environment;
        public override Guid ComponentGuid
        {
            get { return new Guid("{fd98a1c6-98cc-450c-8d84-36198e7b5e6e}"); }
        }
        /// <summary>
        /// The state change is deferred through ScheduleSolution with a 1 ms delay so it runs in
        /// the document's solution cycle, not inside the menu click; with no owning document
        /// nothing happens.
        /// </summary>
        private void ToggleSimulation()
        {
            GH_Document GrasshopperDocument = this.OnPingDocument();
            if (GrasshopperDocument is not null)
            {
                GrasshopperDocument.ScheduleSolution(1, ToggleSimulation_Develop);
            }
            else return;
        }
        /// <summary>
        /// Rebuilds per-run state: fresh simulation and data objects, emptied agent collections,
        /// iteration back to 0, and the reset flag raised for the next solve.
        /// </summary>
        private void ResetSimulation()
        {
            this._ActiveAgentInstances.Clear();
            this._CASim = new Melvofen_CA_Simulation();
            this._Simulation_Reset = true;
            this._Iteration = 0;
            this._Run_Previously = true;
            this._QueueAgents.Clear();
            this._Outdated_Agents.Clear();
            this._Dict_Pass_AgentInstances.Clear();
            this._ClearHistory_Previous = true;
            this._CASimData = new Melvofen_CA_SimulationData();
        }
        /// <summary>
        /// Matches the ScheduleSolution callback signature; it only marks the component expired,
        /// leaving the scheduled solution to recompute it.
        /// </summary>
        private void ExpireSimulation_Develop(GH_Document document)
        {
            ExpireSolution(false);
        }
        /// <summary>
        /// Order matters: the flag flips first, then state is rebuilt, then expiry makes the
        /// scheduled solution recompute, so turning the simulation on or off always starts from a
        /// clean run at iteration 0.
        /// </summary>
        private void ToggleSimulation_Develop(GH_Document document)
        {
            this._Simulation_ON = !this._Simulation_ON;
            ResetSimulation();
            ExpireSolution(false);
        }
    }
}
