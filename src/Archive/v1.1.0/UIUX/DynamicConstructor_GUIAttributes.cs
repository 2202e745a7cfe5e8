using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

using Grasshopper;
using System.Drawing.Drawing2D;

namespace BellaNex.Archive.v1._1._0.UIUX
{
    /// <summary>
    /// Draws a column of clickable buttons below the standard component body. Index i links
    /// buttonNameList, buttonList, externalClickHandle, clickedList and hoverList, so every list
    /// must keep one entry per button.
    /// </summary>
    public class DynamicConstructor_GUIAttributes: GH_ComponentAttributes
    {
        List<String> buttonNameList = new List<String>();
        List<RectangleF> buttonList = new List<RectangleF>();
        List<Action> externalClickHandle = new List<Action>();
        List<bool> clickedList = new List<bool>();
        List<bool> hoverList = new List<bool>();
        GH_Component owner;
        /// <summary>
        /// clickHandle needs at least as many actions as buttonText has names, or mouse up throws.
        /// If buttonText is empty, the loop never runs and no buttons are shown.
        /// </summary>
        public DynamicConstructor_GUIAttributes(GH_Component owner, List<String> buttonText, List<Action> clickHandle) : base(owner)
        {
            for (int i = 0; i < buttonText.Count; i++)
            {
                externalClickHandle = clickHandle; // Assigns the set on clicking button action
                this.buttonNameList = buttonText; // Assigns the button text
                clickedList.Add(false); // adds the clicked bool item to the list
                hoverList.Add(false); // adds the hover bool item to the list
            }

            this.owner = owner;
        }

        // Draws the component UI (after inputs/outputs)
        protected override void Layout()
        {
            int offsetIndex = 2; // Dictates the spacing around the buttons
            int clickableHeight = 30;

            // base.Layout() must run first so that Bounds holds the normal component box. Each
            // button is then placed below Bounds.Bottom, and Bounds grows after each one.
            base.Layout();
            int i = 0;

            while(i < buttonNameList.Count)
            {
                float x0 = Bounds.X + 2 * offsetIndex; // Button position start X value
                // Bounds.Bottom is read after the previous button has grown Bounds. With
                // offsetIndex 2, a button starts 4 below that edge and is 30 high.
                float x1 = Bounds.Bottom + 2 * offsetIndex; // Button position start Y value
                // 4 px margin on each side, since x0 already starts 4 in.
                float x2 = Bounds.Width - 4 * offsetIndex; // Button total width
                float x3 = clickableHeight; // Button total height

                var rec0 = new RectangleF(x0, x1, x2, x3);

                // Layout runs again and again, so rectangles are added on the first pass and
                // overwritten after that. This keeps one rectangle per name.
                if (buttonList.Count() == i)
                {
                    buttonList.Add(rec0);
                }
                else
                {
                    buttonList[i] = rec0;
                }

                int extraHeight;
                // Non-last buttons grow Bounds by 30 + 2*2 = 34, which leaves a 4 px gap before
                // the next button. The last one grows it by 38, which leaves 4 px below it.
                if (i == buttonNameList.Count - 1)
                    extraHeight = 4;
                else
                    extraHeight = 2;

                Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + clickableHeight + extraHeight * offsetIndex);
                i++;
            }
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            if (channel != GH_CanvasChannel.Objects) // Only draw on the objects layer
                return;

            Font font = GH_FontServer.StandardBold;
            font = new Font(font.FontFamily, font.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);

            for(int i =0; i<buttonNameList.Count; i++)
            {
                var path = RoundedRect(buttonList[i], 3);
                var buttonBrush = hoverList[i] ? Palette.HoverBrush : Palette.NormalBrush;
                var penColor = hoverList[i] ? Palette.UseAccent : Palette.BorderColor;
                // The pressed state overrides the hover colours and draws a thicker border.
                var pen = new Pen(clickedList[i] ? Palette.AccentColor : penColor) { Width = clickedList[i] ? 1.22f : 0.9f };

                graphics.FillPath(clickedList[i] ? Palette.PressedBrush : buttonBrush, path); // Inner part of button (highlighted)
                graphics.DrawPath(pen, path); // Draws the outline of the button after the interior, to create layering

                
                // Draws a 2 px strip (radius 1, overlay) over the top of the button. Its alpha is
                // 200 at rest, 11 on hover and 0 while pressed.
                graphics.FillPath(new SolidBrush(Color.FromArgb(clickedList[i]? 0 : hoverList[i]? 11 : 200, 10, 10, 10)), RoundedRect(buttonList[i], 1, true));

                String str;
                str = buttonNameList[i];

                graphics.DrawString(str, font, Palette.TextBrush, this.buttonList[i], Grasshopper.GUI.GH_TextRenderingConstants.CenterCenter);
            }
        }

        /// <summary>
        /// A left press inside a button marks it pressed and captures the mouse, so the matching
        /// release comes back here. The first button hit wins.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button != MouseButtons.Left) // Reduces clutter from checking every time statement
                return base.RespondToMouseDown(sender, e);

            for(int i =0; i<buttonNameList.Count; i++)
            {
                bool buttonCheck = buttonList[i].Contains(e.CanvasLocation) ? true : false;

                if(buttonCheck)
                {
                    clickedList[i] = true; // Sets clicked boolean for given button to true
                    (Owner as IGH_DocumentObject).OnDisplayExpired(false); // Redraw the component and push it to the foreground

                    return GH_ObjectResponse.Capture;
                }
            }

            return base.RespondToMouseDown(sender, e);
        }
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button != MouseButtons.Left) // Reduces clutter from checking every time statement
                return base.RespondToMouseUp(sender, e);

            for (int i = 0; i < buttonNameList.Count; i++)
            {
                bool buttonCheck = buttonList[i].Contains(e.CanvasLocation) ? true : false;

                if (buttonCheck && clickedList[i])
                {
                    clickedList[i] = false; // Sets clicked bool to false, so that it stops appearing as pressed
                    hoverList[i] = false;
                    (Owner as IGH_DocumentObject).OnDisplayExpired(false); // Redraw the component and push it to the foreground
                    // The flags are cleared and a redraw is requested before the action runs.
                    externalClickHandle[i](); // Triggers the action assigned to the button

                    return GH_ObjectResponse.Release;
                }
            }

            return base.RespondToMouseUp(sender, e);
        }
        /// <summary>
        /// Changes at most one button per event. Moving straight from one button to another clears
        /// the old hover on one move and sets the new one on the next.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            for(int i = 0; i<buttonNameList.Count; i++) // if we have more than one button, it will iterate through all of them
            {
                bool buttonCheck = buttonList[i].Contains(e.CanvasLocation) ? true : false;

                if (buttonCheck)
                {
                    sender.Cursor = Cursors.Hand;
                    hoverList[i] = true;
                    (Owner as IGH_DocumentObject).OnDisplayExpired(false); // Redraw the component
                    return GH_ObjectResponse.Capture;
                }

                if (hoverList[i]) // The mouse has just left the box
                {
                    Grasshopper.Instances.CursorServer.ResetCursor(sender);
                    hoverList[i] = false;
                    (Owner as IGH_DocumentObject).OnDisplayExpired(false);
                    return GH_ObjectResponse.Release;
                }
            }

            return base.RespondToMouseMove(sender, e);

        }

        /// <summary>
        /// With overlay, only a strip of height 2*radius is traced: rounded top corners and a
        /// straight bottom. Radius 0 returns a plain rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool overlay = false)
        {
            var bounds2 = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            // The arc starts at the top-left corner and is moved corner by corner clockwise (180,
            // 270, 0, 90 degrees).
            RectangleF arc = new RectangleF(bounds2.Location, size);
            GraphicsPath path = new GraphicsPath();

            if (overlay)
                bounds2.Height = diameter;

            // If the input radius is 0, then the corners will not be circular, instead just boxes
            if (radius == 0)
            {
                path.AddRectangle(bounds2);
                return path;
            }

            path.AddArc(arc, 180, 90);
            arc.X = bounds2.Right - diameter;

            path.AddArc(arc, 270, 90);

            if (!overlay)
            {
                // Y moves down before X moves left, so the third arc is bottom-right and the
                // fourth is bottom-left.
                arc.Y = bounds2.Bottom - diameter;
                path.AddArc(arc, 0, 90);
                arc.X = bounds2.Left;
                path.AddArc(arc, 90, 90);
            }
            else
            {
                // CloseFigure joins this line back to the start of the first arc.
                path.AddLine(new PointF(bounds2.X + bounds2.Width, bounds2.Y + bounds2.Height), new PointF(bounds2.X, bounds2.Y + bounds2.Height));
            }

            path.CloseFigure();

            return path;
        }

    }






}
