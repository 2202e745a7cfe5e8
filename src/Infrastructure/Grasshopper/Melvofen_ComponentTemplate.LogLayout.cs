/*
 * Builds the hidden log panel for the component's Eto form and registers it with the other layout
 * panels. Two parallel string lists become label/value rows in an inner table, which is wrapped in
 * a bordered scroll area sized from AppTheme. A fixed header text block sits above that scroll
 * area. A scaling spacer row above both pushes them toward the bottom of the panel.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using Label = Eto.Forms.Label;
using TableCell = Eto.Forms.TableCell;
using TableLayout = Eto.Forms.TableLayout;
using TableRow = Eto.Forms.TableRow;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Returns the same TableLayout it adds to LayoutPanels, so callers and the panel list
        /// share one instance.
        /// </summary>
        private TableLayout BuildLogLayout()
        {
            // UI SYSTEM MESSAGES
            List<string> labels = new() { "Ready State:", "Setup Phase:", "Processing Status:", "Validation Phase:", "Cache Status:", "Farm Status:", "Initialization:", "Input Validation:", "Algorithm Status:", "Data Processing:", "Detection Status:", "Tracking Status:" };
            const string labelValue = "✓ UI system initialized\n⏳ Do NOT run program until user settings are complete.\n⏳ Follow the UI-User Settings sequence.\n✓ Await Step 1 (starting with \"Play\") to start simulation.\n✓ Review results, adjust settings, and proceed to Step 3 when satisfied.";
            // The loop below reads this list by the index of labels, so it must hold at least as
            // many entries as labels (currently 12 each, the last one empty) or the loop throws
            // ArgumentOutOfRangeException.
            List<string> updateValues = new() { " SFM + CA pedestrian movement update", "Prepare simulation vars + components Cache", "Component creating, SFM + caEngine setting", "Preparing statistics logbook", "Populate componeents caches / Build Sub-caches", "Optimizing DataTree queries", "Complete click Play - OPTIMIZATIONS ENABLED", "Validating pedestrians in simulation", "SFM + caEngine running, built logbook", "Processing data while Melvofen engine is running", "Simulation stopped - Export logbook", "" };
            const string updateValue = "✓ Melvofen is ready for simulation\n✓ Pan ↓ to \"Set simulation variables\" panel and complete set up first before clicking Play. \n✓ Once simulation variables are set, refer back here for simulation guidance.\n✓ All components will reconfigure after you change a user setting.";

            Label labelTitle = FormsUi.CreateWrappedLabel(labelValue, AppTheme.HeaderFont, null, TextAlignment.Left);
            Label valueTitle = FormsUi.CreateWrappedLabel(updateValue, AppTheme.BodyFont, null, TextAlignment.Left);

            TableLayout tableLogMain = new()
            {
                Padding = new(0),
                Spacing = new(0, 87),
                BackgroundColor = Colors.Transparent
            };

            int index = 0;
            // Each pass makes one row: the label in a subheading font and its matching value in
            // body font.
            while (index < labels.Count)
            {
                Label currentLabel = FormsUi.CreateWrappedLabel(labels[index], AppTheme.SubheadingFont, null, TextAlignment.Left);
                Label currentValue = FormsUi.CreateWrappedLabel(updateValues[index], AppTheme.BodyFont, null, TextAlignment.Left);

                TableRow currentRow1 = FormsUi.CreateTableRow(currentLabel, currentValue, null, 1);

                tableLogMain.Rows.Add(currentRow1);
                index++;
            }

            // Width is the content width minus ConstantSource.a(68) multiples of TopMargin; the
            // inner table and its scroll area share it so they line up.
            int logWidth = AppTheme.ContentWidth - ConstantSource.a(68) * AppTheme.TopMargin;
            tableLogMain.Width = logWidth;

            Scrollable scrollableLog = new()
            {
                Content = tableLogMain,
                ExpandContentWidth = true,
                ExpandContentHeight = true,
                Border = BorderType.Line,
                Height = (int)(AppTheme.ContentHeight / 10.0),
                Width = logWidth
            };

            // Starts with Visible false, so the panel is not shown until something sets Visible to
            // true.
            TableLayout tableLog = new()
            {
                ID = "tableLog",
                Width = AppTheme.ContentWidth - 4 * AppTheme.TopMargin,
                Height = AppTheme.ContentHeight,
                Visible = false,
                Padding = new(13),
                Spacing = new(0, 86),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new() { ScaleHeight = true }, // Spacer for alignment
                    new(FormsUi.CreateTableLayout(labelTitle, valueTitle, -1)), // System Check
                    new(scrollableLog)
                }
            };

            LayoutPanels.Add(tableLog);
            return tableLog;
        }
    }
}
