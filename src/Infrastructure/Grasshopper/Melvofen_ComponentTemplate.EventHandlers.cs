/*
 * Handles the component's UI and document events, and holds small helper classes for those
 * handlers. Panel handlers pass a panel identifier from StringLookup to ApplyPanelVisibility,
 * which shows the layout in LayoutPanels whose ID matches, hides the others and deselects every
 * entry in Buttons. The link handlers start an external process through the shell and then queue a
 * minimize of HostForm on the Eto application thread. Document callbacks start or stop a timer and
 * expire the solution, and the static constructor sets the shared Log, ActiveState,
 * PerformanceBenchmark and LabelText before any instance is used.
 */
using Eto.Forms;
using global::Grasshopper.Kernel;
using BellaNex.Infrastructure.Diagnostics;
using System;
using System.Diagnostics;
using BellaNex.UI.Controls;


namespace BellaNex.Infrastructure.Grasshopper
{
    /// <summary>
    /// Ground zero for all Melvofen components. Provides an interface for common functions.
    /// </summary>
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private void ShowNetworkPanel() => this.ApplyPanelVisibility(StringLookup.j("", 61990));

        private void MinimizeMainWindow()
        {
            // The minimizer keeps the HostForm reference read at this moment, so the queued call
            // acts on that form. When it is null there is nothing to minimize, and nothing is
            // queued.
            var minimizer = new WindowMinimizer { Window = HostForm };
            if (minimizer.Window == null)
            {
                return;
            }
            // AsyncInvoke queues Run on the UI thread and returns at once, so the caller, such as
            // a process launch, does not wait for the minimize.
            Eto.Forms.Application.Instance.AsyncInvoke(minimizer.Run);
        }

        private void ShowAgentPanel() => this.ApplyPanelVisibility(StringLookup.j("", 59591));

        private void RefreshPanels()
        {
            // LayoutMetrics is called before the visibility pass, so the panel switch happens
            // after whatever it updates.
            this.LayoutMetrics();
            this.ApplyPanelVisibility(StringLookup.j("", 57477));
        }

        private void ShowDebugPanel() => this.ApplyPanelVisibility(StringLookup.j("", 58220));

        private void ShowLogPanel() => this.ApplyPanelVisibility(StringLookup.j("", 63555));

        private void ShowHelpPanel() => this.ApplyPanelVisibility(StringLookup.j("", 60380));

        /// <summary>
        /// Every layout whose ID equals panelId gets the matching value and all others get the
        /// non-matching one. Duplicate IDs are all treated alike, and if no ID matches, every
        /// layout gets the non-matching value.
        /// </summary>
        private void ApplyPanelVisibility(string panelId)
        {
            foreach (var tableLayout in this.LayoutPanels)
            {
                tableLayout.Visible = tableLayout.ID == panelId ? ConstantSource.a(1) != 0 : ConstantSource.a(0) != 0;
            }
            // Selection is reset on every button after visibility changes. The button context
            // classes set _Selected on their own button before running their callback.
            using var enumerator2 = this.Buttons.GetEnumerator();
            while (enumerator2.MoveNext())
            {
                enumerator2.Current._Selected = ConstantSource.a(0) != 0;
                // Invalidate requests a redraw so the button's look follows the reset flag rather
                // than its previous state.
                enumerator2.Current.Invalidate();
            }
        }

        private void OpenDocumentation()
        {
            try
            {
                var ProcessInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = StringLookup.j("", 60050),
                    UseShellExecute = ConstantSource.a(1) != 0
                };
                // A failed launch, for example when no handler exists for the target, is caught by
                // the empty catch. MinimizeMainWindow then never runs, because it follows
                // Process.Start inside the same try block.
                Process.Start(ProcessInfo);
                this.MinimizeMainWindow();
            }
            catch { }
        }

        private void OpenReleaseNotes()
        {
            try
            {
                var ProcessInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = StringLookup.j("", 58268),
                    UseShellExecute = ConstantSource.a(1) != 0
                };
                Process.Start(ProcessInfo);
                this.MinimizeMainWindow();
            }
            catch { }
        }

        /// <summary>
        /// Runs once for this abstract type, before the first access to its static members or the
        /// first instance, so every derived component shares these values.
        /// </summary>
        static Melvofen_ComponentTemplate()
        {
            Log = new Logger(ConstantSource.a(0) != 0, ConstantSource.a(0) != 0);
            ActiveState = (Choice)ConstantSource.a(0);
            PerformanceBenchmark = new Benchmark();
            LabelText = StringLookup.j("", 63095);
        }

        private void OnDocumentChanged(GH_Document document)
        {
            this.AutoStart = ConstantSource.a(1) != 0;
            this.StartTimer();
            this.ExpireSolution(ConstantSource.a(0) != 0);
        }

        /// <summary>
        /// Stops the timer before expiring, then sets AutoStart afterwards. This is the reverse of
        /// the order in OnDocumentChanged, which sets AutoStart before starting the timer.
        /// </summary>
        private void OnDocumentReset(GH_Document document)
        {
            this.StopTimer();
            this.ExpireSolution(ConstantSource.a(0) != 0);
            this.AutoStart = ConstantSource.a(0) != 0;
        }

        private void OnDocumentModified(GH_Document document)
        {
            this.IsExpanded = ConstantSource.a(1) != 0;
            this.StartTimer();
            this.ExpireSolution(ConstantSource.a(0) != 0);
            // ChangeCount grows by the ConstantSource.a(1) amount on each modification event.
            this.ChangeCount += ConstantSource.a(1);
        }

        private void HandleRefresh(object sender, EventArgs e) => this.ClearControls();

        /// <summary>
        /// The first and retry buttons both go to OpenContactLink, so they act the same.
        /// </summary>
        private void HandleFirstClick(object sender, EventArgs e) => this.OpenContactLink();

        private void HandleRetryClick(object sender, EventArgs e) => this.OpenContactLink();

        private void HandleStopClick(object sender, EventArgs e) => this.OpenSiteLink();

        private void HandleResetClick(object sender, EventArgs e) => this.OpenHelpLink();

        private void HandleHelpClick(object sender, EventArgs e) => this.OpenDocumentation();

        private void HandleExportClick(object sender, EventArgs e) => this.OpenIssuesLink();

        private void HandleReleaseNotesClick(object sender, EventArgs e) => this.OpenReleaseNotes();

        [Serializable()]
        private sealed class TableLayoutMatcher
        {
            public static readonly TableLayoutMatcher Instance = new TableLayoutMatcher();
            public static Func<TableLayout, bool> LayoutFilter;
            internal bool MatchesId(TableLayout layout) => layout.ID == StringLookup.j("", 63235);
        }

        private sealed class WindowMinimizer
        {
            public Form Window;
            internal void Run()
            {
                // Exceptions from Minimize, such as on a closed form, are swallowed so they cannot
                // escape the queued UI-thread call.
                try { this.Window.Minimize(); }
                catch { }
            }
        }

        private sealed class SideButtonContext
        {
            public Action OnToggled;
            public CustomButton Button;

            /// <summary>
            /// Marks its own button selected, then invokes the callback. A null OnToggled throws a
            /// NullReferenceException after the flag has already been set.
            /// </summary>
            internal void HandleClick(object sender, EventArgs e)
            {
                this.Button._Selected = ConstantSource.a(1) != 0;
                OnToggled();
            }
        }

        private sealed class BottomButtonContext
        {
            public Action OnSelected;
            public CustomButton Button;

            internal void HandleClick(object sender, EventArgs e)
            {
                this.Button._Selected = ConstantSource.a(1) != 0;
                OnSelected();
            }
        }

        private sealed class ToolbarButtonContext
        {
            public Form Window;
            public Melvofen_ComponentTemplate Owner;

            internal void HandleAction(object sender, EventArgs e)
            {
                // Closes the window before clearing Owner.FormsUi.IsOpen. If Close throws, the
                // flag stays as it was.
                this.Window.Close();
                this.Owner.FormsUi.IsOpen = ConstantSource.a(0) != 0;
            }

            internal void HandleMinimize(object sender, EventArgs e) => this.Window.Minimize();
        }

        private sealed partial class ControlBindings
        {
            public System.Action DeferredAction;
            public Melvofen_ComponentTemplate Owner;
            public CustomToggle FirstToggle, SecondToggle;
            public CustomTextBox FirstTextBox;
            public Label FirstLabel;
            /// <summary>
            /// The first, third and fourth text boxes each pair with a label and a key string; the
            /// second pairs with SecondLabel and IdSource.
            /// </summary>
            public string FirstKey;
            public CustomTextBox SecondTextBox;
            public Label SecondLabel;
            public string IdSource;
            public CustomTextBox ThirdTextBox;
            public Label ThirdLabel;
            public string ThirdKey;
            public CustomTextBox FourthTextBox;
            public Label FourthLabel;
            public string FourthKey;
            public Label FifthLabel;
        }
    }
}
