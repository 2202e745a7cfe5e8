/*
 * Builds parts of the settings window: two speed buttons stacked near the panel's bottom center,
 * two small header buttons at the top-right corner, and a centered logo-and-text banner. Each
 * method places its controls in pixel coordinates worked out from the given panel's size and
 * returns what it created; the speed buttons also go into ci and the banner into ch.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using BellaNex.Analysis;
using BellaNex.Interactions;
using BellaNex.CustomObjectClasses;
using BellaNex.Serialization;
using BellaNex.Properties;
using BellaNex.UIUX;
using BellaNex.DefaultParameters;
using BellaNex.Physics;
using BellaNex.Utilities;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private List<CustomButton> CreateSpeedButtons(PixelLayout layout, CustomPanel panel)
        {
            // Square side length: v.o with v.jb taken off on both sides.
            int buttonSize = v.o - 2 * v.jb;
            List<System.Drawing.Bitmap> normalImages = new List<System.Drawing.Bitmap> { Resources.z, Resources.av }
            , hoverImages = new List<System.Drawing.Bitmap> { Resources.x, Resources.aw }
            , pressedImages = new List<System.Drawing.Bitmap> { Resources.y, Resources.ax };
            // The image, action and tooltip lists are parallel, so entry i of each belongs to the
            // same button; all must match normalImages, which sets the loop count.
            List<Action> actions = new List<Action> { new Action(k), new Action(x) };
            List<string> toolTips = new List<string> { "Increase speed", "Decrease speed" };
            List<CustomButton> buttons = new List<CustomButton>();
            for (int i = 0; i < normalImages.Count; i++)
            {
                int index = i;
                var button = new CustomButton(buttonSize, buttonSize, CustomControls.a(normalImages[index]), CustomControls.a(hoverImages[index]), CustomControls.a(pressedImages[index]), v.ad) { _BackgroundColor = Colors.Transparent, _BorderColor = Colors.White, ToolTip = toolTips[index] };
                // Copied into a local declared inside the loop so each Click handler captures its
                // own delegate.
                var action = actions[index];
                if (action != null) button.Click += (sender, e) => action();
                buttons.Add(button);
                // Centered horizontally and stacked upward from the bottom, index 0 lowest. With a
                // panel height of 500, v.s 10, side 30 and v.w 5, index 0 sits at y 460 and index
                // 1 at 425.
                layout.Add(button, new Point((panel.Width - buttonSize) / 2, panel.Height - v.s - buttonSize - index * (buttonSize + v.w)));
                ci.Add(button);
            }
            return buttons;
        }
        private List<CustomButton> CreateHeaderButtons(Form form, PixelLayout layout, CustomPanel panel)
        {
            List<CustomButton> buttons = new List<CustomButton>();
            // The help button passes the window to Tuple.a, while the blank button passes this
            // component.
            var helpButton = new CustomButton(15, 15, "?", null) { _BackgroundColor = v.l[6] }; helpButton.Click += (sender, e) => Tuple.a(form); buttons.Add(helpButton);
            var extraButton = new CustomButton(15, 15, "", null) { _BackgroundColor = v.l[18] }; extraButton.Click += (sender, e) => Tuple.a(this); buttons.Add(extraButton);
            // The help button sits v.u in from the right edge, the blank button sits to its left
            // after a v.jb gap, and both are at height v.r.
            layout.Add(helpButton, panel.Width - helpButton.Width - v.u, v.r);
            layout.Add(extraButton, panel.Width - helpButton.Width - extraButton.Width - v.u - v.jb, v.r);
            return buttons;
        }
        private TableLayout CreateBanner()
        {
            var logo = new ImageView { Image = BellaNex.UIUX.CustomControls.a(Resources.bi), Width = 88, Height = 54 };
            var titleLabel = bm.e("Melvofen", v.iy, v.h, TextAlignment.Center);
            var versionLabel = bm.e("Pedestrian simulation plugin v1.1.0-beta", v.ja, v.h, TextAlignment.Center);
            var screenLabel = bm.e(bj, v.iy, v.h, TextAlignment.Center);
            // Empty ScaleHeight rows share the spare height above, between and below the content,
            // and each content row is flanked by ScaleWidth cells, so the logo and labels stay
            // centered both ways.
            var banner = new TableLayout { ID = "MelvofenBanner", Visible = true, Width = v.p - 8 * v.u, Height = v.q, Spacing = new Size(0, 13), Padding = new Padding(29, 29), BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new TableRow(new TableCell()) { ScaleHeight = true },
                    new TableRow(new TableCell() { ScaleWidth = true }, logo, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell()) { ScaleHeight = true },
                    new TableRow(new TableCell() { ScaleWidth = true }, titleLabel, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell() { ScaleWidth = true }, versionLabel, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell() { ScaleWidth = true }, screenLabel, new TableCell() { ScaleWidth = true }),
                    new TableRow(new TableCell()) { ScaleHeight = true }
                }
            };
            ch.Add(banner);
            return banner;
        }
    }
}
