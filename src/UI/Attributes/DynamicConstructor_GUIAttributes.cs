/*
 * Adds a column of clickable buttons below a Grasshopper component's body. Layout stacks one
 * full-width rectangle per label under the component and grows the component bounds to enclose
 * them, and Render draws them on the Objects channel. The mouse handlers track hover and pressed
 * state in lists indexed like the labels, and a left press followed by a release over the same
 * button runs that button's action. Layout must run before any mouse event, because every handler
 * reads the rectangles it stores, and the label, action and state lists must be at least as long
 * as the label count.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using GH_IO.Serialization;
using System.Text.Json;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using BellaNex.Components.Network;
using System.Collections.Generic;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BellaNex.Components;
using Grasshopper;
using Rhino.Geometry.Collections;

namespace BellaNex.UI.Attributes
{
    public class DynamicConstructor_GUIAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Labels, rectangles, actions and the two state flags form parallel lists, where index i
        /// describes the same button in each.
        /// </summary>
        List<string> buttonText = new List<string>();
        List<RectangleF> buttonBounds = new List<RectangleF>();
        List<Action> clickHandle = new List<Action>();
        List<bool> mouseHoverHandle = new List<bool>();
        /// <summary>
        /// Set on left mouse-down over a button and cleared on the next mouse-up, so a button stays
        /// drawn as pressed while the mouse is held.
        /// </summary>
        List<bool> stayToggled = new List<bool>();

        GH_Component owner;

        /// <summary>
        /// The label and action lists are kept by reference rather than copied, and the hover and
        /// pressed flags start false, one per label.
        /// </summary>
        public DynamicConstructor_GUIAttributes(GH_Component owner, List<string> buttonText, List<Action> clickHandle) : base(owner)
        {
            this.buttonText = buttonText;
            this.clickHandle = clickHandle;

            for (int i = 0; i < buttonText.Count; i++)
            {
                mouseHoverHandle.Add(false);
                stayToggled.Add(false);
            }

            this.owner = owner;
        }


        /// <summary>
        /// Runs when the canvas re-lays out the component, so the rectangles are overwritten in
        /// place rather than appended again on later passes.
        /// </summary>
        protected override void Layout()
        {
            //first create base layout
            //create elements internal button elements of component attributes and save them in a list

            int i = 0;
            int button_height = 30;
            int button_space_multiplier = 2;

            base.Layout();

            // Each button is placed just below the bounds as grown so far, which stacks them. With
            // two buttons under a body whose bottom is B, the first spans B+4 to B+34 and the
            // bounds grow by 30+2*2 to B+34. The second spans B+38 to B+68 and the bounds grow by
            // 30+4*2 to B+72, leaving a 4-unit margin under the last button.
            for (i = 0; i < buttonText.Count; i++)
            {
                RectangleF full_bounds = this.Bounds;
                float x_position = full_bounds.X + 2 * button_space_multiplier;
                float y_position = full_bounds.Bottom + 2 * button_space_multiplier;

                full_bounds = this.Bounds;
                float width = full_bounds.Width - 4 * button_space_multiplier;

                RectangleF bounds = new RectangleF(x_position, y_position, width, button_height);

                //create bounds

                if (buttonBounds.Count == i)
                {
                    buttonBounds.Add(bounds);
                }
                else
                {
                    buttonBounds[i] = bounds;
                }
                

                //expand "self" bounds to extend over the button space
                int button_space = 4;
                if (i == buttonText.Count - 1) button_space = 4;

                else button_space = 2;

                this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + button_height + button_space * button_space_multiplier);

            }

        }

        /// <summary>
        /// Scales the bold UI font down by the UI scale factor, so the label keeps its size when
        /// the canvas applies that scale.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {

            Font menu_font = GH_FontServer.StandardBold;
            menu_font = new Font(menu_font.FontFamily, menu_font.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);

            base.Render(canvas, graphics, channel);

            //only render extra buttons on the objects channel

            if (channel != GH_CanvasChannel.Objects) return;

            // rectangles of all buttons
            for (int i = 0; i < buttonText.Count; i++)
            {

                // Button fill depends on state: the pressed brush wins over the hover brush, which
                // wins over the base brush.
                GraphicsPath path = RoundedRect(buttonBounds[i], (int)3);

                //first fill path with colour depending on settings
                Brush fill = mouseHoverHandle[i] == true ? Palette3.BlendedBrush : Palette3.BaseBrush;
                Brush fillPath = this.stayToggled[i] == true ? Palette3.DimBrush : fill;

                graphics.FillPath(fillPath, path);

                Color outline = mouseHoverHandle[i] == true ? Palette3.HighlightColor : Palette3.BlendedColor;
                Pen pen = new Pen(this.stayToggled[i] == true ? Palette3.BaseColor : outline);
                // A pressed button gets a thicker outline in the base colour, so the press shows
                // even when the pointer is also hovering.
                pen.Width = this.stayToggled[i] == true ? 1.5f : 0.75f;

                graphics.DrawPath(pen, path);

                //draw highlight strip along the top of the button
                GraphicsPath highlight = RoundedRect(buttonBounds[i], 1, true);
                // Darkens the rounded top strip with near-black. Alpha is 63 at rest, 44 on hover
                // and 0 when pressed, so the strip fades out as the button is engaged.
                graphics.FillPath(new SolidBrush(Color.FromArgb(this.stayToggled[i] == true ? 0 : (mouseHoverHandle[i] == true ? 44 : 63), 10, 10, 10)), highlight);


                //add button text
                string text = buttonText[i];
                graphics.DrawString(text, menu_font, Palette3.WhiteBrush, buttonBounds[i], GH_TextRenderingConstants.CenterCenter);

            }

        }

        /// <summary>
        /// Returns before reaching the base handler when a button is hit, so a click on a button
        /// neither selects nor drags the component. Capturing the mouse makes the canvas route the
        /// matching mouse-up back here.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {

            GH_ObjectResponse response = GH_ObjectResponse.Ignore;

            if (e.Button == MouseButtons.Left)
            { //only react to buttons on left mouse button down

                // rectangles of all buttons
                for (int i = 0; i < buttonText.Count; i++)
                {
                    RectangleF default_bounds = this.buttonBounds[i];

                    bool isOver = false;

                    isOver = default_bounds.Contains(e.CanvasLocation);

                    if (isOver)
                    {
                        stayToggled[i] = true;
                        response = GH_ObjectResponse.Capture;
                        this.Owner.OnDisplayExpired(false);

                        return response;
                    }

                }
            }

            response = base.RespondToMouseDown(sender, e);

            return response;
        }
        
        
        /// <summary>
        /// The press completes only if the release is over a button that is marked as pressed.
        /// Releasing elsewhere clears the pressed flag of the first pressed button the loop reaches
        /// without running its action.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {


            GH_ObjectResponse response = GH_ObjectResponse.Ignore;

            if (e.Button == MouseButtons.Left)
            { //only react to buttons on left mouse button up

                // rectangles of all buttons
                for (int i = 0; i < buttonText.Count; i++)
                {
                    RectangleF default_bounds = this.buttonBounds[i];

                    bool isOver = false;

                    isOver = default_bounds.Contains(e.CanvasLocation);

                    if (isOver)
                    {

                        if (stayToggled[i])
                        {
                            stayToggled[i] = false;
                            mouseHoverHandle[i] = false;
                            this.Owner.OnDisplayExpired(false);
                            // The flags are cleared and a redraw is requested before the action
                            // runs, so the button is already shown at rest when the action
                            // executes.
                            this.clickHandle[i]();
                            response = GH_ObjectResponse.Release;

                            return response;
                        }

                    }
                    else if (stayToggled[i])
                    {
                        stayToggled[i] = false;
                        this.Owner.OnDisplayExpired(false);
                        response = GH_ObjectResponse.Release;

                        return response;
                    }
                }
            }

            response = base.RespondToMouseUp(sender, e);

            return response;
        }
        
        
        /// <summary>
        /// Only the first button under the pointer is marked as hovered, and the cursor turns into
        /// a hand. When the pointer leaves a hovered button, its flag is cleared, the cursor is
        /// reset and capture is released.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            GH_ObjectResponse response = GH_ObjectResponse.Ignore;


            for (int i = 0; i < buttonText.Count; i++)
            {

                bool isOver = false;

                RectangleF default_bounds = this.buttonBounds[i];

                isOver = default_bounds.Contains(e.CanvasLocation);

                if (isOver)
                {
                    this.mouseHoverHandle[i] = true;
                    this.Owner.OnDisplayExpired(false);
                    sender.Cursor = Cursors.Hand;
                    response = GH_ObjectResponse.Capture;

                    return response;
                }
                else
                {
                    if (this.mouseHoverHandle[i])
                    {
                        this.mouseHoverHandle[i] = false;
                        this.Owner.OnDisplayExpired(false);

                        Grasshopper.Instances.CursorServer.ResetCursor(sender);

                        response = GH_ObjectResponse.Release;

                        return response;
                    }

                }
                

            }
            // Passes the move to the base handler when the pointer is over no button and no hover
            // flag had to be cleared.
            return base.RespondToMouseMove(sender, e);
        }
        
        
        //graphics stuff

        public static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool overlay = false)
        {
            // The arc rectangle is built from the full bounds before any overlay trim, but each
            // corner step resets its position, so only its diameter-sized square matters.
            RectangleF baseRect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            int diameter = radius*2;
            Size sizeVar = new Size(diameter, diameter);
            RectangleF arcRect = new RectangleF(baseRect.Location, sizeVar);
            GraphicsPath path = new GraphicsPath();

            //overlay only covers a strip of one diameter at the top
            if(overlay == true) baseRect.Height = diameter;

            // With radius 0 the shape is a plain rectangle. For an overlay this is the zero-height
            // strip.
            if(radius == 0)
            {
                path.AddRectangle(baseRect);
                return path;
            }

            //top left
            arcRect.X = baseRect.Left;
            arcRect.Y = baseRect.Top;
            // Corners go clockwise from the top-left, each a 90-degree arc in a diameter-sized
            // square. With radius 3 each corner uses a 6 by 6 square.
            path.AddArc(arcRect, 180, 90);

            //top right
            arcRect.X = baseRect.Right - diameter;
            arcRect.Y = baseRect.Top;
            path.AddArc(arcRect, 270, 90);

            if(overlay == false)
            {
                //bottom right
                arcRect.X = baseRect.Right - diameter;
                arcRect.Y = baseRect.Bottom - diameter;
                path.AddArc(arcRect, 0, 90);

                //bottom left
                arcRect.X = baseRect.Left;
                // Keeps the bottom-right arc's Y, so only X has to move for the bottom-left
                // corner.
                path.AddArc(arcRect, 90, 90);
            }
            else
            {
                // The overlay strip has a flat bottom. With radius 1 it covers the top 2 units of
                // the button, rounded only at its upper corners.
                path.AddLine(new PointF(baseRect.X + baseRect.Width, baseRect.Y + baseRect.Height), new PointF(baseRect.X, baseRect.Y + baseRect.Height));
            }

            path.CloseFigure();
            return path;
        }
    }
}
