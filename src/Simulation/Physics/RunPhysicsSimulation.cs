/*
 * A Grasshopper component that hosts an agent physics simulation. It takes an environment, a step
 * count and a play toggle, and registers agent-instance and message outputs. The constructor
 * writes static members of the template and settings classes, so creating one instance changes
 * state shared by every component that uses them. Write and Read save visual and export settings
 * under matching keys, and gradient colors are stored as a count plus indexed entries. The draw
 * overrides render ground cells, agent geometry and point markers from the sandbox and the RTData
 * lists, and the agent-mode toggle runs through a scheduled solution that resets the run with
 * CleanUp.
 */
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using Eto.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;
using BellaNex.Templates;
using TableLayout = Eto.Forms.TableLayout;

namespace BellaNex.Simulation.Physics
{
    public class RunPhysicsSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RunPhysicsSimulation() : base(
            "GENERATE SIMULATION",
            "GENERATE SIMULATION",
            "Runs the physics simulation of the agent dynamics",
            "BellaNex v1.1",
            "Simulator") 
        {
            // These assignments target static members, so constructing any instance resets
            // logging, export, recording, capture, visibility and role for every component that
            // reads them, including ones already placed in a document.
            Melvofen_ComponentTemplate.Logger.IsVerbose = false;
            Melvofen_ComponentTemplate.Logger._Component = this;
            Settings_Melvofen.ExportEnabled = false;
            Melvofen_ComponentTemplate.PerfMonitor._Enabled = false;
            Melvofen_ComponentTemplate._Visible = false;
            Melvofen_ComponentTemplate._Counter = true;
            Melvofen_ComponentTemplate.ActiveRole = Melvofen_ComponentTemplate.ComponentRole.Simulator;
            Melvofen_ComponentTemplate.Logger.IsSilent = false;
            Settings_Melvofen.RecordEnabled = false;
            Settings_Melvofen.CaptureEnabled = false;
            // Units are read here and again in BeforeSolveInstance, so a change of document units
            // is picked up on the next solve.
            _DocumentUnits = GetUnits();
        }

        #region Inputs / outputs
        /// <summary>
        /// These index fields receive the values returned by the param managers: inputs become 0, 1
        /// and 2, and outputs become 0 and 1. The field named ReSetActiveAgents holds the
        /// AgentInstances output index.
        /// </summary>
        private int ComponentParam_Network;
        private int ComponentParam_SimulationSteps;
        private int ComponentParam_RunSimulation;
        private int ComponentParam_ReSetActiveAgents;
        private int Param_Message;
        /// <summary>
        /// The sandbox is created eagerly and replaced in CleanUp. ClippingBox and
        /// DrawViewportMeshes check its _IsReady flag before touching its environment or ground
        /// cells.
        /// </summary>
        private Melvofen_Physics_Simulation _PhysicsSimulationSandbox = new Melvofen_Physics_Simulation();
        /// <summary>
        /// CleanUp empties these collections in place with Clear rather than replacing them, so
        /// each must already be non-null when CleanUp runs.
        /// </summary>
        private Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> _AgentSourceDictionary;
        /// <summary>
        /// This list is public and is iterated by DrawViewportMeshes on every redraw.
        /// </summary>
        public List<Melvofen_Physics_AgentInstance> _ActiveAgentInstances;
        private List<Melvofen_Physics_AgentInstance> _InActiveAgent;
        private List<Point3d> _ExitLocations;
        /// <summary>
        /// CleanUp replaces the export object with a fresh one. The position and exit lists below
        /// are passed directly to DrawPoints in DrawViewportWires.
        /// </summary>
        private Melvofen_Physics_SimulationData RTData_Export;
        private List<Melvofen_Physics_AgentInstance> RTData_ActiveAgentInstances;
        private List<Point3d> RTData_AgentPositions;
        private List<Point3d> RTData_ExitLocations;

        #endregion

        #region Sim feild states
        // ================== =================
        private bool simIsRunning = false;
        /// <summary>
        /// CleanUp sets this flag and simIsRunning to true together.
        /// </summary>
        private bool simShouldPause = false;
        // ================== =================
        #endregion

        #region Attributes
        public override void CreateAttributes()
        {
            // Menu labels and actions are paired by position. The ResetMenuItem entry runs
            // ScheduleAgentPedestrianMod and "Settings" runs OpenMelvofenSettings, so both lists
            // must keep the same length and order. The last three actions back the play, pause and
            // step controls.
            m_attributes = new Melvofen_SimulatorAttributes(
                this,
                new List<string>() { ResetMenuItem, "Settings" },
                new List<Action>() { new Action(this.ScheduleAgentPedestrianMod), new Action(OpenMelvofenSettings) },
                new Action(PlaySimulation),
                new Action(PauseSimulation),
                new Action(StepSimulation));
        }
        #endregion

        #region Customization
        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PhysSimulator_Main;
        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("dc444008-dce0-4926-bfce-a53e7c24665b");
        #endregion

        #region (de)serialization

        /// <summary>
        /// Every key written here must match its key in Read exactly; the order of calls doesn't
        /// matter because values are fetched by name. Some keys differ from their members, such as
        /// "_LastColorIndex" for logIdx and "LegacyToolset" for Primary_Template_Mode. Renaming a
        /// key breaks loading of files saved earlier.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("MainVisibility", Melvofen_ComponentTemplate._Visible);
            writer.SetBoolean("_Counter", Melvofen_ComponentTemplate._Counter);
            writer.SetDrawingColor("AgentVisualizationColor", _AgentVisualizationColor);
            writer.SetInt32("_LastColorIndex", Settings_Melvofen.logIdx);
            writer.SetInt32("UnitSystemIndex", Settings_Melvofen.UnitSystemIndex);
            writer.SetBoolean("AgentMod", _AgentMod);
            writer.SetInt32("LegacyToolset", Primary_Template_Mode);
            writer.SetString("ExportPrefix", Settings_Melvofen.ExportPrefix);
            writer.SetInt32("PhysicsSimulationSteps", _PhysicsSimulationSteps);
            writer.SetString("ExportDirectory", Settings_Melvofen.ExportDirectory);
            writer.SetDrawingColor("MeshMarkerVisualizationColor", _MeshMarkerVisualizationColor);
            // The color count is stored so Read knows how many indexed keys to try.
            writer.SetInt32("Visualizer__GradientColorsCount", Visualizer__GradientColors.Count);
            writer.SetDouble("VisualAgentRadius", _VisualAgentRadius);
            
            int _E;
            // Each gradient color is converted from Eto to System.Drawing and stored under its
            // index. For example, three colors produce the keys ending in _0, _1 and _2.
            for (_E = 0; _E < Visualizer__GradientColors.Count; _E++)
            {
                writer.SetDrawingColor("Visualizer__GradientColor_" + _E.ToString(), CTOOLS.ConvToDraw(Visualizer__GradientColors[_E]));
            }
            
            return base.Write(writer);
        }



        /// <summary>
        /// Each TryGet leaves its ref target unchanged when the key is absent. A file lacking a key
        /// therefore keeps the current value, which for static members is whatever the constructor
        /// or another instance last set.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            reader.TryGetBoolean("_Counter", ref Melvofen_ComponentTemplate._Counter);
            reader.TryGetDouble("VisualAgentRadius", ref _VisualAgentRadius);
            List<Eto.Drawing.Color> _GradientColors = new List<Eto.Drawing.Color>();
            // If the count key is missing, _Int stays 0, the loop below runs zero times, and the
            // gradient list ends up empty.
            int _Int = 0;
            reader.TryGetInt32("Visualizer__GradientColorsCount", ref _Int);
            reader.TryGetDrawingColor("MeshMarkerVisualizationColor", ref _MeshMarkerVisualizationColor);
            reader.TryGetDrawingColor("AgentVisualizationColor", ref _AgentVisualizationColor);
            reader.TryGetBoolean("AgentMod", ref _AgentMod);
            reader.TryGetInt32("UnitSystemIndex", ref Settings_Melvofen.UnitSystemIndex);
            reader.TryGetBoolean("MainVisibility", ref Melvofen_ComponentTemplate._Visible);
            reader.TryGetString("ExportDirectory", ref Settings_Melvofen.ExportDirectory);
            reader.TryGetInt32("LegacyToolset", ref Primary_Template_Mode);
            reader.TryGetString("ExportPrefix", ref Settings_Melvofen.ExportPrefix);
            reader.TryGetInt32("_LastColorIndex", ref Settings_Melvofen.logIdx);
            reader.TryGetInt32("PhysicsSimulationSteps", ref _PhysicsSimulationSteps);

            int _i;
            // A missing indexed key is skipped, not padded. With a count of 3 and key _1 absent,
            // the list holds two colors, and the former _2 color moves to index 1.
            for (_i = 0; _i < _Int; _i++)
            {
                // White is only the placeholder passed by ref; it is overwritten when the key
                // exists.
                Color _Colosr = System.Drawing.Color.White;
                bool _1Exists = reader.TryGetDrawingColor("Visualizer__GradientColor_" + _i.ToString(), ref _Colosr);
                if (_1Exists == true)
                {
                    _GradientColors.Add(CTOOLS.ConvToEto(_Colosr));
                }

            }

            // The gradient list is replaced wholesale, not merged, even when nothing was read.
            Visualizer__GradientColors = _GradientColors;

            return base.Read(reader);
        }
        #endregion

        #region prapare visualization
        /// <summary>
        /// Property that describes the bounding box for the clipping plane UI
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Until the sandbox is ready, BoundingBox.Empty is returned, so the component
                // contributes no clipping extents.
                if (_PhysicsSimulationSandbox._IsReady == true)
                {
                    // The box is grown on every side by 10% of its diagonal length. For example, a
                    // 30×40×0 box has a diagonal of 50, so it is inflated by 5 and becomes
                    // 40×50×10.
                    BoundingBox _BBox = _PhysicsSimulationSandbox._Environment._Boundary.GetBoundingBox(false);
                    var _diag = _BBox.Diagonal;
                    _BBox.Inflate(_diag.Length * 0.1);

                    return _BBox;
                } else 
                {
                    return BoundingBox.Empty;
                }
            }
        } 
        #endregion

        #region Input and output
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only three inputs are registered. Steps default to 10 and the play toggle to false,
            // so both may be left unconnected.
            ComponentParam_Network = pManager.AddGenericParameter("PhysicsEnvironment", "PhysicsEnvironment", "Network Environment to Solve ", GH_ParamAccess.item);
            ComponentParam_SimulationSteps = pManager.AddIntegerParameter("SimulationSteps", "SimulationSteps", "Define rate of simulation", GH_ParamAccess.item, 10);
            ComponentParam_RunSimulation = pManager.AddBooleanParameter("PlaySimulation", "PlaySimulation", "Triggers simulation to iterate over", GH_ParamAccess.item, false);

            // The loop runs over every registered input, so any input added above also gets a
            // faint wire.
            for (int _i = 0; _i < pManager.ParamCount; _i++)
            {
                pManager[_i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            ComponentParam_ReSetActiveAgents = pManager.AddGenericParameter("AgentInstances", "AgentInstances", "Agent Instances", GH_ParamAccess.item);
            Param_Message = pManager.AddTextParameter("Message", "Message", "Message", GH_ParamAccess.item);
        }

        #endregion

        #region Solve Instance

        /// <summary>
        /// called before the SolveInstance method
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // This runs before each SolveInstance. ActiveRole is static and shared, so it is set
            // to Simulator again here in case another component has changed it.
            _DocumentUnits = GetUnits();
            base.Message = GetVersion();
            Melvofen_ComponentTemplate.Logger.Log("Solving physics simulation", "Simulator");
            Melvofen_ComponentTemplate.ActiveRole = Melvofen_ComponentTemplate.ComponentRole.Simulator;
        }

        /// <summary>
        /// called after the SolveInstance method
        /// </summary>
        protected override void AfterSolveInstance()
        {
            Melvofen_ComponentTemplate.Logger.Log("Physics simulation solved", "Simulator");
            base.AfterSolveInstance();
        }
        /// <summary>
        /// Draws geometry into Rhino's viewports that is not commited 
        /// into Rhino's document. This is useful for custom visualization
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Any exception thrown while drawing the points is logged rather than allowed to abort
            // the redraw.
            try
            {
                // Agent positions are drawn in the agent color and exit locations in the marker
                // color. Both use the point size from _VisualAgentRadius cast to float.
                args.Display.DrawPoints(RTData_AgentPositions, PointStyle.RoundSimple, (float)(this._VisualAgentRadius), this._AgentVisualizationColor);
                args.Display.DrawPoints(RTData_ExitLocations, PointStyle.RoundSimple, (float)(this._VisualAgentRadius), this._MeshMarkerVisualizationColor);
            }
            catch (Exception _Exc)
            {
                Melvofen_ComponentTemplate.Logger.Log("Error displaying agent visualization: " + _Exc.Message, "Error");
            }
        }
        /// <summary>
        /// Draws geometry into Rhino's viewports that is not commited 
        /// into Rhino's document. This is useful for custom visualization
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            // Readiness is checked first, then the static _Visible flag. The constructor sets that
            // flag false and Read restores it from "MainVisibility".
            if (_PhysicsSimulationSandbox._IsReady != true)
            {
                return;
            }

            if (Melvofen_ComponentTemplate._Visible == false) return;
            // Cells with a null or invalid mesh are skipped. Exceptions from a single cell are
            // swallowed so the remaining cells still draw.
            foreach (var item in _PhysicsSimulationSandbox._GroundCells.Values)
            {
                try
                {
                    if (item._MeshCell == null) continue;
                    if (item._MeshCell.IsValid != true) continue;
                    args.Display.DrawMeshFalseColors(item._MeshCell);
                }
                catch
                {

                }
            }

            // Both materials are built once per redraw and shared by all agents.
            DisplayMaterial materialDefault = new DisplayMaterial(this._MeshMarkerVisualizationColor);
            DisplayMaterial materialAgent = new DisplayMaterial(this._AgentVisualizationColor);
            foreach (var agent in _ActiveAgentInstances)
            {
                try
                {
                    // Hidden agents and agents with an _ActiveTime of 0 are not drawn. An empty
                    // geometry list is also skipped, which keeps the modulo below from dividing by
                    // zero.
                    if (agent._VisualRepresentation.IsVisible == false || agent._History._ActiveTime == 0) continue;
                    if (agent._VisualRepresentation._Geometry.Count == 0) continue;

                    // The drawn frame cycles with active time. With 4 geometries and an
                    // _ActiveTime of 10, index 10 % 4 = 2 is drawn.
                    var _Mesh = agent._VisualRepresentation._Geometry[agent._History._ActiveTime % agent._VisualRepresentation._Geometry.Count];
                    if (_Mesh == null) continue;
                    if (_Mesh.IsValid == false) continue;
                    // The status is compared as an exact string. Agents whose status is "Stuck"
                    // use the agent-color material, and all others use the marker-color material.
                    var _Material = agent._State._CurrentStatus == "Stuck" ? materialAgent : materialDefault;
                    // Geometry that is not a Mesh, Brep or SubD matches no case and is not drawn.
                    switch (_Mesh)
                    {
                        case Mesh _GeoMesh: args.Display.DrawMeshShaded(_GeoMesh, _Material); break;
                        case Brep _GeoBrep: args.Display.DrawBrepShaded(_GeoBrep, _Material); break;
                        case SubD _GeoSubD: args.Display.DrawSubDShaded(_GeoSubD, _Material); break;
                    }
                }
                catch (Exception _Exc)
                {
                    Melvofen_ComponentTemplate.Logger.Log("Error displaying agent visualization: " + _Exc.Message, "Error");
                    continue;
                }
            }
        }
        #endregion

        #region Deployment methods
        public override IEnumerable<string> Keywords => new string[]
        {
            "Main","Simulatior"
        };

        /// <summary>
        /// schedules the agent mode toggle on the owning document
        /// </summary>
        private void ScheduleAgentPedestrianMod()
        {
            // Nothing is scheduled when the component isn't on a document.
            GH_Document _Doc = base.OnPingDocument();
            if (_Doc == null) return;
            // The toggle is deferred to a schedule callback with a 10 ms delay, so it runs after
            // the current solution rather than inside the menu click handler.
            _Doc.ScheduleSolution(10, new GH_Document.GH_ScheduleDelegate(this.AgentPedestrianMod));
        }

        /// <summary>
        /// CleanUp resets the run. It empties the collections, replaces the sandbox and the export
        /// data, and zeroes the step counter. It also sets _ResetPending and disposes the shared
        /// buffered images.
        /// </summary>
        private void CleanUp()
        {
            this._InActiveAgent.Clear();
            RTData_ExitLocations.Clear();
            // After this replacement, ClippingBox and the draw methods read the new object's
            // _IsReady from the next redraw on.
            _PhysicsSimulationSandbox = new Melvofen_Physics_Simulation();
            _AgentSourceDictionary.Clear();
            this._ExitLocations.Clear();
            RTData_AgentPositions.Clear();
            _ResetPending = true;
            RTData_Export = new Melvofen_Physics_SimulationData();
            _StepCounter = 0;
            this.RTData_ActiveAgentInstances.Clear();
            _ActiveAgentInstances.Clear();
            simShouldPause = true;
            simIsRunning = true;

            // The bitmaps are disposed before the list is cleared, because clearing alone would
            // not release their GDI resources. Null entries are skipped.
            foreach (System.Drawing.Bitmap _Image in Settings_Melvofen.BufferedImages)
            {
                if (_Image == null) continue;
                _Image.Dispose();
            }
            Settings_Melvofen.BufferedImages.Clear();
        }
        #endregion

        #region Empty Functions
        private void AgentPedestrianMod(GH_Document _Doc)
        {
            // This flips the mode, so two toggles restore the original one. Each toggle fully
            // resets the run through CleanUp.
            _AgentMod = _AgentMod == false;
            CleanUp();
            // ExpireSolution(false) only marks the component expired. Because this runs as a
            // schedule callback, the scheduled solution that follows recomputes it.
            ExpireSolution(false);
        }

        /// <summary>
        /// The signature matches GH_ScheduleDelegate, so this method can be passed to
        /// ScheduleSolution; the document argument is not used.
        /// </summary>
        private void RefreshSolution(GH_Document _Doc)
        {
            this.ExpireSolution(false);
        }
        #endregion

        #region  Menu Items
        /// <summary>
        /// The form is non-modal, and the picker handlers write straight into the component's
        /// fields. Changes therefore apply to drawing without a recompute.
        /// </summary>
        private void AgentVisualizationOptions()
        {
            Form form = MarginSpace.MakeForm("Agent Visualization Options", 400, 800);

            #region event vars
            Label _Label_AgentColor = MarginSpace.MakeLabel("Agent Color");
            ColorPicker _ColorPicker_AgentColor = MarginSpace.MakeColorPicker(this._AgentVisualizationColor);
            Label _Label_MarkerColor = MarginSpace.MakeLabel("Marker Color");
            ColorPicker _ColorPicker_MarkerColor = MarginSpace.MakeColorPicker(this._MeshMarkerVisualizationColor);
            Label _Label_AgentRadius = MarginSpace.MakeLabel("Agent Radius");
            NumericStepper _AgentVizRadius_NumStep = MarginSpace.MakeNumericalInput(this._VisualAgentRadius, 1, 0.1, 0.1, 1);
            #endregion

            #region event definition
            _ColorPicker_AgentColor.ValueChanged += (_, __) =>
            {
                // Colors are converted from Eto to System.Drawing because the draw calls and
                // DisplayMaterial use that type.
                this._AgentVisualizationColor = CTOOLS.ConvToDraw(_ColorPicker_AgentColor.Value);
            };
            _ColorPicker_MarkerColor.ValueChanged += (_, __) =>
            {
                this._MeshMarkerVisualizationColor = CTOOLS.ConvToDraw(_ColorPicker_MarkerColor.Value);
            };
            _AgentVizRadius_NumStep.ValueChanged += (_, __) =>
            {
                // Only a radius change forces an immediate redraw of the active document's views.
                // Color changes appear on the next redraw.
                this._VisualAgentRadius = (float)_AgentVizRadius_NumStep.Value;
                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            };
            #endregion

            #region define GUI stuff
            // Create the layout
            var box = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 5),
                Padding = new Eto.Drawing.Padding(5),
                Rows =
                {
                    // first row : Agent Color
                    new TableRow(
                        new TableCell() { ScaleWidth = true },
                        _Label_AgentColor,
                        _ColorPicker_AgentColor,
                        new TableCell() { ScaleWidth = true }
                    ),
                    // second row : Marker Color
                    new TableRow(
                        new TableCell() { ScaleWidth = true },
                        _Label_MarkerColor,
                        _ColorPicker_MarkerColor,
                        new TableCell() { ScaleWidth = true }
                    ),
                    // Third row: Agent Vizulatior Radius 
                    new TableRow(
                        new TableCell() { ScaleWidth = true },
                        _Label_AgentRadius,
                        _AgentVizRadius_NumStep,
                        new TableCell() { ScaleWidth = true }
                    ),
                    new TableRow(
                        new TableCell() { ScaleWidth = true }
                    )
                }
            };

            // The outer layout centers the group between two cells that scale to the available
            // width.
            var layout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 5),
                Padding = new Eto.Drawing.Padding(5),
                Rows =
                {
                    new TableRow(
                        new TableCell() { ScaleWidth = true },
                        MarginSpace.MakeGroup("Agent Visualization", box),
                        new TableCell() { ScaleWidth = true }
                    )
                }
            };
            #endregion
            // set form layout
            form.Content = layout;
            // show form
            if (MarginSpace.IsFormOpen == true) return;
            // Show is reached only when the preceding check finds no form flagged open. A form
            // built while another is open is dropped without being shown, and the flag is set only
            // after Show.
            form.Show();
            MarginSpace.IsFormOpen = true;
        }
        #endregion

    }
}
