/*
 * Fills a dashboard of Eto labels from a SimulationScenario. UpdateDisplay writes formatted text
 * into labels looked up by string key in labelsByKey, derives a percentage from MaxSpeed over
 * MinSpeed for both a label and progressBar, shows or hides one row per key/value pair, and
 * finally recolors the panel by scenario kind. BuildGroupLayout stacks controls into a titled
 * group box. The labels, rowLayouts, progressBar, MainLayout and ContentPanel must already exist
 * before UpdateDisplay runs.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using BellaNex.UI.Controls;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;

namespace BellaNex.Infrastructure.Grasshopper;

public abstract partial class Melvofen_ComponentTemplate : GH_Component
{
    /// <summary>
    /// Each control gets its own row with 4 pixels of vertical spacing. The group box is then
    /// placed as the single row of a padding-free outer table, so the caller receives one
    /// TableLayout it can add as a row.
    /// </summary>
    private TableLayout BuildGroupLayout(string title, params Control[] controls)
    {
        TableLayout inner = new TableLayout
        {
            Padding = new Padding(0),
            Spacing = new Size(0, 4)
        };

        foreach (Control item in controls)
        {
            inner.Rows.Add(new TableRow(item));
        }

        GroupBox form = this.FormsUi.CreateGroupBox(title, inner);
        TableLayout tableLayout = new TableLayout();
        tableLayout.Rows.Add(new TableRow(form));
        tableLayout.Padding = new Padding(0);
        return tableLayout;
    }

    private void UpdateDisplay(SimulationScenario scenario)
    {
        this.SetLabelText("Agent Type", GetModeName(scenario.Kind));
        this.SetLabelText("Sim. Progress", FormatDetail(scenario));
        this.SetLabelText("Current Population", scenario.Title);
        this.SetLabelText("Target Population", scenario.Description);
        // A disabled scenario shows an em dash instead of the number. Invariant culture keeps
        // digits and separators independent of the user's locale.
        this.SetLabelText("Assessment Score", (!scenario.Enabled) ? "—" : scenario.AgentCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("Optimization Goal", (!string.IsNullOrWhiteSpace(scenario.Tag)) ? scenario.Tag : "—");
        this.SetLabelText("Best Iteration Score", (!scenario.Enabled) ? "—" : scenario.SpawnRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Clamped ratio as a whole percent. For example, MaxSpeed 3 and MinSpeed 4 give 0.75,
        // which becomes 75. MaxSpeed 6 and MinSpeed 4 give 1.5, clamped to 100. A MinSpeed of zero
        // or below yields 0 and avoids a division by zero. Math.Round uses banker's rounding here,
        // so 12.5 becomes 12.
        int progressPercent = ((scenario.MinSpeed > 0) ? ((int)System.Math.Round(System.Math.Min(1.0, System.Math.Max(0.0, (double)scenario.MaxSpeed / scenario.MinSpeed)) * 100.0)) : 0);
        this.SetLabelText("ED Cache", scenario.Radius.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Shows the raw pair, such as "3/4". A negative MinSpeed is shown as 0, but MaxSpeed is
        // not clamped.
        this.SetLabelText("Iteration", $"{scenario.MaxSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture)}/{System.Math.Max(0, scenario.MinSpeed).ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        this.MainLayout.Visible = scenario.Looping;
        this.SetLabelText("Iteration Runtime", scenario.ActiveCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("Total Runtime", scenario.Priority.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Uses the same percent as the "Progress" label, so the bar and the text always agree.
        this.progressBar.Value = progressPercent;
        this.SetLabelText("Random Seed", scenario.Capacity.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The hh specifier shows only the hours part of the duration, 0 to 23. Days are dropped,
        // so 1 day 2 hours prints "02:00:00", and no minus sign is printed for negative spans.
        this.SetLabelText("Save File Name", FormatDuration(scenario.Duration));
        this.SetLabelText("Progress", progressPercent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%");
        this.SetLabelText("Cooldown", scenario.Waiting.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("Cumulative Runtime", scenario.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("SED Cache", scenario.Seed.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("ED Cache Write Time", scenario.Entered.ToString(System.Globalization.CultureInfo.InvariantCulture));
        this.SetLabelText("Spawn Retries", scenario.ExitBacklog.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Rows beyond the number of pairs are hidden. Pairs beyond the number of rows are not
        // shown. Label keys use the zero-based row index.
        for (int i = 0; i < rowLayouts.Count; i++)
        {
            bool hasPair = i < scenario.Pairs.Count;
            rowLayouts[i].Visible = hasPair;
            if (hasPair)
            {
                this.SetLabelText($"Seed Combination {i}", scenario.Pairs[i].Key);
                this.SetLabelText($"Variation {i}", scenario.Pairs[i].Value);
            }
        }

        // Theming runs last, after the label texts are set.
        this.ApplyTheme(scenario.Kind);
    }

    /// <summary>
    /// A key with no label is silently ignored. Null text becomes empty, and Invalidate forces a
    /// redraw.
    /// </summary>
    private void SetLabelText(string key, string text)
    {
        if (labelsByKey.TryGetValue(key, out Label value))
        {
            value.Text = text ?? "";
            value.Invalidate();
        }
    }

    private static string FormatDuration(System.TimeSpan duration)
    {
        return duration.ToString(@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string GetModeName(SimulationState state)
    {
        // Any value not listed maps to "Unknown".
        return state switch
        {
            SimulationState.NotSet => "Not Set",
            SimulationState.Stationary => "Stationary",
            SimulationState.OneWay => "One-Way",
            SimulationState.TwoWay => "Two-Way",
            SimulationState.Oscillating => "Oscillating",
            _ => "Unknown",
        };
    }

    private static string FormatDetail(SimulationScenario scenario)
    {
        string result = "";
        switch (scenario.Kind)
        {
            case SimulationState.OneWay:
                result = $"➡️ One-Way (n={scenario.MaxSpeed})";
                break;
            case SimulationState.Stationary:
                result = "⏹️ Stationary";
                break;
            case SimulationState.NotSet:
                result = "⚪ Not set";
                break;
            case SimulationState.TwoWay:
                {
                    // For example, ActiveCount 2 and Waiting 1 give "Cooldown • 3". A sum of zero
                    // or less shows plain "Flowing".
                    int cooldownCount = scenario.ActiveCount + scenario.Waiting;
                    result = ((cooldownCount <= 0) ? "↔️ Flowing" : $"↔️ Flowing (⏱️ Cooldown • {cooldownCount})");
                    break;
                }
            case SimulationState.Oscillating:
                result = (scenario.Motion switch
                {
                    DashboardView.Spawning => $"[1:0-0]✅ Spawning • n={scenario.MaxSpeed}",
                    DashboardView.Moving => $"[1:1-0]✅ Moving • n={scenario.MaxSpeed}",
                    DashboardView.Despawning => $"[1:1-1]✅ Despawning • n={scenario.MaxSpeed}",
                    _ => $"[1:?]✅ Processing Scenario {scenario.MaxSpeed}",
                });
                break;
            // Reached only for Kind values not matched above. It reports the Enabled flag instead
            // of a mode.
            default:
                result = (scenario.Enabled ? "☑️ Printed" : "⬜ Not Printed");
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns before touching the labels if there is no panel. NotSet and unlisted states keep
    /// Palette[0] with BackgroundColor. The indices used require Palette to have at least five
    /// entries. Unlike SetLabelText, the direct dictionary indexing below throws if "Agent Type" or
    /// "Assessment Score" is missing.
    /// </summary>
    private void ApplyTheme(SimulationState state)
    {
        if (ContentPanel == null)
        {
            return;
        }

        Color backgroundColor = AppTheme.Palette[0];
        Color color = AppTheme.BackgroundColor;
        switch (state)
        {
            case SimulationState.Stationary:
                backgroundColor = AppTheme.Palette[1];
                color = AppTheme.DarkColor;
                break;
            case SimulationState.OneWay:
                backgroundColor = AppTheme.Palette[2];
                color = AppTheme.DarkColor;
                break;
            case SimulationState.TwoWay:
                backgroundColor = AppTheme.Palette[4];
                color = AppTheme.BackgroundColor;
                break;
            case SimulationState.Oscillating:
                backgroundColor = AppTheme.Palette[3];
                color = AppTheme.BackgroundColor;
                break;
        }

        ContentPanel.BackgroundColor = backgroundColor;
        labelsByKey["Agent Type"].TextColor = color;
        labelsByKey["Assessment Score"].TextColor = color;
        ContentPanel.Invalidate();
    }
}
