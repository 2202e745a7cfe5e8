/*
 * Runs an archived physics-based agent simulation as a hidden, obsolete Grasshopper component. The
 * GUI button schedules HandleMenuSimulationParameterChange, which expires the component, wipes
 * every agent list, disposes captured frames, replaces the simulation and flips IsDisabled; a
 * second button opens an Eto window for the two preview colors and the Threshold size. Preview
 * depends on _Simulation.IsRecording: while it is false ClippingBox is empty and
 * DrawViewportMeshes draws nothing, whereas DrawViewportWires draws archived trajectory and
 * attractor points in either case. Write and Read persist colors, size, layout integers and
 * capture settings under fixed string keys.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Domain.Physics;
using BellaNex.Properties;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using BoundingBox = Rhino.Geometry.BoundingBox;
using Color = System.Drawing.Color;
using Mesh = Rhino.Geometry.Mesh;
using Size = Eto.Drawing.Size;

namespace BellaNex.Archive.v1._0._0;

/// <summary>
/// This component is deprecated and will be removed in future versions. Please use the new Physics Simulation component instead.
/// </summary>
[Obsolete("This component is deprecated and will be removed in future versions. Please use the latest Run Physics Simulation component.")]
public class RunPhysicsSimulation : Melvofen_ComponentTemplate
{
    /// <summary>
    ///     Initializes a new instance of the RunPhysicsSimulation class.
    /// </summary>
    public RunPhysicsSimulation()
        : base(
            "LuciferianPhysicsSim",
            "Lucif",
            "Lucifer is a state-of-the-art tool for simulating agent movement in physical environments, enabling responsive modeling of multi-agent dynamics and assessment of building design performance under realistic agent-building interactions.",
            "Melvofen",
            "    Built - Environment\t   Pedestrian Simulation")
    {
        // Registers this instance with DiagnosticLog, then turns logging, console output, timing
        // and every frame-capture option off.
        DiagnosticLog._Component = this;
        DiagnosticLog.IsEnabled = false;
        DiagnosticLog.WriteToConsole = false;
        PerformanceTimer._Enabled = false;
        Settings.IsCapturing = false;
        Settings.KeepFramesForGif = false;
        Settings.SaveFrameFiles = false;
    }

    // Grasshopper component inputs and outputs

    #region Grasshopper Parameters

    //Inputs

    private int InputParam_Physics_Environment;
    /// <summary>
    /// Indices returned by the parameter managers in registration order.
    /// </summary>
    private int InputParam_Physics_Agents;
    private int InputParam_Physics_Config;

    //Outputs

    private int OutputParam_AwaitPressure;
    /// <summary>
    /// Output index for the text summary; the other output index is stored above it.
    /// </summary>
    private int OutputParam_Summary;

    #endregion

    // Main parameters

    #region Main Parameters

    private Melvofen_Physics_Simulation _Simulation = new Melvofen_Physics_Simulation();
    /// <summary>
    /// Maps an attractor position to the agents assigned to it; Point3d keys match only on
    /// identical coordinates.
    /// </summary>
    private Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> _AgentAttractorAssignments = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();
    /// <summary>
    /// Agents drawn by DrawActiveAgentInstances each mesh preview.
    /// </summary>
    public List<Melvofen_Physics_AgentInstance> _ActiveAgentInstances = new List<Melvofen_Physics_AgentInstance>();
    private List<Melvofen_Physics_AgentInstance> _InactiveAgentInstances = new List<Melvofen_Physics_AgentInstance>();
    private List<Point3d> _ActiveAgentTrajectoryPoints = new List<Point3d>();
    /// <summary>
    /// Has no initializer, so it stays null until clearActiveAgentInstances assigns a new instance.
    /// </summary>
    private Melvofen_Physics_SimulationData _SimulationData;
    /// <summary>
    /// Archived lists feed DrawViewportWires; their points are drawn even when the simulation is
    /// not recording.
    /// </summary>
    private List<Melvofen_Physics_AgentInstance> _ArchivedAgentInstances = new List<Melvofen_Physics_AgentInstance>();
    private List<Point3d> _ArchivedAgentTrajectoryPoints = new List<Point3d>();
    private List<Point3d> _ArchivedAttractorPoints = new List<Point3d>();

    #endregion

    // Utility properties

    #region Utilities

    private bool _choosingTypes;
    /// <summary>
    /// Within this class both flags are only set, to true, in clearActiveAgentInstances.
    /// </summary>
    private bool _populatingModel;

    #endregion

    #region Propterties & Methods

    /// <summary>
    /// The captions (the version Message and "GUI") and the actions (SetupPropertiesWindow and
    /// Dialog_Configuration) are passed in the same order, followed by the play, pause and step
    /// handlers.
    /// </summary>
    public override void CreateAttributes()
    {
        m_attributes = new ComponentButtonAttributes(this, new List<string> { Message, "GUI" },
            new List<Action> { SetupPropertiesWindow, Dialog_Configuration },
            PlaySimulation, PauseSimulation, StepSimulation);
    }

    public override BoundingBox ClippingBox
    {
        get
        {
            // Starts empty so nothing widens the clipping range while the simulation is not
            // recording.
            BoundingBox clippingBox = BoundingBox.Empty;
            if (_Simulation.IsRecording)
            {
                // GetBoundingBox(false) asks for the fast, not tight, box of the boundary;
                // inflation by twice the diagonal then adds margin, e.g. a 20 by 10 by 0 box has a
                // diagonal of about 22.36 and grows by about 44.72 on every side.
                clippingBox = _Simulation._Environment._Boundary.GetBoundingBox(false);
                Vector3d diag = clippingBox.Diagonal;
                clippingBox.Inflate(diag.Length * 2);
            }
            return clippingBox;
        }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        for (int i = 0; i < pManager.ParamCount; i++)
        {
            pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }
        InputParam_Physics_Environment = pManager.AddGenericParameter("Environment", "Environment", "Environment environment for the pedestrian simulation.", GH_ParamAccess.item);
        // Agents and Config carry persistent defaults of 0 and false; Environment has none.
        InputParam_Physics_Agents = pManager.AddIntegerParameter("Agents", "Agents", "List of agent types for the pedestrian simulation.", GH_ParamAccess.item, 0);
        InputParam_Physics_Config = pManager.AddBooleanParameter("Config", "Config", "Choose which agent types to simulate.", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        // Output indices are kept in the fields declared above.
        OutputParam_AwaitPressure = pManager.AddGenericParameter("Await_Pressure", "Await_Pressure", "Await_Pressure spot.", GH_ParamAccess.item);
        OutputParam_Summary = pManager.AddTextParameter("Summary", "Summary", "Summary of the simulation.", GH_ParamAccess.item);
    }

    /// <summary>
    /// Sets the version Message and units Note before each solution and logs the step.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
        ((GH_Component)this).Message = GetVersion();
        Note = GetUnits();
        DiagnosticLog.Log("BeforeSolveInstance", "RunPhysicsSimulation");
    }

    protected override void AfterSolveInstance()
    {
        // The log entry follows the base call, so it records that the base work has finished.
        base.AfterSolveInstance();
        DiagnosticLog.Log("AfterSolveInstance", "RunPhysicsSimulation");
    }

    /// <summary>
    /// Method to preview the simulation and relevant points.
    /// </summary>
    /// <param name="args">Parameters that characterize the component itself and its relation with the Grasshopper document.</param>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        base.DrawViewportWires(args);

        // Drawing errors are caught and logged so a bad point list does not throw out of the
        // preview pass.
        try
        {
            args.Display.DrawPoints(_ArchivedAgentTrajectoryPoints, PointStyle.RoundActivePoint, (float)Threshold, PrimaryColor);
            args.Display.DrawPoints(_ArchivedAttractorPoints, PointStyle.RoundActivePoint, (float)Threshold, SecondaryColor);
        }
        catch (Exception ex)
        {
            DiagnosticLog.Log("Error in DrawViewportWires: " + ex.Message, "RunPhysicsSimulation");
        }
    }

    /// <summary>
    /// Method to preview the simulation and relevant meshes.
    /// </summary>
    /// <param name="args">Parameters that characterize the component itself and its relation with the Grasshopper document.</param>
    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        // Returns before the base call, so while not recording even the default mesh preview is
        // skipped.
        if (!_Simulation.IsRecording)
            return;

        base.DrawViewportMeshes(args);
        DrawActiveAgentInstances(args);
    }

    public override IEnumerable<string> Keywords => new[] { "PedSimulation", "Physics Simulation" };

    #endregion


    #region Class properties

    // Component parameters
    /// <summary>
    /// Gets the exposure of the component when put in the toolbar of Grasshopper Canvas.
    /// This can be a bitwise combination of multiple exposure options.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// Gets the icon for the component of a specified size.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Resources.ResourceImage39;

    /// <summary>
    /// Gets the globally unique identifier (GUID) of the component.
    /// </summary>
    public override Guid ComponentGuid => new Guid("55c71256-8cd6-471f-9eb2-5cdef9f36ce2");

    #endregion


    #region UI Methods

    /// <summary>
    /// Does not open a window itself: it schedules HandleMenuSimulationParameterChange 100 ms
    /// ahead, and does nothing when the component has no document.
    /// </summary>
    private void SetupPropertiesWindow()
    {
        var temp_document = this.OnPingDocument();
        bool hasDocument = temp_document != null;

        if (!hasDocument)
            return;

        temp_document.ScheduleSolution(100, HandleMenuSimulationParameterChange);
    }

    private void Dialog_Configuration()
    {
        // Read before the new window is built; the window is built on every call but shown only
        // when Ui.IsWindowOpen was false.
        bool panelClosed = !Ui.IsWindowOpen;

        Form window = Ui.CreateWindow("Simulation Setup", 400, 300);
        Label label_awaitpressure_color = Ui.CreateLabel("Await Direction Color");
        Label label_attractor_color = Ui.CreateLabel("Attractor Color");
        Label label_awaitpressure_size = Ui.CreateLabel("Await Pressure Size");

        var combo_awaitpressure_color = Ui.CreateColorPicker(PrimaryColor);
        // Eto colors are converted to System.Drawing colors, which the preview materials and Write
        // use.
        combo_awaitpressure_color.ValueChanged += (sender, args) => { PrimaryColor = AppTheme.ToSystemColor(combo_awaitpressure_color.Value); };
        var combo_attractor_color = Ui.CreateColorPicker(SecondaryColor);
        combo_attractor_color.ValueChanged += (sender, args) => { SecondaryColor = AppTheme.ToSystemColor(combo_attractor_color.Value); };

        // The size starts at Threshold, cannot go below 1 and moves in 0.5 steps shown with one
        // decimal, e.g. 1.0, 1.5, 2.0.
        var slider_awaitpressure_size = Ui.CreateNumericStepper(Threshold,
            minValue: 1, increment: 0.5, decimalPlaces: 1);
        slider_awaitpressure_size.ValueChanged += (sender, args) =>
        {
            // Threshold is stored through a float cast, then the active Rhino document redraws so
            // points resize at once.
            Threshold = (float)slider_awaitpressure_size.Value;
            RhinoDoc.ActiveDoc.Views.Redraw();
        };

        var settingsLayout = new TableLayout
        {
            Padding = new Padding(10),
            Spacing = new Size(10, 10)
        };
        settingsLayout.Rows.Add(new TableRow(new TableCell { ScaleWidth = true }, label_awaitpressure_color, combo_awaitpressure_color, new TableCell { ScaleWidth = true }));
        settingsLayout.Rows.Add(new TableRow(new TableCell { ScaleWidth = true }, label_attractor_color, combo_attractor_color, new TableCell { ScaleWidth = true }));
        settingsLayout.Rows.Add(new TableRow(new TableCell { ScaleWidth = true }, label_awaitpressure_size, slider_awaitpressure_size, new TableCell { ScaleWidth = true }));
        // A trailing row holding only a scaling cell closes the grid under the three settings
        // rows.
        settingsLayout.Rows.Add(new TableRow(new TableCell { ScaleWidth = true }));

        var mainLayout = new TableLayout
        {
            Padding = new Padding(10),
            Spacing = new Size(10, 10)
        };
        // The settings grid sits in a "Display Settings" group box, centred between two scaling
        // cells.
        mainLayout.Rows.Add(new TableRow(new TableCell { ScaleWidth = true }, Ui.CreateGroupBox("Display Settings", settingsLayout), new TableCell { ScaleWidth = true }));

        window.Content = mainLayout;

        if (!panelClosed)
            return;

        window.Show();
        // Set only after Show, so a call that returned early leaves the flag as it was.
        Ui.IsWindowOpen = true;
    }

    #endregion

    // Private utility functions

    #region Simulation Management

    /// <summary>
    /// Clears the active agent instances and resets the relevant lists.
    /// Releases any captured frames.
    /// </summary>
    private void clearActiveAgentInstances()
    {
        // A new data object replaces the old one; anything still holding the old reference keeps
        // its contents.
        _SimulationData = new Melvofen_Physics_SimulationData();

        _ActiveAgentInstances.Clear();
        _InactiveAgentInstances.Clear();
        _ActiveAgentTrajectoryPoints.Clear();
        _ArchivedAgentInstances.Clear();
        _ArchivedAgentTrajectoryPoints.Clear();
        _ArchivedAttractorPoints.Clear();
        _AgentAttractorAssignments.Clear();

        // The fresh simulation replaces the old one, so ClippingBox and the mesh preview now read
        // its IsRecording.
        _Simulation = new Melvofen_Physics_Simulation();
        _choosingTypes = true;
        _populatingModel = true;

        // Re-enables solving and restarts the step counter at 0 for the next run.
        IsSolutionEnabled = true;
        StepCount = 0;

        // Bitmaps hold unmanaged GDI+ resources, so each captured frame is disposed before the
        // list is cleared; null slots are skipped.
        foreach (System.Drawing.Bitmap frame in Settings.Frames)
        {
            if (frame != null)
                frame.Dispose();
        }
        Settings.Frames.Clear();
    }

    #endregion

    #region UI Loader & Runners

    /// <summary>
    /// Handles parameter change events for the simulation configuration menu.
    /// </summary>
    private void HandleMenuSimulationParameterChange(GH_Document _)
    {
        // Expires first without recomputing, then resets, so the solution that ScheduleSolution
        // queued runs on the emptied state.
        ExpireSolution(false);
        clearActiveAgentInstances();
        // IsDisabled flips on every call, so two calls restore it; Write saves it under
        // visualizationToggle.
        IsDisabled = !IsDisabled;
    }

    /// <summary>
    /// Only expires the component, leaving agent lists and the simulation untouched.
    /// </summary>
    private void HandleMenuSimulationRenderingChange(GH_Document _)
    {
        ExpireSolution(false);
    }

    #endregion

    private void DrawActiveAgentInstances(IGH_PreviewArgs args)
    {
        // Both materials are built once per draw call and shared by every agent instance.
        var displayMaterial1 = new DisplayMaterial(PrimaryColor);
        var displayMaterial2 = new DisplayMaterial(SecondaryColor);

        foreach (Melvofen_Physics_AgentInstance instance in _ActiveAgentInstances)
        {
            try
            {
                // An agent is drawn only if it is dynamic, has a non-zero active time and owns at
                // least one geometry frame.
                if (instance.character.IsDynamic && instance._History._ActiveTime != 0 &&
                    instance.character._Geometry.Count != 0)
                {
                    // The active time cycles through the frames, e.g. active time 7 with 3 frames
                    // picks index 7 % 3 = 1.
                    GeometryBase geometryBase = instance.character._Geometry[instance._History._ActiveTime % instance.character._Geometry.Count];
                    if (geometryBase != null && geometryBase.IsValid)
                    {
                        // Status 1 uses PrimaryColor; any other status uses SecondaryColor.
                        DisplayMaterial material = (int)instance._State._CurrentStatus == 1 ? displayMaterial1 : displayMaterial2;
                        // Meshes, Breps and SubDs are drawn shaded; any other geometry type is
                        // skipped, and each case continues with the next agent.
                        switch (geometryBase)
                        {
                            case Mesh mesh:
                                args.Display.DrawMeshShaded(mesh, material);
                                continue;
                            case Brep brep:
                                args.Display.DrawBrepShaded(brep, material);
                                continue;
                            case SubD subD:
                                args.Display.DrawSubDShaded(subD, material);
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Caught per instance, so one failing agent is logged and the rest are still
                // drawn.
                DiagnosticLog.Log("Error in DrawViewportWires: " + ex.Message, "RunPhysicsSimulation");
            }
        }
    }

    #region Overrides

    #region Serialization

    /// <summary>
    /// Writes the data of the instance to chunk.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
        // Keys carry a CosmosAgents prefix and names that differ from the values they store
        // (managerState holds RowCount, packagingStyle holds ColumnWidth), so Read must use these
        // exact strings for saved files to load.
        writer.SetString("CosmosAgents Agentsdirectory", Settings.OutputFolder);
        writer.SetString("CosmosAgents environmentDirectory", Settings.FileNamePrefix);
        writer.SetDrawingColor("CosmosAgents AwaitPressureColor", PrimaryColor);
        writer.SetInt32("CosmosAgents managerState", RowCount);
        writer.SetInt32("CosmosAgents selectedAgentTypesMethod", Settings.CaptureWidth);
        writer.SetInt32("CosmosAgents selectedEnvironmentTypesMethod", Settings.CaptureHeight);
        writer.SetDrawingColor("CosmosAgents AttractorColor", SecondaryColor);
        writer.SetBoolean("CosmosAgents exportConfigurationSettings", Settings.KeepFramesForGif);
        writer.SetBoolean("CosmosAgents loadConfigurationSettings", Settings.SaveFrameFiles);
        writer.SetBoolean("CosmosAgents exportData", Settings.IsCapturing);
        writer.SetBoolean("CosmosAgents visualizationToggle", IsDisabled);
        writer.SetDouble("CosmosAgents AwaitPressureSize", Threshold);
        writer.SetInt32("CosmosAgents packagingStyle", ColumnWidth);
        // base.Write runs last so the template's state is written into the same chunk.
        return base.Write(writer);
    }

    /// <summary>
    /// Reads the data of the instance from chunk.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        // Lookups are by key, so this order need not match Write; a missing key leaves its field
        // at the current value.
        reader.TryGetString("CosmosAgents environmentDirectory", ref Settings.FileNamePrefix);
        reader.TryGetDrawingColor("CosmosAgents AwaitPressureColor", ref PrimaryColor);
        reader.TryGetInt32("CosmosAgents packagingStyle", ref ColumnWidth);
        reader.TryGetInt32("CosmosAgents managerState", ref RowCount);
        reader.TryGetBoolean("CosmosAgents exportConfigurationSettings", ref Settings.KeepFramesForGif);
        reader.TryGetDrawingColor("CosmosAgents AttractorColor", ref SecondaryColor);
        reader.TryGetBoolean("CosmosAgents exportData", ref Settings.IsCapturing);
        reader.TryGetInt32("CosmosAgents selectedEnvironmentTypesMethod", ref Settings.CaptureHeight);
        reader.TryGetDouble("CosmosAgents AwaitPressureSize", ref Threshold);
        reader.TryGetString("CosmosAgents Agentsdirectory", ref Settings.OutputFolder);
        reader.TryGetInt32("CosmosAgents selectedAgentTypesMethod", ref Settings.CaptureWidth);
        reader.TryGetBoolean("CosmosAgents visualizationToggle", ref IsDisabled);
        reader.TryGetBoolean("CosmosAgents loadConfigurationSettings", ref Settings.SaveFrameFiles);

        // base.Read runs last, after all component settings are restored.
        return base.Read(reader);
    }
    #endregion

    #endregion

}
