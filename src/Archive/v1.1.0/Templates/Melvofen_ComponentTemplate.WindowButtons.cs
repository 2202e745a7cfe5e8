/*
 * Builds three parts of an Eto window for a Grasshopper component: a column of image action
 * buttons, a pair of small buttons in the top-right corner, and a centred table of labels with an
 * icon. Each builder creates its controls, wires click handlers as local functions, places them at
 * pixel positions worked out from UiTheme and the panel size, and returns them. Action buttons are
 * also appended to the shared ActionButtons list, and the table to PanelLayouts. The panel must
 * already be sized before the pixel builders run, because every position is taken from panel.Width
 * and panel.Height.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Bitmap = System.Drawing.Bitmap;

namespace BellaNex.Archive.v1._1._0.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private List<UIUX.CustomButton> BuildActionButtons(PixelLayout layout, UIUX.CustomPanel panel)
        {
            // The square button side is the right margin minus two item widths; for example, a
            // margin of 60 and an item width of 10 would give 40-pixel buttons.
            int buttonSize = UiTheme.RightMargin - (2 * UiTheme.ItemWidth);
            List<Bitmap> normalImages = new List<Bitmap> { BellaNex.Properties.Resources.ResourceImage21, BellaNex.Properties.Resources.ResourceImage43 };
            List<Bitmap> hoverImages = new List<Bitmap> { BellaNex.Properties.Resources.ResourceImage19, BellaNex.Properties.Resources.ResourceImage44 };
            List<Bitmap> pressedImages = new List<Bitmap> { BellaNex.Properties.Resources.ResourceImage20, BellaNex.Properties.Resources.ResourceImage45 };
            List<Action> actions = new List<Action> { new Action(this.OpenFirstLinkAndMinimize), new Action(this.ShowSeventhSection) };
            List<string> tooltips = new List<string> { " Logs", " Settings" };
            List<UIUX.CustomButton> buttons = new List<UIUX.CustomButton>();
            // The hover, pressed, action and tooltip lists are read with the same index as
            // normalImages, so all five must keep the same length and order. A shorter list throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < normalImages.Count; i++)
            {
                // Each button's handler captures this per-iteration variable, so it calls its own
                // action and not the last one in the list.
                Action? action = actions[i];
                void onClick(object? _, EventArgs __)
                {
                    action!();
                }
                // A null action produces no button, but i still advances, so that slot in the
                // column is left empty.
                if (action != null)
                {
                    UIUX.CustomButton button = new UIUX.CustomButton(buttonSize, buttonSize, UIUX.CustomControls.ToEtoBitmap(normalImages[i]), UIUX.CustomControls.ToEtoBitmap(hoverImages[i]), UIUX.CustomControls.ToEtoBitmap(pressedImages[i]), (float)UiTheme.ExtraOffset)
                    {
                        _BackgroundColor = Colors.Transparent,
                        _BorderColor = Colors.White,
                        ToolTip = tooltips[i]
                    };
                    #pragma warning disable IDE0001
                    button.Click += onClick;
                    #pragma warning restore IDE0001
                    buttons.Add(button);
                    ActionButtons.Add(button);
                    // Buttons are centred horizontally and stacked upward from the bottom edge.
                    // With a panel height of 500, BottomInset 20, a button size of 40 and
                    // ItemHeight 10, i=0 lands at y=440 and i=1 at y=390, which places Logs below
                    // Settings.
                    Point location = new Point((panel.Width - buttonSize) / 2, panel.Height - UiTheme.BottomInset - buttonSize - (i * (buttonSize + UiTheme.ItemHeight)));
                    layout.Add(button, location);
                }
            }
            return buttons;
        }
        /// <summary>
        /// Creates the close and minimize buttons. Both take their size from ConstantSource and
        /// differ only in palette colour and click behaviour.
        /// </summary>
        private List<UIUX.CustomButton> BuildNavButtons(Form form, PixelLayout layout, UIUX.CustomPanel panel)
        {
            List<UIUX.CustomButton> buttons = new List<UIUX.CustomButton>();
            void OnWindowAction(object? _, EventArgs __)
            {
                // Closes the form passed to this builder, not the panel.
                form.Close();
            }
            UIUX.CustomButton windowButton = new UIUX.CustomButton(ConstantSource.a(82), ConstantSource.a(82), "", ConstantSource.c(4)) { _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(16)] };
            #pragma warning disable IDE0001
            windowButton.Click += OnWindowAction;
            #pragma warning restore IDE0001
            buttons.Add(windowButton);
            void OnMinimizeRequested(object? _, EventArgs __)
            {
                // Minimizing does not close the form here. It saves false to the persisted setting
                // and changes _ComponentStatus, leaving the closing to whatever code watches that
                // status.
                Archive.v1._1._0.Properties.Settings.Default.e = false;
                Archive.v1._1._0.Properties.Settings.Default.Save();
                _ComponentStatus = UIUX.Layout._Closing;
            }
            UIUX.CustomButton minimizeButton = new UIUX.CustomButton(ConstantSource.a(82), ConstantSource.a(82), "", ConstantSource.c(4)) { _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(68)] };
            #pragma warning disable IDE0001
            minimizeButton.Click += OnMinimizeRequested;
            #pragma warning restore IDE0001
            buttons.Add(minimizeButton);
            // The window button sits flush against the right inset, and the minimize button sits
            // one ItemWidth further left. Both are aligned to TopInset.
            layout.Add(windowButton, panel.Width - windowButton.Width - UiTheme.RightInset, UiTheme.TopInset);
            layout.Add(minimizeButton, panel.Width - windowButton.Width - minimizeButton.Width - UiTheme.RightInset - UiTheme.ItemWidth, UiTheme.TopInset);
            return buttons;
        }
        /// <summary>
        /// Builds a table that centres its content both vertically and horizontally, then registers
        /// it in PanelLayouts.
        /// </summary>
        private TableLayout BuildPanelLayout()
        {
            TableLayout layout = new TableLayout() { ID = ""};
            #pragma warning disable CA1416, IDE0059
            layout.Height = UiTheme.InnerHeight;
            // The width is reduced by RightInset on both sides, so the table fits between the side
            // insets of the inner area.
            layout.Width = UiTheme.InnerWidth - (2 * UiTheme.RightInset);
            #pragma warning restore CA1416, IDE0059
            #pragma warning disable CA1416
            layout.BackgroundColor = Colors.Transparent;
            #pragma warning restore CA1416
            layout.Padding = new Padding(ConstantSource.a(13), ConstantSource.a(13));
            layout.Spacing = new Size(0, ConstantSource.a(45));
            layout.Visible = true;
            Label appLabel = FormsUi.CreateWrappedLabel("", UiTheme.EmphasisFont, UiTheme.BlackColor, TextAlignment.Center);
            Label titleLabel = FormsUi.CreateWrappedLabel(ComponentTitle, UiTheme.BodyFont, UiTheme.BlackColor, TextAlignment.Center);
            Label nameLabel = FormsUi.CreateWrappedLabel("", UiTheme.BodyFont, UiTheme.BlackColor, TextAlignment.Center);
            ImageView icon = new ImageView()
            {
                Image = UIUX.CustomControls.ToEtoBitmap(BellaNex.Properties.Resources.ResourceImage59)
            };
            icon.Width = ConstantSource.a(85);
            icon.Height = ConstantSource.a(58);
            // This empty scaling row and the one at the bottom share the spare height equally,
            // which centres the content rows vertically.
            layout.Rows.Add(new TableRow { ScaleHeight = true, Cells = { new TableCell { } } });
            // The scaling cells on either side of each content cell take the spare width, which
            // centres that control horizontally.
            layout.Rows.Add(new TableRow
            {
                Cells = { new TableCell { ScaleWidth = true }, appLabel, new TableCell { ScaleWidth = true } }
            });
            layout.Rows.Add(new TableRow
            {
                Cells = { new TableCell { ScaleWidth = true }, nameLabel, new TableCell { ScaleWidth = true } }
            });
            layout.Rows.Add(new TableRow
            {
                Cells = { new TableCell { ScaleWidth = true }, titleLabel, new TableCell { ScaleWidth = true } }
            });
            layout.Rows.Add(new TableRow
            {
                Cells = { new TableCell { ScaleWidth = true }, icon, new TableCell { ScaleWidth = true } }
            });
            layout.Rows.Add(new TableRow { ScaleHeight = true, Cells = { new TableCell { } } });
            PanelLayouts.Add(layout);
            return layout;
        }
    }
}
