/*
 * Handles events for the component's window. Link handlers open a web address with the system's
 * default handler and then minimize the host window. Section handlers choose which header panel in
 * PanelLayouts is shown and clear the selection mark on every entry in ActionButtons. Small holder
 * classes pair a button with an action, or a form with its owner, so that one instance method can
 * be attached as an event handler. Document handlers change IsAutoRun or IsLocked and expire the
 * solution, and toggle handlers copy a toggle's state into the owner's Parameters.
 */
using System.Diagnostics;

using Eto.Forms;

using Grasshopper.Kernel;

using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Archive.v1._1._0.Utilities;

namespace BellaNex.Archive.v1._1._0.Templates;

/// <summary>
/// Base component template, which provides general functionality for Melvofen Components.
/// </summary>
public abstract partial class Melvofen_ComponentTemplate : GH_Component
{
    /// <summary>
    /// Runs once, before the type is first used, so the shared static logger, timer, title and
    /// settings exist for every instance.
    /// </summary>
    static Melvofen_ComponentTemplate()
    {
        SharedLogger = new(false, false);
        PerformanceTimer = new();
        ComponentTitle = @"https://github.com/example-dev/Melvofen-PedSim/wiki";
        ActiveSettings = ComponentSettings.Network;
    }

    private void LaunchFileAndMinimize()
    {
        // Any exception from launching is swallowed, and because Start comes before Minimize, a
        // failed launch also leaves the window as it is.
        try
        {
            // UseShellExecute is true so the address goes to the operating system's default
            // handler; with it false, Start would try to run the address as an executable file.
            var test = new ProcessStartInfo
            {
                FileName = @"https://github.com/example-dev/Melvofen-PedSim/wiki",
                UseShellExecute = true
            };
            Process.Start(test);

            // HostWindow may be null when no window is open, so minimizing only happens when one
            // exists.
            if (this.HostWindow != null)
                this.HostWindow.Minimize();
        }
        catch
        {
        }
    }

    private void LaunchOtherFileAndMinimize()
    {
        try
        {
            var test = new ProcessStartInfo
            {
                FileName = @"https://github.com/example-dev/Melvofen-PedSim",
                UseShellExecute = true
            };
            Process.Start(test);

            if (this.HostWindow != null)
                this.HostWindow.Minimize();
        }
        catch
        {
        }
    }

    private void LaunchThirdFileAndMinimize()
    {
        try
        {
            var test = new ProcessStartInfo
            {
                FileName = @"https://chat.example/invite/melvofen",
                UseShellExecute = true
            };
            Process.Start(test);

            if (this.HostWindow != null)
                this.HostWindow.Minimize();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each Show*Section method passes one panel ID; for example, "Header_Basic" makes the panel
    /// with that ID visible and hides all the others.
    /// </summary>
    private void ShowFirstSection()
    {
        this.SetControlVisibilityById("Header_InfoHeader");
    }

    private void ShowSecondSection()
    {
        this.SetControlVisibilityById("Header_InfoIgnoreHeader");
    }

    private void ShowThirdSection()
    {
        this.SetControlVisibilityById("Header_Basic");
    }

    private void ShowFourthSection()
    {
        this.SetControlVisibilityById("Header_Paternoster");
    }

    private void ShowFifthSection()
    {
        this.SetControlVisibilityById("Header_Advanced");
    }

    private void ShowSixthSection()
    {
        this.SetControlVisibilityById("Header_Debug");
    }

    private void ShowSeventhSection()
    {
        this.SetControlVisibilityById("Header_Settings");
    }

    private void SetControlVisibilityById(string a)
    {
        // Every panel is assigned, so after the loop only panels whose ID equals a are visible; an
        // unknown ID hides all of them, and duplicated IDs would all show.
        foreach (var ag in this.PanelLayouts)
            if (ag.ID == a)
                ag.Visible = true;
            else
                ag.Visible = false;

        // Clearing _Selected on all buttons here lets a click handler mark just the pressed button
        // afterwards; Invalidate requests a redraw of each button.
        foreach (var buttons in this.ActionButtons)
        {
            buttons.Invalidate();
            buttons._Selected = false;
        }
    }

    private void UpdateDocumentState(GH_Document document)
    {
        // ExpireSolution(false) marks this component's solution as stale without starting an
        // immediate recompute.
        this.IsAutoRun = true;
        this.ExpireSolution(false);
    }

    private void UpdateDocumentOptions(GH_Document document)
    {
        this.IsAutoRun = false;
        this.ExpireSolution(false);
    }

    private void ApplyDocumentSettings(GH_Document document)
    {
        this.IsLocked = true;
        // UpdateCounter grows by one on each call, so it counts how often these settings were
        // applied.
        this.UpdateCounter += 1;
        this.ExpireSolution(false);
    }

    private void OnFirstEventRaised(object sender, EventArgs e)
    {
        this.OpenSecondLinkAndMinimize();
    }

    private void OnSecondEventRaised(object sender, EventArgs e)
    {
        this.OpenSecondLinkAndMinimize();
    }

    private void OnThirdEventRaised(object sender, EventArgs e)
    {
        this.OpenThirdLinkAndMinimize();
    }

    private void OnFourthEventRaised(object sender, EventArgs e)
    {
        this.OpenFourthLinkAndMinimize();
    }

    private void OnFifthEventRaised(object sender, EventArgs e)
    {
        this.LaunchOtherFileAndMinimize();
    }

    private void OnSixthEventRaised(object sender, EventArgs e)
    {
        this.LaunchFileAndMinimize();
    }

    private void OnSeventhEventRaised(object sender, EventArgs e)
    {
        this.LaunchThirdFileAndMinimize();
    }

    /// <summary>
    /// The action runs first and the button is marked selected afterwards, so a section switch that
    /// clears every selection still leaves this button selected.
    /// </summary>
    private sealed class ButtonActionHandler
    {
        public Action ClickAction;
        public CustomButton Button;

        internal void OnButtonClicked(object sender, EventArgs e)
        {
            this.ClickAction.Invoke();
            this.Button._Selected = true;
        }
    }

    /// <summary>
    /// Unlike ButtonActionHandler, this marks the button selected before running the action.
    /// </summary>
    private sealed class ButtonBinding
    {
        public Action SelectAction;
        public CustomButton ToggleButton;

        internal void OnToggleButtonChanged(object sender, EventArgs e)
        {
            this.ToggleButton._Selected = true;
            this.SelectAction.Invoke();
        }
    }

    /// <summary>
    /// Pairs a form with its owning component so that window buttons can close or minimize that
    /// form.
    /// </summary>
    private sealed class FormButtonContext
    {
        public Form ParentForm;
        public Melvofen_ComponentTemplate Owner;

        internal void OnWindowAction(object sender, EventArgs e)
        {
            this.ParentForm.Close();
            this.Owner.FormsUi.IsWindowClosed = false;
        }

        internal void OnMinimizeRequested(object sender, EventArgs e)
        {
            this.ParentForm.Minimize();
        }
    }

    private sealed partial class ComponentControls
    {
        public Melvofen_ComponentTemplate OwnerComponent;
        public CustomToggle ToggleFirst;
        public CustomToggle ToggleSecond;
        public CustomTextBox TextFirst;
        public CustomTextBox TextSecond;
        public CustomTextBox TextThird;
        public Label StatusLabel;
        public Action Callback;

        /// <summary>
        /// Both toggle handlers ignore the state argument and read _ToggleState from the toggle
        /// itself; each sets SpawnReversed as well as its own axis flag, so whichever toggle
        /// changed last decides SpawnReversed.
        /// </summary>
        internal void OnFirstToggleChanged(object sender, bool state)
        {
            this.OwnerComponent.Parameters.SpawnReversed = this.ToggleFirst._ToggleState;
            this.OwnerComponent.Parameters.SpawnHorizontalReversed = this.ToggleFirst._ToggleState;
        }

        internal void OnSecondToggleChanged(object sender, bool state)
        {
            this.OwnerComponent.Parameters.SpawnReversed = this.ToggleSecond._ToggleState;
            this.OwnerComponent.Parameters.SpawnVerticalReversed = this.ToggleSecond._ToggleState;
        }
    }
}
