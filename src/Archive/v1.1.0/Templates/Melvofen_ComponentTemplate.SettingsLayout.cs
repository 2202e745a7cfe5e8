/*
 * Builds two hidden Eto.Forms settings panels for this Grasshopper component and passes each to
 * PanelLayouts.Add before returning it. The main panel creates one AppearanceHandlers object and
 * gives it this component as owner. Each colour picker, toggle, text box and the gradient editor
 * is stored on that object, and each control's change event is bound to a method on it. Starting
 * values are read from component members such as PrimaryColor, ScaleValue, FirstCount and
 * GradientColors. The secondary panel holds only labels and spacer rows and wires no events.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Grasshopper;
using Grasshopper.Kernel;

using BellaNex.Archive.v1._1._0.UIUX;

namespace BellaNex.Archive.v1._1._0.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Each call makes fresh controls and a fresh AppearanceHandlers, then hands the new panel
        /// to PanelLayouts.Add. Calling it again produces a second, separate set.
        /// </summary>
        private TableLayout BuildMainLayout()
        {
            Label cb, cc, cd, ce, cf, cg, ch, ci, cj, ck, cl, cm, cn, co, cp, cq, cr, cs;
            TableLayout ct, cu, cv, cw, cy;

            // This one handler object is shared by every editable control in the panel. The
            // controls are kept as its fields so its event methods can reach them.
            var ca = new AppearanceHandlers();
            ca.owner = this;

            cb = FormsUi.CreateWrappedLabel("Windows Batch (CMD.exe) Path".sid(59750), UiTheme.HeadingFont, null, TextAlignment.Left);
            cc = FormsUi.CreateWrappedLabel("Install Directory".sid(60746), UiTheme.BodyFont, null, TextAlignment.Left);
            cd = FormsUi.CreateWrappedLabel("Install Log".sid(60785), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            ce = FormsUi.CreateWrappedLabel("Base Color".sid(58428), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.firstColorPicker = new CustomColorPicker(UiTheme.ThumbWidth, UiTheme.ThumbHeight, UiTheme.ToEtoColor(PrimaryColor), 1) { _BorderThickness = 2 };
            ca.firstColorPicker.ColorChanged += ca.SetFirstColor;
            cf = FormsUi.CreateWrappedLabel("Definition Tooltip".sid(60300), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            cg = FormsUi.CreateWrappedLabel("Secondary Color".sid(61499), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.secondColorPicker = new CustomColorPicker(UiTheme.ThumbWidth, UiTheme.ThumbHeight, UiTheme.ToEtoColor(SecondaryColor), 1) { _BorderThickness = 2 };
            ca.secondColorPicker.ColorChanged += ca.SetSecondColor;
            ch = FormsUi.CreateWrappedLabel("Base Color".sid(59680), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            ci = FormsUi.CreateWrappedLabel("Font Size".sid(58938), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            // The box is seeded with ScaleValue.ToString(), which formats with the current
            // culture, so the decimal separator may be a comma. It uses the Decimal input filter,
            // while the width and height boxes at 59 and 64 use Numeric.
            ca.thicknessTextBox = new CustomTextBox(ScaleValue.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, 1, CustomTextBox.InputFilter.Decimal);
            ca.thicknessTextBox.TextChanged += ca.ApplyThicknessFromText;
            cj = FormsUi.CreateWrappedLabel("Base Color".sid(59370), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            ck = FormsUi.CreateWrappedLabel("Useful for synthetical experimentation".sid(62602), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.firstToggle = new CustomToggle(UiTheme.LabelWidth, UiTheme.LabelHeight, (float)UiTheme.ExtraOffset, FirstToggleDefault);
            ca.firstToggle.IsToggled += ca.OnFirstToggleChanged;
            cl = FormsUi.CreateWrappedLabel("Enable Unconnected Agents".sid(63146), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            cm = FormsUi.CreateWrappedLabel("Disable Linear Tripartite Network".sid(61405), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.secondToggle = new CustomToggle(UiTheme.LabelWidth, UiTheme.LabelHeight, (float)UiTheme.ExtraOffset, SecondToggleDefault);
            ca.secondToggle.IsToggled += ca.OnSecondToggleChanged;
            cn = FormsUi.CreateWrappedLabel("Useful for presentation purposes".sid(61542), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            co = FormsUi.CreateWrappedLabel("Editor Color".sid(58834), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            // The editor width is InnerWidth minus 68 RightInsets, at a fixed height of 87. For
            // example, with InnerWidth 400 and RightInset 1 it is 332 wide.
            ca.gradientEditor = new CustomGradientEditor(GradientColors, UiTheme.InnerWidth - 68 * UiTheme.RightInset, 87);
            ca.gradientEditor.GradientChanged += ca.CopyGradientStops;
            cp = FormsUi.CreateWrappedLabel("Logo".sid(59594), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            cq = FormsUi.CreateWrappedLabel("Log Temp File".sid(61327), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.widthTextBox = new CustomTextBox(FirstCount.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, 1, CustomTextBox.InputFilter.Numeric);
            ca.widthTextBox.TextChanged += ca.ApplyWidthFromText;
            cr = FormsUi.CreateWrappedLabel("Real Time Sync".sid(63697), UiTheme.BoldBodyFont, null, TextAlignment.Left);

            cs = FormsUi.CreateWrappedLabel("Rendered Title".sid(59180), UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            ca.heightTextBox = new CustomTextBox(SecondCount.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, 1, CustomTextBox.InputFilter.Numeric);
            ca.heightTextBox.TextChanged += ca.ApplyHeightFromText;
            // Each row pairs a bold label and a gray label with one control through
            // CreateTableRow. Rows are separated by 82 units of vertical spacing.
            ct = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(cd, ce, ca.firstColorPicker, 1),
                    FormsUi.CreateTableRow(cf, cg, ca.secondColorPicker, 1),
                    FormsUi.CreateTableRow(ch, ci, ca.thicknessTextBox, 1)
                }
            };

            // cy is reused as the working variable for each sub-table. Every finished table is
            // copied to cu, cv or cw before cy is reassigned, so none is lost.
            cy = new TableLayout();
            cy.Padding = new Padding(0, 0);
            cy.Spacing = new Size(0, 82);
            cy.BackgroundColor = Colors.Transparent;
            // Here the row from CreateTableRow is passed into a new TableRow, unlike ct, which
            // takes the rows directly.
            cy.Rows.Add(new TableRow(FormsUi.CreateTableRow(cj, ck, ca.firstToggle, 1)));
            cy.Rows.Add(new TableRow(FormsUi.CreateTableRow(cl, cm, ca.secondToggle, 1)));
            cy.Rows.Add(new TableRow(FormsUi.CreateTableRow(cp, cq, ca.widthTextBox, 1)));
            cy.Rows.Add(new TableRow(FormsUi.CreateTableRow(cr, cs, ca.heightTextBox, 1)));
            cu = cy;

            cy = new TableLayout();
            cy.Padding = new Padding(0, 0);
            cy.Spacing = new Size(0, 82);
            cy.BackgroundColor = Colors.Transparent;
            // Passing null as the control gives a labels-only row. The gradient editor then gets a
            // full row of its own on the next line.
            cy.Rows.Add(FormsUi.CreateTableRow(cn, co, null, 1));
            cy.Rows.Add(new TableRow(ca.gradientEditor));
            cv = cy;

            // This outer table gets an ID, 13 units of padding, and the theme's inner size less 4
            // RightInsets of width. With InnerWidth 400 and RightInset 1, that is 396.
            cy = new TableLayout() { ID = "VISIBLE_ABF_SPACING_COLLECTED_GRADIENT2".sid(63691) };
            cy.Padding = new Padding(13, 13);
            cy.Spacing = new Size(0, 86);
            cy.Width = UiTheme.InnerWidth - 4 * UiTheme.RightInset;
            cy.Height = UiTheme.InnerHeight;
            cy.BackgroundColor = Colors.Transparent;
            // The heading block from cb and cc comes first, followed by the three sub-tables in
            // order.
            cy.Rows.Add(new TableRow(FormsUi.CreateTableLayout(cb, cc, -1)));
            cy.Rows.Add(new TableRow(ct));
            cy.Rows.Add(new TableRow(cu));
            cy.Rows.Add(new TableRow(cv));
            // This empty scaling row takes up any leftover height, which keeps the content rows
            // packed at the top.
            cy.Rows.Add(new TableRow() { ScaleHeight = true });

            // The panel starts hidden and is both registered and returned.
            cy.Visible = false;
            cw = cy;
            PanelLayouts.Add(cw);

            return cw;
        }

        /// <summary>
        /// Builds a hidden panel with a title, a label whose text starts empty, and a centred
        /// instruction label. No controls or handlers are attached.
        /// </summary>
        private TableLayout BuildSecondaryLayout()
        {
            Label ca, cb, cc;
            TableLayout cd, cf, cg;

            ca = FormsUi.CreateWrappedLabel("Melvofen Settings (reload to re-render)".sid(60056), UiTheme.HeadingFont, null, TextAlignment.Left);
            cb = FormsUi.CreateWrappedLabel("", UiTheme.BodyFont, null, TextAlignment.Left);
            cc = FormsUi.CreateWrappedLabel("Rename this component by RMB > Rename while the component is open. (shift for multi-display, '|' for line break)".sid(60529), UiTheme.HeadingFont, UiTheme.BlackColor, TextAlignment.Center);

            cf = new TableLayout();
            cf.ID = "".sid(60720);
            cf.Padding = new Padding(13, 13);
            cf.Spacing = new Size(13, 13);
            cf.Width = UiTheme.InnerWidth - 4 * UiTheme.RightInset;
            cf.Height = UiTheme.InnerHeight;
            cf.BackgroundColor = Colors.Transparent;

            cf.Rows.Add(new TableRow(ca));
            cf.Rows.Add(new TableRow(cb));
            // The two ScaleHeight rows around cc share the spare height between them. This places
            // the instruction label in the middle of the space below the first two rows.
            cf.Rows.Add(new TableRow(new TableCell()) { ScaleHeight = true });
            cf.Rows.Add(new TableRow(cc));
            cf.Rows.Add(new TableRow(new TableCell()) { ScaleHeight = true });

            // Like the main panel, this one starts hidden and goes to PanelLayouts.Add before it
            // is returned.
            cf.Visible = false;
            cd = cf;
            PanelLayouts.Add(cd);
            cg = cd;

            return cg;
        }
    }
}
