/*
 * A Grasshopper component that lets the user pick agents of a Melvofen simulation directly in the
 * Rhino viewport and outputs the agents that are picked. SolveInstance unwraps the input, turns it
 * into an ElementSet through SimulationViewFactory, caches its agents in allElements and maps the
 * stored selection onto the fresh records. The attribute buttons call BeginPick, which runs a
 * blocking GetPoint loop where clicks and drags add or remove agents in a working copy of the
 * selection. Confirming copies that list into selectedElements and recomputes; cancelling or
 * resetting discards it. Shared state such as IsPicking, activeMode and the two message tokens
 * lets the buttons, ClearSelection and the running loop coordinate.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.Infrastructure.Grasshopper;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Components.Common
{
    public class SelectMelvofenElement : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Maximum screen distance, in pixels, between the cursor ray and an agent for a single
        /// click to pick it.
        /// </summary>
        private const double PickboxWidth = 12.0;

        private const int DragThreshold = 6;

        /// <summary>
        /// Set once in the static constructor; when true, LogMessage also echoes every message to
        /// the Rhino command line.
        /// </summary>
        private static readonly bool DebugOutput;

        /// <summary>
        /// Identity token posted to a running GetPoint; the loop compares the received custom
        /// message by reference and treats a match as confirmation.
        /// </summary>
        private static readonly object ConfirmMessage;

        /// <summary>
        /// Identity token posted by ClearSelection so a running pick session ends without applying
        /// its working selection.
        /// </summary>
        private static readonly object ResetMessage;

        private int networkInputIndex = -1;

        private int selectionOutputIndex = -1;

        /// <summary>
        /// The simulation view built in the last successful solve; null while disconnected, which
        /// BeginPick uses to refuse starting a session.
        /// </summary>
        private ElementSet network;

        /// <summary>
        /// Data object of the last network, compared by reference to decide whether the stored
        /// selection still belongs to the incoming network.
        /// </summary>
        private object networkId;

        /// <summary>
        /// Every agent of the current network, rebuilt on each solve and searched by both click and
        /// rectangle picking.
        /// </summary>
        private List<AgentRecord> allElements = new List<AgentRecord>();

        /// <summary>
        /// The confirmed selection that is output and drawn; it is replaced only on confirmation,
        /// so a cancelled session leaves it as it was.
        /// </summary>
        private List<AgentRecord> selectedElements = new List<AgentRecord>();

        /// <summary>
        /// True for the whole duration of BeginPick's loop; the draw code, CleanupSelection and
        /// ClearSelection read it to hold back actions.
        /// </summary>
        internal bool IsPicking;

        private SelectionMode activeMode;

        /// <summary>
        /// A message kept across one recompute so that it reappears after Grasshopper clears
        /// runtime messages at the start of a solve.
        /// </summary>
        private string pendingWarning = null;

        public override BoundingBox ClippingBox
        {
            get
            {
                // With nothing selected, nothing is drawn, so an empty box keeps the component out
                // of the zoom extents.
                if (selectedElements.Count == 0)
                {
                    return BoundingBox.Empty;
                }
                BoundingBox boundingBox = new BoundingBox(selectedElements.Select(p => p.Location));
                Vector3d diagonal = boundingBox.Diagonal;
                // Padding grows with the size of the selection but never falls below the second
                // constant, so a single agent, whose box has zero diagonal, still gets a visible
                // margin.
                double inflation = Math.Max(diagonal.Length * ConstantSource.d(4), ConstantSource.d(0));
                boundingBox.Inflate(inflation);
                return boundingBox;
            }
        }

        public override IEnumerable<string> Keywords => new string[5] { "Select", "Element", "Agent", "Pick", "Melvofen" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override Bitmap Icon => Properties.Resources.ResourceImage58;

        public override Guid ComponentGuid => new Guid("8a3c0ef2-2763-448f-a77d-54aa3998d242");

        public SelectMelvofenElement()
            : base("Select Melvofen Element", "Select Element", "Select elements (agents) of a Melvofen simulation in the Rhino viewport.", "Melvofen", "Common")
        {
            InitializeComponentState(false, false);
        }

        static SelectMelvofenElement()
        {
            // Static readonly fields are set here once per process; the two tokens are fresh
            // objects so no other message can match them by reference.
            DebugOutput = false;
            ConfirmMessage = new object();
            ResetMessage = new object();
        }

        public override void CreateAttributes()
        {
            // The attributes receive callbacks rather than the component itself, so buttons start
            // the three modes, clear the selection and query picking state and count through these
            // delegates.
            m_attributes = new CounterAttributes(this, StartNewSelection, StartAddSelection, StartRemoveSelection, CleanupSelection, GetIsPicking, GetSelectionCount, LogMessage);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            networkInputIndex = pManager.AddGenericParameter("Simulation Data", "Simulation Data", "Melvofen simulation data (CA, Network or Physics) whose elements are selected.", GH_ParamAccess.item);
            // Only the input wire display is changed; the output keeps the default.
            pManager[networkInputIndex].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            selectionOutputIndex = pManager.AddGenericParameter("Selection", "Selection", "The selected elements.", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            PrepareBeforeSolveInstance(false);
            LogMessage(":BeforeSolveInstance (SelectMelvofenElement) - AgentDataModified property has been reset to false.");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            LogMessage(":SolveInstance (SelectMelvofenElement) Executed.");
            if (!string.IsNullOrEmpty(pendingWarning))
            {
                // Re-adds the message stored by ReportWarning after the expiry it triggered, then
                // forgets it so it shows on exactly one solve.
                AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(13), pendingWarning);
                pendingWarning = null;
            }
            object value = null;
            if (!DA.GetData<object>(networkInputIndex, ref value))
            {
                LogMessage(":SolveInstance (SelectMelvofenElement) - Network not connected - clearing output and selection");
                // Missing input drops the network, cached agents and selection, and stops any
                // running pick session.
                ClearSelection();
                AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(13), "Network not connected - clearing output and selection.");
                return;
            }
            LogMessage(":SolveInstance (SelectMelvofenElement) - Fetched network goo: " + (value?.GetType().FullName ?? "null") + ".");
            // Wrapped values are peeled down to the inner object first, since the factory is
            // handed whatever UnwrapGoo returns.
            value = UnwrapGoo(value);
            LogMessage(":SolveInstance (SelectMelvofenElement) - Resolved network goo: " + (value?.GetType().FullName ?? "null") + ".");
            ElementSet result;
            string error;
            if (!SimulationViewFactory.TryCreate(value, out result, out error))
            {
                LogMessage(":SolveInstance (SelectMelvofenElement) - Input is not a Melvofen network: " + error);
                AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(13), error);
                ClearSelection();
                return;
            }
            // Reference comparison: if the factory returns a different Data object, even for an
            // equal network, the old selection is discarded.
            if (networkId != result.Data)
            {
                LogMessage(":SolveInstance (SelectMelvofenElement) - Network GUID changed. Clearing selection.");
                networkId = result.Data;
                selectedElements.Clear();
            }
            network = result;
            allElements = network.GetAgents().ToList();
            LogMessage(":SolveInstance (SelectMelvofenElement) - Fetched network elements: " + allElements.Count + ".");
            // Builds a lookup by Guid; if several agents share a Guid, only the first one in
            // GetAgents order is kept.
            Dictionary<Guid, AgentRecord> indexById = allElements.GroupBy(a => a.Guid).ToDictionary(g => g.Key, g => g.First());
            // Each stored selection entry is swapped for the fresh record with the same Guid so
            // locations and labels follow the new data; entries whose Guid no longer exists are
            // dropped. For example, selected {A, B} with new agents {A', C} becomes {A'}.
            selectedElements = selectedElements.Where(s => indexById.ContainsKey(s.Guid)).Select(s => indexById[s.Guid]).ToList();
            if (allElements.Count == 0)
            {
                LogMessage(":SolveInstance (SelectMelvofenElement) - Loading a network, but the network has no elements.");
                AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(13), "Loading a network, but the network has no elements.");
            }
            // Outputs the underlying agent objects, not the AgentRecord wrappers.
            DA.SetDataList(selectionOutputIndex, selectedElements.Select(s => s.Agent));
            LogMessage(":SolveInstance (SelectMelvofenElement) - Output network elements selection: " + selectedElements.Count + ".");
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            foreach (AgentRecord element in selectedElements)
            {
                // The wire pass draws marker points on every confirmed agent, including while
                // picking, so the current selection stays visible under the pick preview.
                args.Display.DrawPoint(element.Location, PointStyle.RoundActivePoint, ConstantSource.a(76), AppTheme.SystemPalette[4]);
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            // Labels are suppressed during a session so they do not overlap the "In selection"
            // dots drawn by the pick preview.
            if (IsPicking)
            {
                return;
            }
            foreach (AgentRecord element in selectedElements)
            {
                args.Display.DrawDot(element.Location, element.Label, AppTheme.SystemPalette[0], Color.White);
            }
        }

        private void StartNewSelection()
        {
            // Mode 0 starts from an empty working list, mode 1 adds to a copy of the current
            // selection, mode 2 removes from such a copy.
            BeginPick((SelectionMode)0);
        }

        private void StartAddSelection()
        {
            BeginPick((SelectionMode)1);
        }

        private void StartRemoveSelection()
        {
            BeginPick((SelectionMode)2);
        }

        private bool GetIsPicking()
        {
            return IsPicking;
        }

        private int GetSelectionCount()
        {
            return selectedElements.Count;
        }

        internal void BeginPick(SelectionMode mode)
        {
            LogMessage($":AgentMode (SelectMelvofenElement) - Selection mode requested: {mode} (picking: {IsPicking}, network connected: {network != null}, elements: {allElements.Count}).");
            // A second request while a session is running does not start a nested loop; it posts
            // the confirm token so the running loop can treat it as confirmation and apply its
            // working list.
            if (IsPicking)
            {
                LogMessage(":AgentMode (SelectMelvofenElement) - Selection mode was not set for some reason. To be handled.");
                GetBaseClass.PostCustomMessage(ConfirmMessage);
                return;
            }
            // A session needs agents to pick from; the warning text depends on whether the input
            // is disconnected or merely empty.
            if (network == null || allElements.Count == 0)
            {
                LogMessage(":AgentMode (SelectMelvofenElement) - Element mode button was pressed, but the requirements were not met (network disconnected / no elements / empty selection).");
                ReportWarning((network == null) ? ":AgentMode (SelectMelvofenElement) - The Melvofen network is not connected." : ":AgentMode (SelectMelvofenElement) - The selection is empty.");
                return;
            }
            activeMode = mode;
            // The working list is a separate copy, so changes only reach selectedElements on
            // confirmation; cancelling in any mode keeps the previous selection.
            List<AgentRecord> selection = ((int)mode != 0) ? new List<AgentRecord>(selectedElements) : new List<AgentRecord>();
            // Guid sets mirror the working and highlighted lists so membership tests do not scan
            // the lists for every picked agent.
            HashSet<Guid> selectedIds = new HashSet<Guid>(selection.Select(s => s.Guid));
            // Agents touched in this session, drawn by the dynamic preview; it only grows, so
            // agents stay marked even when the same agent is later picked again.
            List<AgentRecord> highlighted = new List<AgentRecord>();
            HashSet<Guid> highlightedIds = new HashSet<Guid>();
            IsPicking = true;
            Message = ((int)mode == 1) ? ">Network Select" : (((int)mode == 2) ? "Network Drag" : "Network Cleanup");
            LogMessage($":AgentMode (SelectMelvofenElement) - Entering interactive selection session with mode {mode}. Initial selection contains {selection.Count} element(s).");
            // Redraw before blocking in GetPoint so the normal labels disappear once IsPicking is
            // true.
            OnDisplayExpired(false);
            RhinoDoc.ActiveDoc?.Views.Redraw();
            // The handler reads the activeMode field at draw time rather than the mode parameter.
            EventHandler<GetPointDrawEventArgs> drawHandler = (sender, e) => DrawPickPreview(e, highlighted, activeMode);
            try
            {
                try
                {
                    while (true)
                    {
                        // Reset for every Get, so a drag rectangle is built only from a mouse-down
                        // inside the current prompt.
                        System.Drawing.Point? clickPoint = null;
                        using (GetPoint getPoint = new GetPoint())
                        {
                            getPoint.SetCommandPrompt(">Enter element selection method:");
                            // Enter with no point returns Nothing, which the loop treats as
                            // confirming the selection.
                            getPoint.AcceptNothing(true);
                            getPoint.AcceptCustomMessage(true);
                            getPoint.FullFrameRedrawDuringGet = true;
                            getPoint.DynamicDraw += drawHandler;
                            // Records where the button went down; together with the point where
                            // Get returns, it defines a drag rectangle.
                            getPoint.MouseDown += (sender, e) => clickPoint = e.WindowPoint;
                            LogMessage(":AgentMode (SelectMelvofenElement) - Waiting for user input.");
                            GetResult result = getPoint.Get(true, true);
                            LogMessage(":AgentMode (SelectMelvofenElement) - Point picking returned (result: " + result + ").");
                            bool confirmed = result == GetResult.CustomMessage && getPoint.CustomMessage() == ConfirmMessage;
                            bool reset = result == GetResult.CustomMessage && getPoint.CustomMessage() == ResetMessage;
                            // Confirmation applies the working list and expires the solution so
                            // the new selection is output.
                            if (result == GetResult.Nothing || confirmed)
                            {
                                LogMessage(":AgentMode (SelectMelvofenElement) - Selection has been confirmed by user (" + selection.Count + " element(s)).");
                                selectedElements = selection;
                                ExpireSolution(true);
                                RhinoDoc.ActiveDoc?.Views.Redraw();
                                return;
                            }
                            // Cancel or reset returns without touching selectedElements; the
                            // finally block still restores the idle state.
                            if (result == GetResult.Cancel || reset)
                            {
                                LogMessage(reset ? ":AgentMode (SelectMelvofenElement) - Selection session was stopped because the selection was reset." : ":AgentMode (SelectMelvofenElement) - User has cancelled the selection session.");
                                RhinoDoc.ActiveDoc?.Views.Redraw();
                                return;
                            }
                            // Any other result, such as an option, simply prompts again.
                            if (result != GetResult.Point)
                            {
                                LogMessage(":AgentMode (SelectMelvofenElement) - Unexpected GetResult (" + result + ").");
                                continue;
                            }
                            RhinoView rhinoView = getPoint.View();
                            if (rhinoView == null)
                            {
                                LogMessage(":SGetSelectionFromFrustum (SelectMelvofenElement) - No active view when confirming selection.");
                                continue;
                            }
                            System.Drawing.Point point = getPoint.Point2d();
                            // A Get without a recorded mouse-down gets an empty rectangle, which
                            // falls through to the single-click pick.
                            Rectangle rectangle = clickPoint.HasValue ? CreateRectangle(clickPoint.Value, point) : Rectangle.Empty;
                            List<AgentRecord> picked = SelectElements(rhinoView.ActiveViewport, point, rectangle);
                            if (picked.Count == 0)
                            {
                                LogMessage($":AgentMode (SelectMelvofenElement) - No selected elements were detected by the viewport. Try selecting wider area, or different section of the view. The pickbox width is currently: {PickboxWidth:0.0}.");
                                RhinoApp.WriteLine("No selected elements were detected by the viewport. Try selecting wider area, or different section of the view. The pickbox width is currently: 12.0");
                                continue;
                            }
                            foreach (AgentRecord item in picked)
                            {
                                Guid id = item.Guid;
                                // Remove mode: only agents currently in the working list are taken
                                // out and highlighted; others are logged and ignored.
                                if ((int)activeMode == 2)
                                {
                                    if (selectedIds.Remove(id))
                                    {
                                        selection.RemoveAll(s => s.Guid == id);
                                        if (highlightedIds.Add(id))
                                        {
                                            highlighted.Add(item);
                                        }
                                        LogMessage($":AgentMode (SelectMelvofenElement) - Removed element {id} from the selection (remaining: {selection.Count}).");
                                    }
                                    else
                                    {
                                        LogMessage($":AgentMode (SelectMelvofenElement) - Element {id} is not in the selection.");
                                    }
                                }
                                else if (selectedIds.Add(id))
                                {
                                    selection.Add(item);
                                    if (highlightedIds.Add(id))
                                    {
                                        highlighted.Add(item);
                                    }
                                    LogMessage($":AgentMode (SelectMelvofenElement) - Added element {id} to the selection (total: {selection.Count}).");
                                }
                                else
                                {
                                    LogMessage($":AgentMode (SelectMelvofenElement) - Element already selected (element {id}).");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessage(":AgentMode (SelectMelvofenElement) - Exception encountered: " + ex.GetType().Name + ": " + ex.Message);
                    AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(43), ":AgentMode (SelectMelvofenElement) - Exception encountered: " + ex.Message);
                }
            }
            finally
            {
                // Runs on every exit path, confirm, cancel, reset or exception, so the component
                // never stays stuck in picking state.
                IsPicking = false;
                activeMode = (SelectionMode)0;
                Message = null;
                LogMessage(":AgentMode (SelectMelvofenElement) - Selection mode exited.");
                OnDisplayExpired(false);
                RhinoDoc.ActiveDoc?.Views.Redraw();
            }
        }

        private List<AgentRecord> SelectElements(RhinoViewport viewport, System.Drawing.Point point, Rectangle rectangle)
        {
            // A drag counts as a rectangle once its width or height reaches the threshold; smaller
            // drags are treated as a click at the release point.
            if (IsRectangleSelection(rectangle))
            {
                LogMessage(string.Format(":SelectElementsFromPolygonBorders (SelectMelvofenElement) - Input rectangle does not have the desired dimensions. rect.Left: {0}, rect.Top: {1}, rect.Right: {2}, rect.Bottom: {3}", rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom));
                return SelectElementsInRectangle(viewport, rectangle);
            }
            LogMessage($":SelectElementsFromPolygonBorders (SelectMelvofenElement) - No rectangle passed to the method - trying to pick 1 element. Mouse point X:{point.X}, Y:{point.Y}");
            AgentRecord closest;
            if (FindClosestElement(viewport, point, out closest))
            {
                return new List<AgentRecord> { closest };
            }
            return new List<AgentRecord>();
        }

        /// <summary>
        /// Either side alone reaching the threshold is enough, so a long thin drag still selects by
        /// rectangle.
        /// </summary>
        private static bool IsRectangleSelection(Rectangle rectangle)
        {
            return Math.Abs(rectangle.Width) >= ConstantSource.a(16) || Math.Abs(rectangle.Height) >= ConstantSource.a(16);
        }

        private static Rectangle CreateRectangle(System.Drawing.Point start, System.Drawing.Point end)
        {
            // Normalises two corners into a top-left origin with positive size; for example
            // (100,50) and (40,80) give x 40, y 50, width 60, height 30.
            int x = Math.Min(start.X, end.X);
            int y = Math.Min(start.Y, end.Y);
            int width = Math.Abs(end.X - start.X);
            int height = Math.Abs(end.Y - start.Y);
            return new Rectangle(x, y, width, height);
        }

        private List<AgentRecord> SelectElementsInRectangle(RhinoViewport viewport, Rectangle rectangle)
        {
            List<AgentRecord> result = new List<AgentRecord>();
            if (viewport == null)
            {
                return result;
            }
            // Bounds are recomputed from the edges so a rectangle with any corner order works; the
            // test below is inclusive on all four sides.
            int minX = Math.Min(rectangle.Left, rectangle.Right);
            int maxX = Math.Max(rectangle.Left, rectangle.Right);
            int maxY = Math.Max(rectangle.Top, rectangle.Bottom);
            int minY = Math.Min(rectangle.Top, rectangle.Bottom);
            foreach (AgentRecord item in allElements)
            {
                // Each agent location is projected into viewport client pixels, the same space as
                // the mouse points.
                Point2d point2d = viewport.WorldToClient(item.Location);
                if (point2d.X <= maxX && point2d.X >= minX && point2d.Y >= minY && point2d.Y <= maxY)
                {
                    result.Add(item);
                }
            }
            LogMessage($":SelectElementsFromPolygonBorders (SelectMelvofenElement) - Found {result.Count} elements within the nested selection.");
            return result;
        }

        private static void DrawPickPreview(GetPointDrawEventArgs e, IEnumerable<AgentRecord> elements, SelectionMode mode)
        {
            // Remove mode and the other modes use different palette colours and dot texts so the
            // user can tell what a pick will do.
            Color color = ((int)mode == 2) ? AppTheme.SystemPalette[ConstantSource.a(16)] : AppTheme.SystemPalette[1];
            foreach (AgentRecord element in elements)
            {
                e.Display.DrawPoint(element.Location, PointStyle.RoundActivePoint, ConstantSource.a(129), color);
                e.Display.DrawDot(element.Location, ((int)mode == 2) ? " Not in selection " : " In selection ", color, Color.White);
            }
        }

        private bool FindClosestElement(RhinoViewport viewport, System.Drawing.Point point, out AgentRecord closest)
        {
            closest = null;
            Line line;
            // Builds the world-space line through the clicked pixel; without a viewport or a line
            // no element can be matched.
            if (viewport == null || !viewport.GetFrustumLine(point.X, point.Y, out line))
            {
                LogMessage(":FindClosestElementToViewport (SelectMelvofenElement) - Task timeout.");
                return false;
            }
            double bestDistance = ConstantSource.d(53);
            foreach (AgentRecord current in allElements)
            {
                // The parameter of the closest point on the frustum line is clamped into a range
                // given by the constants before measuring the world distance to the agent.
                double parameter = line.ClosestParameter(current.Location);
                parameter = Math.Max(ConstantSource.d(8), Math.Min(ConstantSource.d(0), parameter));
                double distance = line.PointAt(parameter).DistanceTo(current.Location);
                double scale;
                // Agents where no world-to-screen scale is available are skipped rather than
                // treated as close.
                if (!viewport.GetWorldToScreenScale(current.Location, out scale))
                {
                    continue;
                }
                // Converts world distance into pixels at the agent's depth; for example 0.5 units
                // at 20 pixels per unit gives 10 pixels, which passes the 12-pixel pickbox.
                double screenDistance = distance * scale;
                // Among all agents within the pickbox, the one closest on screen wins; ties keep
                // the agent found first.
                if (screenDistance <= PickboxWidth && screenDistance < bestDistance)
                {
                    bestDistance = screenDistance;
                    closest = current;
                }
            }
            return closest != null;
        }

        private void ClearSelection()
        {
            LogMessage(":ClearSelection (SelectMelvofenElement) - Clearing the selection for the next interactive selection session.");
            // A running Get loop is told to stop through the reset token, which makes it discard
            // its working list.
            if (IsPicking)
            {
                LogMessage(":ClearSelection (SelectMelvofenElement) - An interactive selection session is running, requesting it to stop.");
                GetBaseClass.PostCustomMessage(ResetMessage);
            }
            network = null;
            networkId = null;
            selectedElements.Clear();
            allElements.Clear();
            // Picking state is reset here too, so the component looks idle straight away even
            // before the loop returns and runs its finally block.
            IsPicking = false;
            activeMode = (SelectionMode)0;
            Message = null;
            // The attributes are refreshed only when they are the CounterAttributes created in
            // CreateAttributes, so buttons and counts reflect the cleared state.
            CounterAttributes attributes = Attributes as CounterAttributes;
            if (attributes != null)
            {
                attributes.RefreshState();
            }
            OnDisplayExpired(false);
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }

        private void CleanupSelection()
        {
            // Clearing during a session is refused because the loop would later overwrite
            // selectedElements with its working list on confirm.
            if (IsPicking)
            {
                LogMessage(":Cleanup Selection (SelectMelvofenElement) - Cleanup is not available while an interactive selection session is running.");
                ReportWarning("Finish the current selection session before clearing the selection.");
                return;
            }
            int count = selectedElements.Count;
            selectedElements.Clear();
            LogMessage($":Cleanup Selection (SelectMelvofenElement) - Selection of {count} element(s) has been cleared.");
            // Recomputes so the output list becomes empty.
            ExpireSolution(true);
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }

        private void ReportWarning(string message)
        {
            AddRuntimeMessage((GH_RuntimeMessageLevel)ConstantSource.a(13), message);
            // Shown immediately and also stored, because the expiry below starts a new solve that
            // clears runtime messages; SolveInstance then shows it again.
            pendingWarning = message;
            ExpireSolution(true);
        }

        /// <summary>
        /// Repeatedly takes ScriptVariable until the value is not goo, yields null or returns
        /// itself; for example a wrapper around goo around a network ends at the network.
        /// </summary>
        private object UnwrapGoo(object value)
        {
            object current = value;
            while (true)
            {
                IGH_Goo goo = current as IGH_Goo;
                if (goo == null)
                {
                    break;
                }
                object inner = goo.ScriptVariable();
                // Stopping when ScriptVariable returns the same object prevents an endless loop on
                // goo that returns itself.
                if (inner == null || inner == current)
                {
                    break;
                }
                current = inner;
            }
            return current;
        }

        private void LogMessage(string message)
        {
            if (DebugOutput)
            {
                RhinoApp.WriteLine("[SelectMelvofenElement] " + message);
            }
            // Every message goes to the shared template log, whether or not it is echoed to the
            // command line.
            Melvofen_ComponentTemplate.Log.Log(message, "");
        }
    }
}
