/*
 * A Grasshopper component, marked obsolete and hidden from the toolbar, that hosts a cellular
 * automaton run with play, pause, step and reset controls. Its constructor and BeforeSolveInstance
 * write shared static settings on Melvofen_ComponentTemplate. Write and Read save and restore
 * those statics in the document, together with gradient colours, selector data and counters. The
 * viewport preview draws each ground cell's coloured mesh and, for active cells holding agents,
 * the first character geometry. A reset chosen from the menu is scheduled on the document, then
 * replaces the environment, clears the agent collections and expires the component.
 */
namespace BellaNex.Archive.v1._1._0.Simulation.CA
{
    using Grasshopper.Kernel;
    using Rhino.Geometry;
    using System;
    using System.Collections.Generic;

    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Run Simulation component instead.")]
    public class RunCASimulation : BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Set by the Register methods to the positions the parameter managers return.
        /// </summary>
        private int input_index_Environment;
        private int input_index_SimulationMode;
        private int input_index_SimulateAgents;
        private int output_index_index_DataStorage_DataOutput;
        private int output_index_DataStorage_DataOutput_JSON;
        /// <summary>
        /// Starts as an uninitialized run, so ClippingBox and the preview do nothing until
        /// IsInitialized becomes true.
        /// </summary>
        private BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_Simulation Environment_In = new BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_Simulation();
        private Dictionary<int, List<BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_AgentInstance>> ExportDict;
        public List<BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_AgentInstance> _ActiveAgentInstances;
        private List<BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_AgentInstance> ActiveAgentInstances;
        private BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_SimulationData DataOutput_Del;
        private List<BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_AgentInstance> MultiChild;
        private bool SimulateAgents;
        private bool ResendData;

        /// <summary>
        /// The assignments through Melvofen_ComponentTemplate target static members, so creating
        /// this component sets the logger, timer, toggles and ActiveSettings for everything else
        /// that reads them.
        /// </summary>
        public RunCASimulation()
          : base("Run CA Simulation", "RunCASim", "Run CA Simulation", "BellaNex", "04 Simulation")
        {
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger._Component = this;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.IsEnabled = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.IsVerbose = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.PerformanceTimer._Enabled = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault = true;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault = false;
            this.Parameters.SelectorMenu = false;
            this.Parameters.SelectorExpanded = false;
            this.Parameters.SelectorLocked = false;
            this.statusText = this.GetUnits();
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ActiveSettings = BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ComponentSettings.CellularAutomaton;
        }

        public override void CreateAttributes()
        {
            // Menu labels and actions are matched by position: the placeholder text runs
            // RequestReset and the second entry opens the settings, while the last three actions
            // drive play, pause and step.
            this.m_attributes = new ToggleComponentAttributes(this, new List<string>()
      {
        this.placeholderText,
        "Open Melvofen\u00AE Settings"
      }, new List<Action>()
      {
        new Action(this.RequestReset),
        new Action(this.OpenMelvofenSettings)
      }, new Action(this.PlaySimulation), new Action(this.PauseSimulation), new Action(this.StepSimulation));
        }

        /// <summary>
        /// Key names must match those in Read for saved files to restore; the gradient colour count
        /// goes under SimulationStepCount and each colour under ColorAttributes_ followed by its
        /// index.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Running", BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault);
            writer.SetBoolean("Persismetric", BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault);
            writer.SetInt32("output_index_Selector", this.Parameters.Index_of_Selector);
            writer.SetString("SelectorName", this.Parameters.SelectorName);
            writer.SetString("SelectorType", this.Parameters.SelectorType);
            writer.SetInt32("SimulationStepCount", this.GradientColors.Count);
            writer.SetDouble("ColorAttributeFrameDuration", this.ScaleValue);
            writer.SetInt32("SelectorIndex", this.Parameters.SelectorIndex);
            writer.SetDrawingColor("ProgressBarColor", this.PrimaryColor);
            writer.SetDrawingColor("ProgressBarBackgroundColor", this.SecondaryColor);
            writer.SetInt32("input_index_DataStorage_DataOutput", this.FirstCount);
            writer.SetInt32("output_index_DataStorage_DataOutput_JSON", this.SecondCount);
            writer.SetBoolean("ResetSimulation", this.isPaused);
            // Colours are stored as System.Drawing colours and converted back to Eto colours in
            // Read.
            for (int index = 0; index < this.GradientColors.Count; ++index)
                writer.SetDrawingColor("ColorAttributes_" + (object)index, UiTheme.ToSystemColor(this.GradientColors[index]));
            return base.Write(writer);
        }

        /// <summary>
        /// Each TryGet leaves its target unchanged when the key is absent, so missing entries keep
        /// current values; the two toggles are static, so reading one file changes them for every
        /// component.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int colorCount = 0;
            reader.TryGetBoolean("Running", ref BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault);
            reader.TryGetBoolean("Persismetric", ref BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault);
            reader.TryGetInt32("output_index_Selector", ref this.Parameters.Index_of_Selector);
            reader.TryGetString("SelectorName", ref this.Parameters.SelectorName);
            reader.TryGetString("SelectorType", ref this.Parameters.SelectorType);
            // colorCount stays 0 when the key is missing, which restores an empty gradient.
            reader.TryGetInt32("SimulationStepCount", ref colorCount);
            reader.TryGetDouble("ColorAttributeFrameDuration", ref this.ScaleValue);
            reader.TryGetInt32("SelectorIndex", ref this.Parameters.SelectorIndex);
            List<Eto.Drawing.Color> colors = new List<Eto.Drawing.Color>();
            reader.TryGetDrawingColor("ProgressBarColor", ref this.PrimaryColor);
            reader.TryGetDrawingColor("ProgressBarBackgroundColor", ref this.SecondaryColor);
            reader.TryGetInt32("input_index_DataStorage_DataOutput", ref this.FirstCount);
            reader.TryGetInt32("output_index_DataStorage_DataOutput_JSON", ref this.SecondCount);
            reader.TryGetBoolean("ResetSimulation", ref this.isPaused);
            // A colour that fails to read is skipped, so the restored list can be shorter than the
            // stored count.
            for (int num = 0; num < colorCount; ++num)
            {
                System.Drawing.Color color = System.Drawing.Color.White;
                if (reader.TryGetDrawingColor("ColorAttributes_" + (object)num, ref color))
                    colors.Add(UiTheme.ToEtoColor(color));
            }
            this.GradientColors = colors;
            return base.Read(reader);
        }

        /// <summary>
        /// Pads the ground's bounding box on every side by a tenth of its diagonal, so a diagonal
        /// of 50 adds 5 units around the preview geometry.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                if (!this.Environment_In.IsInitialized)
                    return BoundingBox.Empty;
                BoundingBox box = ((Rhino.Geometry.GeometryBase)this.Environment_In._Environment._Ground).GetBoundingBox(false);
                box.Inflate(box.Diagonal.Length * 0.1);
                return box;
            }
        }

        protected override void RegisterInputParams(
          Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            this.input_index_Environment = pManager.AddGenericParameter("CA Environment", "CA Environment", "Generic object containing all the needed information to construct a grid for a cellular automata.", GH_ParamAccess.item);
            this.input_index_SimulationMode = pManager.AddIntegerParameter("Total Steps", "Total Steps", "This is the amount of simulation steps being performed. For an open-ended simulation, enter 0. Reset the Progress Bar to update this value.", GH_ParamAccess.item, 1000);
            this.input_index_SimulateAgents = pManager.AddBooleanParameter("Simulate Agents", "Simulate Agents", "Toggle agent Simulation data during Simulation.", GH_ParamAccess.item, false);
            for (int index = 0; index < pManager.ParamCount; ++index)
                pManager[index].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(
          Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            this.output_index_index_DataStorage_DataOutput = pManager.AddGenericParameter("DataStorage_DataOutput_Storage", "DataStorage_DataOutput_Storage", "This output passed the stored Data Output", GH_ParamAccess.item);
            this.output_index_DataStorage_DataOutput_JSON = pManager.AddTextParameter("DataStorage_DataOutput_JSON", "DataStorage_DataOutput_JSON", "This output passed the stored Data Output in JSON format", GH_ParamAccess.item);
        }

        /// <summary>
        /// ActiveSettings is a shared static that other code can change after construction, so it
        /// is set again before every solve.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            this.Message = this.GetVersion();
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ActiveSettings = BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ComponentSettings.CellularAutomaton;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.Log("Run CA Simulation", "NetworkConstruction Rendering Runtime Error - Simulation Presently Inactive.");
            this.statusText = this.GetUnits();
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.Log("DataStorage_DataOutput_Storage", "Simulation step completed.");
        }

        /// <summary>
        /// Draws nothing until the environment is initialized and the shared FirstToggleDefault
        /// toggle is on.
        /// </summary>
        public override void DrawViewportMeshes(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            if (!this.Environment_In.IsInitialized
                || !BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault)
                return;
            Rhino.Display.DisplayMaterial displayMaterial = new Rhino.Display.DisplayMaterial(this.PrimaryColor);

            foreach (BellaNex.Archive.v1._1._0.CustomObjectClasses.GroundCellClass cell in this.Environment_In.GroundCells.Values)
            {
                // An exception for one cell is caught and ignored, so the remaining cells still
                // draw.
                try
                {
                    Mesh meshCell = cell._MeshCell;
                    if (meshCell == null || !meshCell.IsValid)
                        continue;
                    // False colours show the per-vertex colours stored on the cell mesh.
                    args.Display.DrawMeshFalseColors(meshCell);
                    // Character geometry is drawn only for active cells that hold agents, and only
                    // its first item.
                    if (!cell.Character.Active || cell.Agents.Count == 0)
                        continue;
                    if (cell.Character._Geometry.Count == 0)
                        continue;
                    GeometryBase geometry = cell.Character._Geometry[0];
                    if (geometry == null || !geometry.IsValid)
                        continue;
                    // Only meshes, Breps and SubDs are drawn, shaded with the primary colour;
                    // other geometry types are passed over.
                    if (geometry is Mesh mesh)
                        args.Display.DrawMeshShaded(mesh, displayMaterial);
                    else if (geometry is Brep brep)
                        args.Display.DrawBrepShaded(brep, displayMaterial);
                    else if (geometry is SubD subD)
                        args.Display.DrawSubDShaded(subD, displayMaterial);
                }
                catch
                {
                }
            }
        }

        public override IEnumerable<string> Keywords
        {
            get
            {
                return (IEnumerable<string>)new string[2]
                {
        "Simulation",
        "Solve"
                };
            }
        }

        /// <summary>
        /// Returning hidden keeps the component off the toolbar while it still loads in existing
        /// documents.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get
            {
                return Grasshopper.Kernel.GH_Exposure.hidden;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BellaNex.Properties.Resources.ResourceImage14;
            }
        }

        /// <summary>
        /// Grasshopper matches saved components to this Guid, so changing it breaks loading of
        /// existing files.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("91a9523d-8ebc-4217-ad53-48ebe3594021");
            }
        }

        /// <summary>
        /// Schedules ResetAndExpire on the document one millisecond ahead instead of resetting
        /// inside the menu callback; with no document nothing happens.
        /// </summary>
        private void RequestReset()
        {
            Grasshopper.Kernel.GH_Document document = this.OnPingDocument();
            if (document == null)
                return;
            document.ScheduleSolution(1, new Grasshopper.Kernel.GH_Document.GH_ScheduleDelegate(this.ResetAndExpire));
        }

        /// <summary>
        /// Replaces the environment and output data with new objects, empties the agent collections
        /// and restarts with the counter at zero and automatic running on.
        /// </summary>
        private void ResetSimulation()
        {
            this.Environment_In = new BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_Simulation();
            this.DataOutput_Del = new BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_SimulationData();
            this.ExportDict.Clear();
            this._ActiveAgentInstances.Clear();
            this.ActiveAgentInstances.Clear();
            this.MultiChild.Clear();
            this.SimulateAgents = true;
            this.ResendData = true;
            this.UpdateCounter = 0;
            this.IsAutoRun = true;
        }

        /// <summary>
        /// isPaused is flipped after the reset, and ExpireSolution(false) only marks the component
        /// expired, since the scheduled solution that called this then recomputes it.
        /// </summary>
        private void ResetAndExpire(Grasshopper.Kernel.GH_Document doc)
        {
            this.ResetSimulation();
            this.isPaused = !this.isPaused;
            this.ExpireSolution(false);
        }
    }
}
