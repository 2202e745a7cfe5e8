/*
 * Wraps a network agent simulation in a Grasshopper component that is marked obsolete and hidden
 * from the toolbar. Its buttons call Solve, which schedules WakeUp on the document. WakeUp flips
 * IsDisabled, calls ClearData to empty every agent and point list and replace the simulation
 * object, then expires the component so the next solution starts from that empty state. Display
 * settings (three colors and Threshold, used as the point size) are edited in an Eto window, saved
 * by Write and restored by Read, and consumed by DrawViewportWires. ClippingBox and the preview
 * both read whichever simulation object ClearData last assigned.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using GH_IO.Serialization;
using BellaNex.Domain.Network;
using BellaNex.Components.Network;

using Rhino.Geometry;
using System.Drawing;
using System;
using System.Collections.Generic;

using static BellaNex.Archive.v1._1._0.UIUX.EtoFormsUI;
using static BellaNex.Functions.Shared.HelperFunctions;

namespace BellaNex.Archive.v1._0._0
{
    /// <summary>
    /// The attribute makes the compiler warn wherever this type is referenced; together with the
    /// hidden exposure below, the component is kept out of the toolbar.
    /// </summary>
    [Obsolete("This component has been archived and is no longer supported. Please use the latest version of the Run Network Simulation component.")]
    public class RunNetworkSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Passes the display name, nickname, description and the two category constants to the
        /// template base, then sets the DiagnosticLog, PerformanceTimer and Settings flags to false
        /// and registers this instance as the DiagnosticLog component.
        /// </summary>
        public RunNetworkSimulation() : base("Run Network Simulation", "R.Net",
            "Run the simulation to gain insights.",
            Main_Category, NetworkModel_Category)
        {
            DiagnosticLog.sk = false;
            Settings.IsCapturing = false;
            DiagnosticLog.sj = false;
            PerformanceTimer._Enabled = false;
            Settings.KeepFramesForGif = false;
            DiagnosticLog._Component = this;
            Settings.SaveFrameFiles = false;
        }

        #region parameters  
        /// <summary>
        /// Indices returned by the parameter managers, in registration order; the last two belong
        /// to outputs, not inputs.
        /// </summary>
        int _IDX_P_Environment;
        int _IDX_P_SaveAt;
        int _IDX_P_Save;
        int _IDX_P_Environments;
        int _IDX_P_PauseAt;
        /// <summary>
        /// ClearData replaces this object rather than clearing it, so any code that reads
        /// _Simulation at call time, including the dialog's event handlers, sees the newest
        /// instance.
        /// </summary>
        Melvofen_Network_Simulation _Simulation = new Melvofen_Network_Simulation();
        /// <summary>
        /// Groups agent instances by node position; Point3d keys match only on identical X, Y and
        /// Z, so positions that differ by rounding get separate entries.
        /// </summary>
        Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _NodeInstanceMapping = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>();
        public List<Melvofen_Network_AgentInstance> _ActiveAgentInstances = new List<Melvofen_Network_AgentInstance>();
        List<Melvofen_Network_AgentInstance> _NewlyActivatedAgents = new List<Melvofen_Network_AgentInstance>();
        List<Point3d> _ArrivedAgents = new List<Point3d>();
        Melvofen_Network_SimulationData _DumpFile = new Melvofen_Network_SimulationData();

        /// <summary>
        /// Working lists that ClearData empties together with the agent lists; the source, target
        /// and path lists are the ones drawn in the viewport.
        /// </summary>
        List<Melvofen_Network_AgentInstance> _AgentsToDelete = new List<Melvofen_Network_AgentInstance>();
        List<Point3d> _SourcePoints = new List<Point3d>();
        List<Point3d> _TargetPoints = new List<Point3d>();
        List<Point3d> _PathPoints = new List<Point3d>();
        List<Point3d> _LocalXtremas = new List<Point3d>();


        /// <summary>
        /// Within this class both flags are only ever set, to true, in ClearData.
        /// </summary>
        bool ToggleReset = false;
        bool ToggleCleared = false;
        #endregion

        #region construct
        /// <summary>
        /// Builds the button attributes: the captions (the version Message and _Playing) and the
        /// actions (Solve and OpenNetworkVisibilitySettings) are passed in the same order, followed
        /// by the play, pause and step handlers.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new ComponentButtonAttributes(this,
                new List<string> { Message, _Playing },
                new List<System.Action> { Solve, OpenNetworkVisibilitySettings }, PlaySimulation, PauseSimulation, StepSimulation);
        }
        #endregion


        #region save/read
        /// <summary>
        /// Keys do not match the fields they hold (SaveAt stores RowCount, SimulationDuration
        /// stores ColumnWidth, Analytics stores IsDisabled), so Read must use exactly these
        /// strings; base.Write runs last so the template's own state lands in the same chunk.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDrawingColor("Agents", PrimaryColor);
            writer.SetDrawingColor("Closest", SecondaryColor);
            writer.SetDouble("AgentSize", Threshold);
            writer.SetBoolean("Analytics", IsDisabled);
            writer.SetInt32("SaveAt", RowCount);
            writer.SetInt32("SimulationDuration", ColumnWidth);
            return base.Write(writer);
        }

        /// <summary>
        /// Each TryGet leaves its field unchanged when the key is absent, so files saved without a
        /// key keep the current value.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            reader.TryGetDrawingColor("Agents", ref PrimaryColor);
            reader.TryGetDrawingColor("Closest", ref SecondaryColor);
            reader.TryGetDouble("AgentSize", ref Threshold);
            reader.TryGetBoolean("Analytics", ref IsDisabled);
            reader.TryGetInt32("SaveAt", ref RowCount);
            reader.TryGetInt32("SimulationDuration", ref ColumnWidth);
            return base.Read(reader);
        }
        #endregion

        #region clipping box
        public override BoundingBox ClippingBox
        {
            get
            {
                // A ready simulation yields its environment domain grown by twice its diagonal on
                // every side, e.g. a 10 by 10 by 0 domain has a diagonal of about 14.14 and grows
                // by about 28.28; otherwise an empty box adds nothing to the clipping range.
                if (_Simulation.IsReady)
                {
                    BoundingBox a = _Simulation._Environment.EnvironmentDomain;
                    a.Inflate(a.Diagonal.Length * 2);
                    return a;
                }
                else
                {
                    return BoundingBox.Empty;
                }

            }
        }
        #endregion     

        #region register inputs/outputs
        /// <summary>
        /// Save At defaults to 1 and Save to false; the loop runs after all three are added, so
        /// every input wire draws faint.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) 
        {
            _IDX_P_SaveAt = pManager.AddIntegerParameter("Save At", "Save At", "Save simulation data every x time steps.", GH_ParamAccess.item, 1);
            _IDX_P_Environment = pManager.AddGenericParameter("Environment", "Environment", "Network Environment", GH_ParamAccess.item);
            _IDX_P_Save = pManager.AddBooleanParameter("Save", "Save", "Save analytics as files.", GH_ParamAccess.item, false);
            {
                for (int i = 0; i < pManager.ParamCount; i++)
                {
                    pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
                }
            }
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) 
        {
            // Output indices are stored the same way as inputs; the text output name and its field
            // name differ, so look them up by index, not name.
            _IDX_P_Environments = pManager.AddGenericParameter("Environments", "Environments", "Updated Environments after simulation", GH_ParamAccess.item);
            _IDX_P_PauseAt = pManager.AddTextParameter("Is console", "Is console", "Check notification on console.", GH_ParamAccess.item);
        }
        #endregion

        #region before/after
        /// <summary>
        /// Runs before each solution: refreshes the version Message and the units Note, and records
        /// a string entry keyed GH_01 on the diagnostic log.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            base.Message = GetVersion();
            Note = GetUnits();
            DiagnosticLog.AddToStringDictionary("GH_01","Load Simulation");
        }
        protected override void AfterSolveInstance() 
        {
            // The GH_02 entry is recorded before the base call, so it precedes whatever the
            // template does after a solution.
            DiagnosticLog.AddToStringDictionary("GH_02", "Saving Simulation");
            base.AfterSolveInstance();
        }
        #endregion
       
        #region Viewport
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Each point list is drawn with its own color (PrimaryColor, SecondaryColor,
            // OutlineColor) at Threshold size; empty lists draw nothing.
            args.Display.DrawPoints(_SourcePoints, Rhino.Display.PointStyle.RoundControlPoint, (float)Threshold, PrimaryColor);
            args.Display.DrawPoints(_TargetPoints, Rhino.Display.PointStyle.RoundControlPoint, (float)Threshold, SecondaryColor);
            args.Display.DrawPoints(_PathPoints, Rhino.Display.PointStyle.RoundControlPoint, (float)Threshold, OutlineColor);
            // The nested checks let the preview run before any environment or node list exists,
            // e.g. right after ClearData.
            if (_Simulation != null)
            { 
                if (_Simulation._Environment != null)
                {
                    if (_Simulation._Environment._Nodes != null && _Simulation._Environment._Nodes.Count > 0)
                    {
                        foreach (Melvofen_Network_Curve node in _Simulation._Environment._Nodes)
                        {
                            if (node.Geometry != null && node.Geometry.IsValid)
                            {
                                // Curves whose Color is empty are skipped, as are those with
                                // missing or invalid geometry; the rest are drawn two pixels
                                // thick.
                                if (!node.Color.IsEmpty)
                                {
                                    args.Display.DrawCurve(node.Geometry, node.Color, 2);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region grasshopper generated tasks
        public override IEnumerable<string> Keywords
        {
            get
            {
                return new[] { "KPS", "Run Network Simulation" };
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage30;
        /// <summary>
        /// This value identifies the component in saved definitions and must never change, or
        /// existing files lose it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2B28F6AB-6913-47CA-A48F-A7AB199EF497");
        #endregion

        #region Solve Instance
        /// <summary>
        /// Button action; scheduling WakeUp instead of calling it lets the reset happen between
        /// solutions, and nothing happens when the component is not on a document.
        /// </summary>
        private void Solve()
        {
            GH_Document doc = OnPingDocument();
            if (doc is null) return;
            doc.ScheduleSolution(0, new GH_Document.GH_ScheduleDelegate(WakeUp));
        }
        private void ClearData()
        {
            _NodeInstanceMapping.Clear();
            _ActiveAgentInstances.Clear();
            _NewlyActivatedAgents.Clear();
            _ArrivedAgents.Clear();
            // _DumpFile is replaced rather than cleared, so any reference taken earlier keeps the
            // old data.
            _DumpFile = new Melvofen_Network_SimulationData();
            _AgentsToDelete.Clear();
            _SourcePoints.Clear();
            _TargetPoints.Clear();
            _PathPoints.Clear();
            _LocalXtremas.Clear();
            // StepCount returns to 0 and IsSolutionEnabled to true so the next run starts from the
            // first step.
            StepCount = 0;
            ToggleReset = true;
            ToggleCleared = true;
            IsSolutionEnabled = true;
            _Simulation = new Melvofen_Network_Simulation();
        }
        /// <summary>
        /// Builds the display settings window; each control writes straight into a component field
        /// when its value changes.
        /// </summary>
        protected void OpenNetworkVisibilitySettings()
        {
            Eto.Forms.Form dialog = Ui.CreateWindow("Network Visualization Settings", DialogStartBoundsSmall, DialogEndBoundsSmall);
            Label label1 = Ui.CreateLabel("Active Agent Color");
            Label label2 = Ui.CreateLabel("Closest Agent Color");
            Label label3 = Ui.CreateLabel("Furthest Agent Color");
            Label label4 = Ui.CreateLabel("Agent Size Multiplier");
            Label label5 = Ui.CreateLabel("Curve Discretization");
            Label label6 = Ui.CreateLabel("Curve Mapping Intervals");
            Label label7 = Ui.CreateLabel("Default Agent Boxing Diameter");

            Eto.Forms.ColorPicker colorPicker1 = Ui.CreateColorPicker(PrimaryColor);
            // Eto colors are converted to System.Drawing colors because the preview and Write use
            // System.Drawing.Color.
            colorPicker1.ValueChanged += (a, b) => PrimaryColor = AppTheme.ToSystemColor(colorPicker1.Value);
            Eto.Forms.ColorPicker colorPicker2 = Ui.CreateColorPicker(SecondaryColor);
            colorPicker2.ValueChanged += (a, b) => SecondaryColor = AppTheme.ToSystemColor(colorPicker2.Value);
            Eto.Forms.ColorPicker colorPicker3 = Ui.CreateColorPicker(OutlineColor);
            colorPicker3.ValueChanged += (a, b) => OutlineColor = AppTheme.ToSystemColor(colorPicker3.Value);
            NumericStepper stepper1 = Ui.CreateNumericStepper(Threshold, 1, 2, 2, 0);
            // The active Rhino document redraws right away so the new point size shows without a
            // recompute.
            stepper1.ValueChanged += (a, b) => { Threshold = (float)stepper1.Value; Rhino.RhinoDoc.ActiveDoc.Views.Redraw(); };
            NumericStepper stepper2 = Ui.CreateNumericStepper(_Simulation._SimulationDefaults._Display_CurveDiscretization, 1, 2, 0, 0);
            // The lambda reads _Simulation when it fires, so after ClearData it writes into the
            // new simulation's defaults, not the one seen when the window opened.
            stepper2.ValueChanged += (a, b) => { _Simulation._SimulationDefaults._Display_CurveDiscretization = (float)stepper2.Value; Rhino.RhinoDoc.ActiveDoc.Views.Redraw(); };
            NumericStepper stepper3 = Ui.CreateNumericStepper(_Simulation._SimulationDefaults.d.T0, 0, 0, SimDuration_Unit_Default, 0);
            // The (double)(int) cast drops the fraction before storing, e.g. 3.7 becomes 3.0.
            stepper3.ValueChanged += (a, b) => { _Simulation._SimulationDefaults.d.T0 = (double)(int)stepper3.Value;  Rhino.RhinoDoc.ActiveDoc.Views.Redraw(); };
            NumericStepper stepper4 = Ui.CreateNumericStepper(_Simulation._SimulationDefaults.d.T1, 0, 0, SimDuration_Unit_Default, 0);
            stepper4.ValueChanged += (a, b) => { _Simulation._SimulationDefaults.d.T1 = (double)(int)stepper4.Value; Rhino.RhinoDoc.ActiveDoc.Views.Redraw(); };

            TableLayout settingsTable = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(10, 10),
                Padding = new Eto.Drawing.Padding(10),
                Rows =
                {
                    new TableRow(new TableCell { ScaleWidth = true }, label1, colorPicker1, new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true }, label2, colorPicker2, new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true }, label3, colorPicker3, new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true }, label4, stepper1, new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true }, label6, stepper3, new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true }, label7, stepper4, new TableCell { ScaleWidth = true })
                }
            };

            dialog.Content = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(10, 10),
                Padding = new Eto.Drawing.Padding(10),
                Rows =
                {
                    new TableRow(new TableCell { ScaleWidth = true }, Ui.CreateGroupBox("Settings", settingsTable), new TableCell { ScaleWidth = true }),
                    new TableRow(new TableCell { ScaleWidth = true })
                }
            };

            // The layout is rebuilt on every call, but the window is shown only while Ui.mn is
            // false, after which Ui.mn is set to true.
            if (Ui.mn) return;
            dialog.Show();
            Ui.mn = true;
        }
        #region GH_Buttons
        /// <summary>
        /// Has the GH_ScheduleDelegate signature so it can be passed to ScheduleSolution;
        /// ExpireSolution(false) marks the component expired without starting a solution itself.
        /// </summary>
        private void ExpireComponent(GH_Document a)
        {    
            ExpireSolution(false);
        }
        #endregion
        /// <summary>
        /// Runs from the scheduled callback: the order flip, clear, expire means the queued
        /// solution runs on emptied lists and a fresh simulation.
        /// </summary>
        private void WakeUp(GH_Document a)
        {
            // IsDisabled flips on every press, so two presses restore it; Write saves it under the
            // Analytics key.
            IsDisabled = !IsDisabled;
            ClearData();
            ExpireSolution(false);
        }
        #endregion
    }
}
