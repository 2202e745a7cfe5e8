/*
 * Builds a hidden inspector panel for the component. The panel has a heading block above a
 * bordered, scrollable table of label pairs. Two parallel string lists are paired by index, so
 * each row shows a bold query next to its information text. The finished panel is added to
 * PanelLayouts and also returned.
 */
namespace BellaNex.Archive.v1._1._0.Templates
{
    using System.Collections.Generic;
    using Eto.Drawing;
    using Eto.Forms;
    using Grasshopper.Kernel;

    /// <summary>
    /// Abstract base class for Melvofen components providing common UI functionality.
    /// Provides common functionality for Melvofen components, including UI layout generation for inspector dialogs.
    /// </summary>
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>Creates the component layout and returns it.</summary>

        private TableLayout BuildLayout3()
        {
            // Create a table with a scroll area
            TableLayout layout = new()
            {
                Padding = new Padding(0),
                Spacing = new Size(0, 7),
                BackgroundColor = Colors.Transparent,
            };

            // queries
            List<string> nouns = new()
            {
                Txt.Ptcpts,
                Txt.Dests,
                Txt.CollBehav,
                Txt.RsprcBehav,
                Txt.RenegBehav, //5
                Txt.Density,
                Txt.Mean,
                Txt.PerArea,
                Txt.CountingMeth,
                Txt.Exprssn,  //10
                Txt.NumOfTimesStep,
                Txt.Duration
            };
            // Paired with nouns by index, so this list needs at least as many entries as nouns;
            // otherwise the lookup in the loop throws ArgumentOutOfRangeException. Both lists
            // currently hold twelve entries.
            List<string> informationVals = new()
            {
                Txt.Scaling,
                Txt.ScalingDistances,
                Txt.Subway,
                Txt.Hotel,
                Txt.Retail, //5
                Txt.EducationFacility,
                Txt.Office,
                Txt.PublicServices,
                Txt.Religious,
                Txt.Recreation, //10
                Txt.Residential,
                Txt.Industrial
            };

            // The row count follows nouns.Count alone, so any extra informationVals entries are
            // ignored.
            for (int i = 0; i < nouns.Count; i++)
            {
                Label query = LabelFactory.Label(nouns[i], UiTheme.BoldBodyFont, null, TextAlignment.Left);
                Label information = LabelFactory.Label(informationVals[i], UiTheme.BodyFont, null, TextAlignment.Left);
                // Each call builds a new row from the two labels, so rows appear in list order.
                TableRow row = LabelFactory.NormalQueryColumn(query, information, null, 1);

                layout.Rows.Add(row);
            }
            // This width is shared by the scroll area and the inner table; for example, an
            // InnerWidth of 400 with a RightInset of 5 gives 400 - 210 = 190.
            int width = UiTheme.InnerWidth - 42 * UiTheme.RightInset;
            Label text = LabelFactory.Label(Txt.HeaderTitle, UiTheme.HeadingFont, null, TextAlignment.Left);
            Label header = LabelFactory.Label(Txt.HeaderInsp, UiTheme.BodyFont, null, TextAlignment.Left);

            // The height is a tenth of InnerHeight, truncated by the int cast; for example, 455
            // becomes 45.
            var scrollableTop = new Scrollable
            {
                Content = layout,
                ExpandContentWidth = true,
                ExpandContentHeight = true,
                Border = BorderType.Bezel,
                Height = (int)(UiTheme.InnerHeight / 10.0),
                Width = width
            };

            // main layout bigger
            var main = new TableLayout
            {
                Padding = new Padding(13),
                Spacing = new Size(0, 7),
                Rows = { new TableRow(new TableCell(LabelFactory.Grid(text, header, -1))), new TableRow(scrollableTop), new TableRow { ScaleHeight = true } },
                ID = "generalMainLayout",
                Width = UiTheme.InnerWidth - 4 * UiTheme.RightInset,
                Height = UiTheme.InnerHeight,
                Visible = false,
                BackgroundColor = Colors.Transparent,
            };
            // Gives the inner table the same width as the scroll area that holds it.
            layout.Width = width;
            // Every call appends a new hidden panel, because main is created with Visible set to
            // false.
            PanelLayouts.Add(main);
            return main;
        }
    }
}
