/*
 * Builds one hidden Eto page for this Grasshopper component and returns it after adding it to ch.
 * The page stacks a title block, an input section and an info section. The input section holds a
 * text box and an apply button. The info section holds a scrollable description, a main action
 * button and a row of three option buttons. The single layout variable is reused for each table,
 * so each finished table is stored in its own variable before the next one is built.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.UIUX;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        TableLayout h()
        {
            Label titleLabel, subtitleLabel, inputHeaderLabel, inputHintLabel;
            CustomButton applyButton;
            CustomPanel descriptionPanel;
            Label infoHeaderLabel, infoHintLabel;
            CustomButton mainActionButton, firstOptionButton, secondOptionButton, thirdOptionButton;
            TableLayout inputSection, infoSection, contentLayout, page, layout;

            // This is assigned before any other bm member is used here, so every later bm call in
            // this method runs with it already set.
            bm.cp = this;
            titleLabel = bm.e(dh.@as, v.ix);
            subtitleLabel = bm.e(dh.at, v.iy);

            inputHeaderLabel = bm.e(dh.ar, v.iz);
            inputHintLabel = bm.e(dh.bp, v.e, v.g);
            // This keeps the hint inset by v.u on each side; with v.p at 300 and v.u at 12, the
            // hint is 276 wide.
            inputHintLabel.Width = v.p - 2 * v.u;

            // The text box goes into the cp field rather than a local, so it stays reachable from
            // the component after this method returns.
            cp = new CustomTextBox(cc, v.x, v.y, TextAlignment.Left, dh.bz, CustomTextBox.InputFilter.None);
            applyButton = new CustomButton(v.x, v.y, dh.bx, dh.bz)
            {
                _Font = v.iy,
                _TextColor = v.f,
                _BackgroundColor = v.l[aa.a(14)]
            };
            // Each call to this method makes new buttons, so handlers are attached to fresh
            // controls and never stacked on an earlier page's button.
            applyButton.Click += bm.cq;

            Label descriptionLabel = bm.e(cd, v.iy);
            descriptionLabel.Width = v.p - aa.a(19) * v.u;
            // The panel height is a fraction of the page height v.q, found by dividing by aa.d(78)
            // and truncating to int.
            descriptionPanel = new CustomPanel(v.p - 2 * v.u, (int)(v.q / aa.d(78)), dh.bz)
            {
                _BackgroundColor = v.l[aa.a(17)],
                Padding = v.u
            };
            // The scroller widens the label to the panel but leaves its height free, so long text
            // scrolls vertically instead of being clipped.
            descriptionPanel.Content = new Scrollable
            {
                Content = descriptionLabel,
                ExpandContentWidth = true,
                ExpandContentHeight = false,
                Border = BorderType.None
            };

            infoHeaderLabel = bm.e(dh.ay, v.iz);
            infoHintLabel = bm.e(dh.av, v.e, v.g);
            mainActionButton = new CustomButton(v.x, v.y, dh.au, dh.bz)
            {
                _Font = v.iy,
                _TextColor = v.f,
                _BackgroundColor = v.l[aa.a(16)]
            };
            // Only the main action button gets a handler in this method; the three option buttons
            // are created with none.
            mainActionButton.Click += bm.m;

            firstOptionButton = new CustomButton(v.x, v.y, dh.aw, dh.bz)
            {
                _Font = v.iy,
                _TextColor = v.f,
                _BackgroundColor = v.l[aa.a(14)]
            };
            secondOptionButton = new CustomButton(v.x, v.y, dh.ax, dh.bz)
            {
                _Font = v.iy,
                _TextColor = v.f,
                _BackgroundColor = v.l[aa.a(14)]
            };
            thirdOptionButton = new CustomButton(v.x, v.y, dh.az, dh.bz)
            {
                _Font = v.iy,
                _TextColor = v.f,
                _BackgroundColor = v.l[aa.a(14)]
            };

            layout = new TableLayout();
            layout.Padding = new Padding(0, 0);
            layout.Spacing = new Size(0, aa.a(37));
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(bm.k(inputHeaderLabel, inputHintLabel, expand: 1));
            TableLayout inputRow = new TableLayout();
            inputRow.Spacing = new Size(aa.a(19), 0);
            // The text box cell scales and the button cell does not, so extra width goes to the
            // text box while the button keeps its size.
            inputRow.Rows.Add(new TableRow(
                new TableCell(cp, false)
                {
                    ScaleWidth = true
                },
                new TableCell(applyButton, false)
                {
                    ScaleWidth = false
                }));
            layout.Rows.Add(inputRow);
            // This is captured now because layout is reassigned on the next line.
            inputSection = layout;

            layout = new TableLayout();
            layout.Padding = new Padding(0, 0);
            layout.Spacing = new Size(0, aa.a(45));
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(bm.k(infoHeaderLabel, infoHintLabel, expand: 1));
            // This is the only scaling row in the info section, so extra height there goes to the
            // description panel.
            layout.Rows.Add(new TableRow(descriptionPanel)
            {
                ScaleHeight = true
            });
            TableLayout actionLayout = new TableLayout();
            actionLayout.Spacing = new Size(0, aa.a(37));
            actionLayout.Rows.Add(new TableRow(mainActionButton));
            TableLayout optionRow = new TableLayout();
            optionRow.Spacing = new Size(aa.a(37), 0);
            // All three cells scale, so the option buttons split the row width equally.
            optionRow.Rows.Add(new TableRow(
                new TableCell(firstOptionButton, false)
                {
                    ScaleWidth = true
                },
                new TableCell(secondOptionButton, false)
                {
                    ScaleWidth = true
                },
                new TableCell(thirdOptionButton, false)
                {
                    ScaleWidth = true
                }));
            actionLayout.Rows.Add(optionRow);
            layout.Rows.Add(actionLayout);
            infoSection = layout;

            layout = new TableLayout();
            layout.Padding = new Padding(0, 0);
            layout.Spacing = new Size(0, aa.a(10));
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(new TableRow(inputSection));
            layout.Rows.Add(new TableRow(infoSection));
            contentLayout = layout;

            layout = new TableLayout();
            layout.ID = dh.aj;
            layout.Padding = new Padding(aa.a(37), aa.a(37));
            layout.Spacing = new Size(0, aa.a(63));
            // The width matches the hint and description insets, and the height fills v.q.
            layout.Width = v.p - 2 * v.u;
            layout.Height = v.q;
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(new TableRow(new TableCell(bm.l(titleLabel, subtitleLabel, -1))));
            layout.Rows.Add(new TableRow(contentLayout));
            // This empty trailing row sits below the content, so the content stays packed at the
            // top.
            layout.Rows.Add(new TableRow(new TableCell()));
            // The page is built hidden.
            layout.Visible = false;
            page = layout;

            // It is added to ch before being returned, so callers get a page that is already
            // registered there.
            ch.Add(page);
            return page;
        }
    }
}
