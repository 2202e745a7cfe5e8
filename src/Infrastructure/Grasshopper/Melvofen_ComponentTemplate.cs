/*
 * Base class for Grasshopper components that keeps the active Rhino document's units and
 * tolerances cached, previews the union of its parameters' clipping boxes, and drives simulation
 * runs by scheduling Grasshopper solutions. Derived components call InitializeComponentState or
 * PrepareBeforeSolveInstance to refresh the message and document context. A run starts with
 * ResetSimulationState, which turns recording on and restarts the clock. While recording,
 * StopTimer and StartTimer pause and resume the clock. SetDashboard ends recording with a
 * completed or failed state. The static logger is shared by every instance of every derived
 * component.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using Drawing = System.Drawing;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using BellaNex.Defaults.Network;
using BellaNex.UI.Controls;
using Rhino;
using Rhino.Geometry;
using ComputeTimer = System.Diagnostics.Stopwatch;
using BellaNex.Infrastructure.Diagnostics;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Assigned only by PrepareBeforeSolveInstance when it is asked to cache the document, so
        /// it stays null until then.
        /// </summary>
        internal GH_Document Document;
        /// <summary>
        /// Used by EndSimulationStep to capture the final frame and export the GIF.
        /// </summary>
        internal ImageCapture Cache;

        #region Utility Constants
        /// <summary>
        /// Static, so every component shares it; each InitializeComponentState call overwrites its
        /// flags and its _Component, and the last caller wins.
        /// </summary>
        internal static readonly Logger Log;

        internal static Logger MessageLog => Log;

        internal static readonly Benchmark PerformanceBenchmark;

        internal static readonly string LabelText;
        #endregion

        #region Rhino Document

        /// <summary>
        /// Null when there is no active document, when the units are None, or when they are any
        /// system other than the five that GetUnits maps.
        /// </summary>
        internal string ModelUnits;

        /// <summary>
        /// Seeded in the constructor with the same fallback that RefreshRhinoDocumentContext uses
        /// when no document is active.
        /// </summary>
        internal double AbsoluteTolerance;

        internal double AngleTolerance;
        #endregion

        #region Static Settings

        internal static Choice ActiveState;
        #endregion

        #region Default Values
        private const double MinimumStep = 0.1;

        private const double DefaultLimit = 100.0;

        private const int DefaultCount = 1;

        /// <summary>
        /// Evaluates to 240.
        /// </summary>
        private const int FrameRate = 60 * 4; 

        private const int MinimumCount = 1;

        private const int MaxAgents = 100000;

        private const int DefaultWorkers = 1;

        /// <summary>
        /// Evaluates to 8192.
        /// </summary>
        private const int BufferSize = 2048 * 4;
        #endregion
        #region UI Caching

        internal EtoFormsUI FormsUi = new EtoFormsUI();

        internal string DisplayText;

        internal Drawing.Color FirstPickerColor = AppTheme.SystemPalette[0];

        internal Drawing.Color SecondPickerColor = AppTheme.SystemPalette[ConstantSource.a(45)];

        internal Drawing.Color AccentColor = Drawing.Color.Black;

        /// <summary>
        /// Starts at 100.0 / 10.0 = 10.0.
        /// </summary>
        internal double DoubleValue = DefaultLimit / 10.0;

        internal int FirstIntValue = 0;

        internal int MaximumIndex = 85;

        internal bool FirstToggleOn;

        internal bool SecondToggleOn;

        /// <summary>
        /// Holds Eto colors, unlike the picker fields above, which hold System.Drawing colors.
        /// </summary>
        internal List<Eto.Drawing.Color> GradientColors = new List<Eto.Drawing.Color>() { AppTheme.Palette[0], AppTheme.Palette[4], AppTheme.Palette[ConstantSource.a(15)], AppTheme.Palette[ConstantSource.a(45)], AppTheme.Palette[ConstantSource.a(16)] };

        internal int ChangeCount = 0;

        internal int MaxIterations = 85;

        internal bool IsRunning = false;

        internal bool AutoStart = true;

        internal bool IsExpanded = false;


        /// <summary>
        /// Restarted by ResetSimulationState, stopped and resumed by StopTimer and StartTimer, and
        /// stopped for good by SetDashboard.
        /// </summary>
        private readonly ComputeTimer RunClock;

        /// <summary>
        /// Gates StopTimer and StartTimer. ResetSimulationState sets it true and SetDashboard sets
        /// it false.
        /// </summary>
        private bool IsRecording;

        private SimulationState CurrentState;

        private DashboardView ActiveView;

        private SimulationScenario DashboardSnapshot;

        private List<TableLayout> LayoutPanels;

        private List<CustomButton> Buttons;

        private Form HostForm;
        private readonly Dictionary<string, Label> labelsByKey = new Dictionary<string, Label>();
        private readonly List<TableLayout> rowLayouts = new List<TableLayout>();
        private TableLayout MainLayout;
        private ProgressBar progressBar;
        private Panel ContentPanel;
        #endregion
        
        public Melvofen_ComponentTemplate(string name, string nickname, string description, string category, string subcategory) : base(name, nickname, description, category, subcategory)
        {
            // The tolerances set here are overwritten on the first RefreshRhinoDocumentContext
            // call.
            Cache = new ImageCapture();
            AngleTolerance = 0.017453292519943295;
            AbsoluteTolerance = 0.01;
            DisplayText = GetVersion();
            RunClock = new ComputeTimer();
            CurrentState = SimulationState.Idle;
            ActiveView = DashboardView.Live;
            LayoutPanels = new List<TableLayout>();
            Buttons = new List<CustomButton>();
            // These assignments replace the instances made by the field initializers with fresh
            // empty ones.
            labelsByKey = new Dictionary<string, Label>();
            rowLayouts = new List<TableLayout>();
        }
        public override void ComputeData()
        {
            // The refresh runs after the base solution, so a SolveInstance in this pass sees the
            // values from the previous refresh unless it calls PrepareBeforeSolveInstance itself.
            base.ComputeData();
            RefreshRhinoDocumentContext();
        }

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                // Starts empty, so with no preview-capable parameters the result stays
                // BoundingBox.Empty.
                BoundingBox box = BoundingBox.Empty;
                foreach (IGH_PreviewObject previewObject in base.Params.OfType<IGH_PreviewObject>())
                {
                    if (previewObject.IsPreviewCapable)
                    {
                        box.Union(previewObject.ClippingBox);
                    }
                }
                return box;
            }
        }

        public override bool IsPreviewCapable
        {
            get
            {
                // Reports true whatever the parameters are, so Grasshopper always asks this
                // component for its ClippingBox.
                return true;
            }
        }


        protected string GetVersion()
        {
            // The fixed version prefix is joined with the shared static LabelText.
            return "v1.2.0" + Melvofen_ComponentTemplate.LabelText;
        }
        protected string GetUnits(RhinoDoc activeDoc)
        {
            // A null document and UnitSystem.None both give null, the same result as any unlisted
            // unit. For example, Meters gives "meter", while Kilometers falls through to the
            // default case and gives null.
            if (activeDoc == null) return null;
            UnitSystem us = activeDoc.ModelUnitSystem;
            switch (us)
            {
                case UnitSystem.None:
                    return null;
                case UnitSystem.Millimeters:
                    return "millimeter";
                case UnitSystem.Centimeters:
                    return "centimeter";
                case UnitSystem.Meters:
                    return "meter";
                case UnitSystem.Inches:
                    return "inch";
                case UnitSystem.Feet:
                    return "foot";
                default:
                    return null;
            }
        }

        protected void RefreshRhinoDocumentContext()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            this.ModelUnits = GetUnits(doc);
            // Without an active document, both tolerances fall back to the constructor's values.
            this.AbsoluteTolerance = doc != null ? doc.ModelAbsoluteTolerance : 0.01;
            this.AngleTolerance = doc != null ? doc.ModelAngleToleranceRadians : 0.017453292519943295;
        }

        /// <summary>
        /// Sets the component message, refreshes the document context, and configures the shared
        /// logger so that it reports to this component.
        /// </summary>
        protected void InitializeComponentState(bool loggingEnabled = false, bool writeLogs = false)
        {
            Message = GetVersion();
            RefreshRhinoDocumentContext();
            Log.Enabled = loggingEnabled;
            Log.FileLoggingEnabled = writeLogs;
            Log._Component = this;
        }


        /// <param name="cacheGrasshopperDocument"></param>
        protected void PrepareBeforeSolveInstance(bool cacheGrasshopperDocument = false)
        {
            // Refreshes the message and document context before solving. The document reference is
            // fetched only on request.
            Message = GetVersion();
            RefreshRhinoDocumentContext();

            if (cacheGrasshopperDocument)
            {
                Document = OnPingDocument();
            }
        }




        /// <summary>
        /// Acts only when IsRunning is true and AutoStart is false. For example, IsRunning true
        /// with AutoStart true returns at once. Otherwise it schedules a solution 1 ms ahead with
        /// OnDocumentChanged as the callback, and does nothing if the component is not in a
        /// document.
        /// </summary>
        protected void PlaySimulation()
        {
            if (!IsRunning || AutoStart)
            {
                return;
            }

            GH_Document ghDoc = OnPingDocument();
            if (ghDoc != null)
            {
                ghDoc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(this.OnDocumentChanged));
            }
        }
        protected void PauseSimulation()
        {
            // Has the opposite guard to PlaySimulation: it acts only when both IsRunning and
            // AutoStart are true, then schedules OnDocumentReset.
            if (!IsRunning || !AutoStart)
            {
                return;
            }

            GH_Document ghDoc = OnPingDocument();
            if (ghDoc != null)
            {
                ghDoc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(this.OnDocumentReset));
            }
        }

        protected void CleanCurrentMessages()
        {
            ClearRuntimeMessages();
        }
        /// <summary>
        /// Uses the same guard as PlaySimulation but schedules OnDocumentModified.
        /// </summary>
        protected void StepSimulation()
        {
            if (!IsRunning || AutoStart)
            {
                return;
            }

            GH_Document ghDoc = OnPingDocument();
            if (ghDoc != null)
            {
                ghDoc.ScheduleSolution(1, new GH_Document.GH_ScheduleDelegate(this.OnDocumentModified));
            }
        }
        // End of a run's solution: a finished run captures its last frame and writes the GIF; a playing one schedules the next solution.
        protected bool EndSimulationStep(bool finished, int frame, int delay, GH_Document.GH_ScheduleDelegate next)
        {
            if (finished)
            {
                // Capturing comes before exporting so that the final frame is part of the GIF.
                Cache.CaptureIfChanged(frame);
                Cache.ExportGif(true);
            }
            else if (AutoStart)
            {
                // If AutoStart is false and the run is not finished, nothing is scheduled and the
                // method returns false. With no owning document, the null-conditional call also
                // skips scheduling.
                OnPingDocument()?.ScheduleSolution(delay, next);
            }
            return finished;
        }


        /// <summary>
        /// Hook for derived components in this assembly; this base version supplies no snapshot.
        /// </summary>
        private protected virtual SimulationScenario CreateSimulationDashboardSnapshot()
        {
            return null;
        }

        /// <summary>
        /// Clears the previous snapshot, enters the Running state on the Live view, and restarts
        /// the clock from zero, so the elapsed time counts only this run.
        /// </summary>
        private protected void ResetSimulationState()
        {
            DashboardSnapshot = null;
            CurrentState = SimulationState.Running;
            ActiveView = DashboardView.Live;
            IsRecording = true;
            RunClock.Restart();
            LayoutMetrics();
        }

        /// <summary>
        /// Does nothing unless recording. Stop keeps the elapsed time, so a later StartTimer
        /// resumes from it instead of from zero.
        /// </summary>
        private protected void StopTimer()
        {
            if (!IsRecording)
            {
                return;
            }

            RunClock.Stop();
            CurrentState = SimulationState.Paused;
            LayoutMetrics();
        }

        /// <summary>
        /// Also forces the Live view, so resuming leaves any other view that was set before.
        /// </summary>
        private protected void StartTimer()
        {
            if (!IsRecording)
            {
                return;
            }

            RunClock.Start();
            CurrentState = SimulationState.Running;
            ActiveView = DashboardView.Live;
            LayoutMetrics();
        }

        /// <summary>
        /// Ends recording, so StopTimer and StartTimer do nothing until the next
        /// ResetSimulationState. Completed maps to SimulationState.Completed and any other view
        /// maps to Failed. The snapshot is refreshed before the layout so the layout can use it.
        /// </summary>
        private protected void SetDashboard(DashboardView view)
        {
            IsRecording = false;
            ActiveView = view;
            RunClock.Stop();
            CurrentState = view == DashboardView.Completed ? SimulationState.Completed : SimulationState.Failed;
            RefreshSnapshot();
            LayoutMetrics();
        }

    }
}
