/*
 * Builds a hidden Eto control panel for the component: a title block above a scrollable column
 * holding a colored status panel, five grouped field sections, a progress bar and a group of four
 * caption rows. Each value label is registered in labelsByKey under its identifier, and the four
 * caption rows are also kept in rowLayouts, so other code can look them up and set their text
 * later. BuildControlPanelLayout stores the progress bar, status panel and one field row in fields
 * and appends the finished layout to LayoutPanels. ClearControls empties the same maps and fields.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;

namespace BellaNex.Infrastructure.Grasshopper;

public abstract partial class Melvofen_ComponentTemplate : GH_Component
{
    private TableLayout BuildControlPanelLayout()
    {
        // Clearing first makes a rebuild start with empty maps instead of keeping labels from an
        // earlier panel.
        labelsByKey.Clear();
        rowLayouts.Clear();

        var headerText = FormsUi.CreateWrappedLabel("Melvofen_ControlPanel", AppTheme.HeaderFont, null, TextAlignment.Left);
        var footerText = FormsUi.CreateWrappedLabel("Headers", AppTheme.BodyFont, null, TextAlignment.Left);

        // Build control panel
        var statusLabel = CreateLabel("", "", AppTheme.SubheadingFont, TextAlignment.Left);
        // Replaces the dark text color that CreateLabel assigns, matching the panel background set
        // below.
        statusLabel.TextColor = AppTheme.BackgroundColor;
        var runtimeMeter = CreateLabel("run", "Latest run: ---", AppTheme.BodyFont, TextAlignment.Left);
        runtimeMeter.TextColor = AppTheme.BackgroundColor;

        // Create header/footer rows
        var headerFooter = new TableLayout();
        headerFooter.Padding = new Padding(88, 88);
        headerFooter.Spacing = new Size(0, 2);
        headerFooter.Rows.Add(new TableRow(statusLabel));
        headerFooter.Rows.Add(new TableRow(runtimeMeter));
        // The status and runtime labels sit on a Palette[0] panel kept in ContentPanel, which
        // becomes the first row of the scrolled content.
        ContentPanel = new Panel
        {
                BackgroundColor = AppTheme.Palette[0],
                Content = headerFooter
        };

        // New elements
        var headerRow = BuildGroupLayout("", new Control[]
        {
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                CreateFieldRow("", "")
        });
        // The bar runs from 0 to 85, so it is drawn full only once Value reaches 85.
        progressBar = new ProgressBar
        {
                MinValue = 0,
                MaxValue = 85,
                Value = 0
        };
        var footerRow = BuildGroupLayout("Melvofen_OSDrun&Pause", new Control[]
        {
                progressBar,
                CreateFieldRow("progressBar", "progressBar"),
                CreateFieldRow("Melvofen_OSDrun&Pause", "Melvofen_OSDrun&Pause"),
                CreateFieldRow("", "")
        });
        var detailRow = BuildGroupLayout("", new Control[]
        {
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                CreateFieldRow("", "")
        });
        // MainLayout keeps a reference to this row, which is then placed as the last item of
        // mainRow.
        MainLayout = CreateFieldRow("", "");
        var mainRow = BuildGroupLayout("", new Control[]
        {
                CreateFieldRow("", ""),
                CreateFieldRow("", ""),
                MainLayout
        });
        var extraRow = BuildGroupLayout("", new Control[]
        {
                CreateFieldRow("", ""),
                CreateFieldRow("", "")
        });

        // This is where the label rows get defined
        var scaleLayout = new TableLayout
        {
                Padding = new Padding(0),
                Spacing = new Size(0, 4)
        };
        // Each pass builds one field row and stores two labels. CreateLabel stores the right-hand
        // value label under Melvofen_Label plus the index. The left-hand caption label from the
        // first cell is stored under Melvofen_LabelRef_ plus the index, so index 2 gives
        // Melvofen_Label2 and Melvofen_LabelRef_2.
        for (int labelCounter = 0; labelCounter < 4; labelCounter++)
        {
                var captionLabel = CreateFieldRow($"Melvofen_Label{labelCounter}", "");
                // The cast holds because cell 0 of a CreateFieldRow row is its caption label.
                labelsByKey[$"Melvofen_LabelRef_{labelCounter}"] = (Label)captionLabel.Rows[0].Cells[0].Control;
                rowLayouts.Add(captionLabel);
                scaleLayout.Rows.Add(new TableRow(captionLabel));
        }
        var scale = FormsUi.CreateGroupBox("Melvofen_DataListScrollable", scaleLayout);

        // Build header panel
        var panelLayout = new TableLayout();
        panelLayout.Padding = new Padding(0, 8);
        panelLayout.Spacing = new Size(0, 35);
        // Kept narrower than the scroll viewport: with ContentWidth 400 and TopMargin 10 it is 400
        // - 160 - 5 = 235, against 360 for the Scrollable and 380 for the outer layout.
        panelLayout.Width = AppTheme.ContentWidth - 16 * AppTheme.TopMargin - 5;
        panelLayout.Rows.Add(new TableRow(ContentPanel));
        panelLayout.Rows.Add(new TableRow(headerRow));
        panelLayout.Rows.Add(new TableRow(footerRow));
        panelLayout.Rows.Add(new TableRow(detailRow));
        panelLayout.Rows.Add(new TableRow(mainRow));
        panelLayout.Rows.Add(new TableRow(extraRow));
        panelLayout.Rows.Add(new TableRow(scale));

        // Wrap the panel in a scrollable container
        var scrollable = new Scrollable
        {
                Content = panelLayout,
                ExpandContentWidth = true,
                ExpandContentHeight = false,
                Border = BorderType.None,
                Height = (int)(AppTheme.ContentHeight / 1.2),
                Width = AppTheme.ContentWidth - 4 * AppTheme.TopMargin
        };

        // The outer layout takes the full ContentHeight, so with 600 the Scrollable gets 600 / 1.2
        // = 500 and the title row has room above it.
        var layout = new TableLayout();
        layout.ID = "Melvofen_ControlPanel#";
        layout.Padding = new Padding(10, 10);
        layout.Spacing = new Size(10, 10);
        layout.Width = AppTheme.ContentWidth - 2 * AppTheme.TopMargin;
        layout.Height = AppTheme.ContentHeight;
        layout.BackgroundColor = Colors.Transparent;
        layout.Rows.Add(new TableRow(FormsUi.CreateTableLayout(headerText, footerText, -1)));
        layout.Rows.Add(new TableRow(scrollable));
        // This empty row takes up any spare height, so the title and scroll rows keep their own
        // sizes.
        layout.Rows.Add(new TableRow { ScaleHeight = true });

        // Set panel hidden
        layout.Visible = false;

        // The layout is hidden when added to LayoutPanels, and LayoutMetrics is called before it
        // is returned.
        LayoutPanels.Add(layout);
        LayoutMetrics();
        return layout;
    }

    /// <summary>
    /// Stores by identifier, so a later label with the same identifier takes the earlier one's
    /// place. The many rows built with an empty identifier leave only the last of them under that
    /// key.
    /// </summary>
    private Label CreateLabel(string identifier, string text, Font font, TextAlignment alignment)
    {
            var label = FormsUi.CreateWrappedLabel(text, font, AppTheme.DarkColor, alignment);
            labelsByKey[identifier] = label;
            return label;
    }

    /// <summary>
    /// Clear cached label maps and release created controls
    /// </summary>
    private void ClearControls()
    {
            // Clear cached label maps and label rows
            labelsByKey.Clear();
            rowLayouts.Clear();

            // Release created controls
            MainLayout = null;
            // These fields stay null until BuildControlPanelLayout assigns them again.
            progressBar = null;
            ContentPanel = null;
    }

    /// <summary>
    /// The caption cell scales to fill the row width, while the right-aligned value label keeps its
    /// natural width. The right padding of TopMargin keeps the value off the edge.
    /// </summary>
    private TableLayout CreateFieldRow(string identifier, string caption)
    {
            var captionLabel = FormsUi.CreateWrappedLabel(caption, AppTheme.BodyFont, null, TextAlignment.Left);
            var valueLabel = CreateLabel(identifier, "", AppTheme.SubheadingFont, TextAlignment.Right);

            var row = new TableLayout();
            row.Padding = new Padding(0, 0, AppTheme.TopMargin, 0);
            row.Spacing = new Size(5, 0);
            row.Rows.Add(new TableRow(new TableCell(captionLabel, true), new TableCell(valueLabel, false)));
            return row;
    }
}
