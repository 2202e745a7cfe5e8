/*
 * Wraps a network-based agent simulation as a Grasshopper component that takes a location input, a
 * play toggle and a verbosity integer, and exposes a simulation output and a text information
 * output. Agent and point-cloud collections held in fields feed the viewport: DrawViewportWires
 * draws network curves and origin, destination and goal points, while DrawViewportMeshes draws the
 * current geometry frame of each active agent. Write and Read persist display and UI settings
 * under named keys. ScheduleReset, reached from the right-click menu, defers ResetCallback, which
 * flips the pause flag, rebuilds all simulation state through ResetSolution and expires the
 * solution.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BellaNex.Parameters;
using GH_IO.Serialization;
using BellaNex.Functions;
using BellaNex.Properties;
using Rhino.Display;
using Rhino.Geometry;
using static BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.UIUX;
using Grasshopper;


namespace BellaNex.Archive.v1._1._0.SimulationComponents.Network
{
    /// <summary>
    /// Marked obsolete, so the compiler warns wherever it is referenced; a hidden Exposure keeps it
    /// off the toolbar, while its fixed ComponentGuid lets existing documents still resolve it.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Run Simulation component instead.")]
    public class RunNetworkSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Indexes returned by the parameter managers follow registration order: location is 0,
        /// play 1 and verbosity 2.
        /// </summary>
        private int nLocationInput;
        private int nValueInput;
        private int nPlayInput;
        /// <summary>
        /// Output indexes, also in registration order: the simulation output is 0 and the
        /// information output is 1.
        /// </summary>
        private int nSimOutput;
        private int nInformationOutput;
        /// <summary>
        /// Replaced by a fresh instance in ResetSolution; ClippingBox and DrawViewportMeshes read
        /// aiz on it to decide whether there is anything to show.
        /// </summary>
        private Melvofen_Network_Simulation _Simulation = new Melvofen_Network_Simulation();
        /// <summary>
        /// Emptied on reset together with every agent list and point cloud below.
        /// </summary>
        private Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _AgentDictionary;
        /// <summary>
        /// Public, and iterated by DrawViewportMeshes on every redraw, so its contents must stay
        /// valid between solves.
        /// </summary>
        public List<Melvofen_Network_AgentInstance> _ActiveAgentInstances;
        private List<Melvofen_Network_AgentInstance> _ActiveAgentInstancesWithGoal;
        private List<Point3d> _ReferencePointCloud;
        private Melvofen_Network_SimulationData _SimulationData;
        private List<Melvofen_Network_AgentInstance> _AllAgentInstances;
        /// <summary>
        /// DrawViewportWires draws these three clouds as points in PrimaryColor, SecondaryColor and
        /// borderColor respectively.
        /// </summary>
        private List<Point3d> _OriginPointCloud;
        private List<Point3d> _DestinationPointCloud;
        private List<Point3d> _GoalsPointCloud;
        private List<Point3d> _SetWaitTimeAreaPointCloud;
        /// <summary>
        /// ResetSolution sets both flags to true.
        /// </summary>
        private bool _Play;
        private bool _IsFirstSolveForSingleStep;

        
        public RunNetworkSimulation()
            : base(
                INSTANCE_NAME: MelvofenStrings.RunSimulationAgents_NAME, 
                INSTANCE_NICK_NAME: MelvofenStrings.RunSimulationAgents_NICK_NAME, 
                INSTANCE_DESCRIPTION: MelvofenStrings.RunSimulationAgents_DESCRIPTION, 
                INSTANCE_CATEGORY: MelvofenStrings.COMPONENT_CATEGORY, 
                INSTANCE_SUBCATEGORY: MelvofenStrings.COMPONENT_SUBCATEGORY_SIM)
        {
            // SharedLogger, PerformanceTimer, ActiveSettings and both toggles are reached through
            // the template type name, so they are static and shared by every component built on
            // the template; a value set here also applies to those others until something
            // overwrites it.
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger._Component = this;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.adf = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.adg = false;
            Parameters.adj = false;
            Parameters.adk = false;
            Parameters.adl = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.PerformanceTimer._Enabled = false;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ActiveSettings = BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ComponentSettings.CellularAutomaton;
            // FirstToggleDefault set to true means network curves are drawn in DrawViewportWires
            // from the start.
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault = true;
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault = true;
            statusText = GetUnits();
        }
        // Additional options in the component's right-click menu
        
        public override void CreateAttributes()
        {
            // Menu labels and actions pair by position: placeholderText runs ScheduleReset and the
            // settings option runs OpenMelvofenSettings. The last three delegates are the play,
            // pause and step handlers.
            m_attributes = new ToggleComponentAttributes(this, new List<string>() { placeholderText, MelvofenStrings.KOVASETTINGS_CUSTOMOPTION }, new List<Action> { ScheduleReset, OpenMelvofenSettings }, PlaySimulation, PauseSimulation, StepSimulation);
        }
        
        /// <summary>
        /// Keys come from MelvofenStrings and XSTRING constants, and Read looks up the same keys,
        /// so renaming a constant stops saved documents from restoring that value.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            // Serialisation Functions
            writer.SetInt32(MelvofenStrings.DEFAULTINDEX_VARIABLENAME, FirstCount);
            writer.SetString(MelvofenStrings.SELECTED_UILANGUAGE_VARIABLENAME, Parameters.h);
            writer.SetInt32(XSTRING.LM_WORKINGUNITS, Parameters.e);
            writer.SetBoolean(MelvofenStrings.STARTED_VARIABLENAME, isPaused);
            writer.SetBoolean(MelvofenStrings.ISVARIANTWIRELESS_VARIABLENAME, BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault);
            // The color count is written before the colors so that Read knows how many
            // UserColor_{i} entries to try.
            writer.SetInt32(XSTRING.LM_NUMUSERCOLORS, GradientColors.Count);
            for (int i = 0; i < GradientColors.Count; i++)
            {
                writer.SetDrawingColor($"UserColor_{i}", UiTheme.ToSystemColor(GradientColors[i]));
            }

            writer.SetInt32(MelvofenStrings.NWORKERNODES_VARIABLENAME, Parameters.adm);
            writer.SetDrawingColor(MelvofenStrings.NO_PATH_COLOR_VARIABLENAME, PrimaryColor);
            writer.SetInt32(MelvofenStrings.DEFAULTDURATIONINDEX_VARIABLENAME, SecondCount);
            writer.SetBoolean(MelvofenStrings.MOD_WITH_SHIFT_VARIABLENAME, BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault);
            writer.SetString(MelvofenStrings.INTERNALID_VARIABLENAME, Parameters.g);
            writer.SetDouble(MelvofenStrings.DEFAULTPOINTSIZE_VARIABLENAME, ScaleValue);
            writer.SetDrawingColor(MelvofenStrings.DEFAULTPIXELSCALE_VARIABLENAME, SecondaryColor);
            // The base writer runs after this component's own keys have been written.
            return base.Write(writer);
        }

        /// <summary>
        /// Each TryGet leaves its field unchanged when the key is absent, so a document lacking a
        /// key keeps the current value. The read order differs from Write, but only the keys
        /// matter.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            // Deserialisation Functions
            reader.TryGetInt32(MelvofenStrings.DEFAULTINDEX_VARIABLENAME, ref FirstCount);
            reader.TryGetDrawingColor(MelvofenStrings.NO_PATH_COLOR_VARIABLENAME, ref PrimaryColor);
            int count = 0;
            reader.TryGetInt32(XSTRING.LM_NUMUSERCOLORS, ref count);
            List<Eto.Drawing.Color> drawingColors = new List<Eto.Drawing.Color>();
            // Missing colors are skipped, not replaced: with a stored count of 3 and UserColor_1
            // absent, GradientColors ends up with 2 entries, and the former index 2 moves to index
            // 1.
            for (int i = 0; i < count; i++)
            {
                System.Drawing.Color storedColor = System.Drawing.Color.White;
                var colorFound = reader.TryGetDrawingColor($"UserColor_{i}", ref storedColor);
                if (colorFound)
                    drawingColors.Add(UiTheme.ToEtoColor(storedColor));
            }
            // GradientColors is replaced even when the count is 0, which leaves it empty.
            GradientColors = drawingColors;
            reader.TryGetInt32(XSTRING.LM_WORKINGUNITS, ref Parameters.e);
            reader.TryGetDouble(MelvofenStrings.DEFAULTPOINTSIZE_VARIABLENAME, ref ScaleValue);
            reader.TryGetInt32(MelvofenStrings.DEFAULTDURATIONINDEX_VARIABLENAME, ref SecondCount);
            reader.TryGetInt32(MelvofenStrings.NWORKERNODES_VARIABLENAME, ref Parameters.adm);
            reader.TryGetDrawingColor(MelvofenStrings.DEFAULTPIXELSCALE_VARIABLENAME, ref SecondaryColor);
            reader.TryGetBoolean(MelvofenStrings.STARTED_VARIABLENAME, ref isPaused);
            reader.TryGetBoolean(MelvofenStrings.ISVARIANTWIRELESS_VARIABLENAME, ref BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SecondToggleDefault);
            reader.TryGetString(MelvofenStrings.SELECTED_UILANGUAGE_VARIABLENAME, ref Parameters.h);
            reader.TryGetBoolean(MelvofenStrings.MOD_WITH_SHIFT_VARIABLENAME, ref BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault);
            reader.TryGetString(MelvofenStrings.INTERNALID_VARIABLENAME, ref Parameters.g); 

            return base.Read(reader);
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                BoundingBox boundingBox = BoundingBox.Empty;

                // While aiz is false the box stays empty. Otherwise it grows by twice its diagonal
                // length in all directions: an environment box 10 by 0 by 0 has a diagonal of 10,
                // so it is inflated by 20 and spans 50 along X.
                if (_Simulation.aiz)
                {
                    boundingBox = _Simulation._Environment.aix;
                    boundingBox.Inflate(boundingBox.Diagonal.Length * 2);
                }

                return boundingBox;
            }
        }
        
        // The following methods are used to register the input and output parameters of the component
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The location input has no default value, while play defaults to false and verbosity
            // to 0.
            nLocationInput = pManager.AddGenericParameter(
                name: MelvofenStrings.SIMINPUT_LOCATION_NAME, 
                nickname: MelvofenStrings.SIMINPUT_LOCATION_NAME, 
                description: MelvofenStrings.SIMINPUT_LOCATION_DESCRIPTION, 
                access: GH_ParamAccess.item);
            nPlayInput = pManager.AddBooleanParameter(MelvofenStrings.SIM_INPUT_PLAY_NAME, MelvofenStrings.SIM_INPUT_PLAY_NAME, MelvofenStrings.SIM_INPUT_PLAY_DESCRIPTION, GH_ParamAccess.item, false);
            nValueInput = pManager.AddIntegerParameter(MelvofenStrings.SIMINPUT_VERBOSITY_NAME, MelvofenStrings.SIMINPUT_VERBOSITY_NAME, MelvofenStrings.SIMINPUT_VERBOSITY_DESCRIPTION, GH_ParamAccess.item, 0);
            
            // Every registered input shows a faint wire.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            nSimOutput = pManager.AddGenericParameter(
                name: MelvofenStrings.SIMOUTPUT_NAME,
                nickname: MelvofenStrings.SIMOUTPUT_NAME,
                description: MelvofenStrings.SIMOUTPUT_DESCRIPTION,
                access: GH_ParamAccess.item);
            nInformationOutput = pManager.AddTextParameter(
                name: MelvofenStrings.INFORMATION_OUTPUT_NAME,
                nickname: MelvofenStrings.INFORMATION_OUTPUT_NAME,
                description: MelvofenStrings.INFORMATION_OUTPUT_DESCRIPTION,
                access: GH_ParamAccess.item);
        }
        protected override void BeforeSolveInstance()
        {
            base.Message = GetVersion();
            statusText = GetUnits();
            // Logging and ActiveSettings are refreshed on each solve. Because ActiveSettings is
            // shared, any value another component left there is overwritten with CellularAutomaton
            // before this one solves.
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.a(MelvofenStrings.END_OF_SIM_KAAMELASISTEMA, MelvofenStrings.END_OF_SIM_KAAMELASISTEMA_WARNING);
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ActiveSettings = BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.ComponentSettings.CellularAutomaton;
        }
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.a(MelvofenStrings.SIMCOMPLETE_KAAMELASISTEMA, MelvofenStrings.SIMCOMPLETE_KAAMELASISTEMA_WARNING);
        }
        /// <summary>
        /// Draws any wires here
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Network curves are drawn only when FirstToggleDefault is true and both the
            // simulation and its environment exist.
            if (BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.FirstToggleDefault == true)
            {
                bool flag = this._Simulation == null || this._Simulation._Environment == null;
                if (!flag)
                {
                    bool flag2 = this._Simulation._Environment.aiv != null && this._Simulation._Environment.aiv.Count > 0;
                    if (flag2)
                    {
                        foreach (Melvofen_Network_Curve regionInfo in this._Simulation._Environment.aiv)
                        {
                            // Each curve gets its own try block, so a curve that throws is skipped
                            // and the loop continues. Null or invalid curves and curves with an
                            // empty DisplayColor are also skipped.
                            try
                            {
                                bool flag3 = regionInfo.PathCurve == null;
                                if (!flag3)
                                {
                                    bool isValid = regionInfo.PathCurve.IsValid;
                                    if (isValid)
                                    {
                                        bool flag4 = regionInfo.DisplayColor.IsEmpty;
                                        if (!flag4)
                                        {
                                            args.Display.DrawCurve(regionInfo.PathCurve, regionInfo.DisplayColor, 2);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            // The three point clouds are drawn whatever value FirstToggleDefault holds.
            args.Display.DrawPoints(this._OriginPointCloud, PointStyle.RoundSimple, (float)ScaleValue, PrimaryColor);
            args.Display.DrawPoints(this._DestinationPointCloud, PointStyle.RoundSimple, (float)ScaleValue, SecondaryColor);
            args.Display.DrawPoints(this._GoalsPointCloud, PointStyle.RoundSimple, (float)ScaleValue, borderColor);
            base.DrawViewportWires(args);
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            // Agent geometry is drawn only when aiz is true on the simulation.
            if (!_Simulation.aiz) return;
            DisplayMaterial displayMaterialActive = new DisplayMaterial(PrimaryColor);
            DisplayMaterial displayMaterialInactive = new DisplayMaterial(SecondaryColor);
            foreach (Melvofen_Network_AgentInstance agent in _ActiveAgentInstances)
            {
                try
                {
                    if (!agent.Character.a) continue;
                    // Agents at active time 0 are skipped. Agents with no geometry are skipped
                    // too, which also keeps the modulo below from dividing by zero.
                    if (agent._History._ActiveTime == 0) continue;
                    if (agent.Character._Geometry.Count == 0) continue;
                    // The geometry cycles with active time: with 3 frames and an active time of 7,
                    // index 7 % 3 = 1 is shown.
                    GeometryBase objGeometryBase = agent.Character._Geometry[agent._History._ActiveTime % agent.Character._Geometry.Count];
                    if (objGeometryBase == null) continue;
                    if (!objGeometryBase.IsValid) continue;

                    // Agents whose status equals AGENT_STATUS_INACTIVE get the PrimaryColor
                    // material, and all others get SecondaryColor.
                    DisplayMaterial displayMaterial = agent._State._CurrentStatus == MelvofenStrings.AGENT_STATUS_INACTIVE ? displayMaterialActive : displayMaterialInactive;

                    // Only Mesh, Brep and SubD geometry is drawn; any other type falls through the
                    // switch without drawing.
                    switch (objGeometryBase)
                    {
                        case Mesh mesh:
                            args.Display.DrawMeshShaded(mesh, displayMaterial);
                            break;
                        case Brep brep:
                            args.Display.DrawBrepShaded(brep, displayMaterial);
                            break;
                        case SubD subD:
                            args.Display.DrawSubDShaded(subD, displayMaterial);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failing agent is logged, and the loop moves on to the next agent.
                    BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate.SharedLogger.a(MelvofenStrings.ERROR_KAAMELASISTEMA + ex.Message, MelvofenStrings.ERROR);
                }
            }
        }
        public override IEnumerable<string> Keywords
        {
            get
            {
                string[] routingKeywords = new string[2]
                {
                    MelvofenStrings.SIM_KEYWORD,
                    MelvofenStrings.RUNSIMULATION_KEYWORD
                };
                return routingKeywords;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// The icon for the component.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.ResourceImage30;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component.
        /// Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid(MelvofenStrings.COMPONENT_GUID_RUNSIM); }
        }
        
        private void ScheduleReset()
        {
            // Defers the reset through the document scheduler with a 5000 millisecond delay
            // instead of resetting inside the menu click. Nothing is scheduled when the component
            // belongs to no document.
            var ghDoc = OnPingDocument();
            if (ghDoc != null)
                ghDoc.ScheduleSolution(5000, new GH_Document.GH_ScheduleDelegate(this.ResetCallback));
        }
        private void ResetSolution()
        {
            // Builds a new simulation and simulation data object and empties every agent
            // collection and point cloud, so the next solve starts from nothing. UpdateCounter
            // returns to 0, and IsAutoRun, _Play and _IsFirstSolveForSingleStep become true.
            this._Simulation = new Melvofen_Network_Simulation();
            this._IsFirstSolveForSingleStep = true;
            this._ActiveAgentInstances.Clear();
            this._ActiveAgentInstancesWithGoal.Clear();
            this._ReferencePointCloud.Clear();
            this._SimulationData = new Melvofen_Network_SimulationData();
            this._AgentDictionary.Clear();
            this._AllAgentInstances.Clear();
            this._OriginPointCloud.Clear();
            this._DestinationPointCloud.Clear();
            this._GoalsPointCloud.Clear();
            this._SetWaitTimeAreaPointCloud.Clear();
            UpdateCounter = 0;
            IsAutoRun = true;
            this._Play = true;
        }
        private void ExpireCallback(GH_Document doc)
        {
            // Expires the component on a scheduled solution without resetting any state.
            this.ExpireSolution(false);
        }
        private void ResetCallback(GH_Document doc)
        {
            // The pause flag is flipped before the reset. ExpireSolution(false) then marks the
            // component expired without starting a solution of its own, and the scheduled solution
            // that invoked this callback recomputes it.
            isPaused = !isPaused;
            this.ResetSolution();
            this.ExpireSolution(false);
        }
    }
}
