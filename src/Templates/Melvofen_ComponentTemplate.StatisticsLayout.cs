/*
 * Builds a hidden statistics panel whose title and subtitle labels sit above a scrollable table of
 * name and value label pairs. Each row pairs the name and value texts at the same index, and all
 * sizes come from values read off v. The finished panel is added to ch and also returned.
 */
using Eto.Forms;
using Eto.Drawing;
using Grasshopper.Kernel;
using System.Collections.Generic;
using BellaNex.UIUX;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private TableLayout CreateStatisticsPanel()
        {
            // valueTexts is read at the same index as nameTexts, and the loop is bounded by
            // nameTexts.Count, so valueTexts must hold at least as many entries. Both hold twelve
            // here.
            List<string> valueTexts = new List<string>()
            {
                ab.j("", 62745),
                ab.j("", 58597),
                ab.j("", 58908),
                ab.j("", 61924),
                ab.j("", 60231),
                ab.j("", 62925),
                ab.j("", 58951),
                ab.j("", 61208),
                ab.j("", 60782),
                ab.j("", 58969),
                ab.j("", 58254),
                ab.j("", 59943),
            };
            List<string> nameTexts = new List<string>()
            {
                ab.j("", 61737),
                ab.j("", 59218),
                ab.j("", 60612),
                ab.j("", 58119),
                ab.j("", 58329),
                ab.j("", 59477),
                ab.j("", 59326),
                ab.j("", 60031),
                ab.j("", 62439),
                ab.j("", 59875),
                ab.j("", 57814),
                ab.j("", 58392),
            };
            TableLayout statisticsTable = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(0, 0),
                Spacing = new Eto.Drawing.Size(0, 10),
                BackgroundColor = Colors.Transparent
            };
            // One row is added per name, in list order, so the row order on screen follows the
            // order of the two lists.
            for (var i = 0; i < nameTexts.Count; i++)
            {
                Label nameLabel = bm.e(nameTexts[i], v.iz);
                Label valueLabel = bm.e(valueTexts[i], v.iy);
                TableRow row = bm.k(nameLabel, valueLabel, null, 1);
                statisticsTable.Rows.Add(row);
            }
            Label titleLabel = bm.e(ab.j("", 61569), v.ix);
            Label subtitleLabel = bm.e(ab.j("", 61557), v.iy);
            // The scrollable's width sits 18 units of v.u inside v.p, while the panel is only 4
            // units narrower. For example, v.p = 400 and v.u = 10 give 220 here and 360 for the
            // panel.
            int viewportWidth = v.p - 18 * v.u;
            var scrollable = new Scrollable
            {
                Content = statisticsTable,
                ExpandContentWidth = true,
                ExpandContentHeight = true,
                Border = BorderType.None,
                Height = (int)(v.q / 4.5),
                Width = viewportWidth,
            };
            // The panel starts hidden.
            TableLayout panel = new TableLayout()
            {
                Visible = false
            };
            panel.Width = v.p - 4 * v.u;
            panel.Spacing = new Eto.Drawing.Size(0, 43);
            panel.Height = v.q;
            panel.Rows.Add(new TableRow(new TableCell(bm.l(titleLabel, subtitleLabel))));
            panel.Rows.Add(new TableRow(new TableCell(scrollable)));
            panel.Padding = new Eto.Drawing.Padding(37, 37);
            // This empty row has ScaleHeight set, so it takes up any spare height and keeps the
            // title and table at the top.
            panel.Rows.Add(new TableRow { ScaleHeight = true });
            panel.ID = ab.j("", 59864);
            panel.BackgroundColor = Colors.Transparent;
            // The table is given the same width as the scrollable viewport.
            statisticsTable.Width = viewportWidth;
            ch.Add(panel);
            return panel;
        }
    }
}
