using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Instances;
using Grasshopper.Kernel;
using System.Linq;
using BellaNex.DefaultParameters;
using BellaNex.CustomObjectClasses;

namespace BellaNex.Utilities
{
    /// <summary>
    /// Draws a row of stacked, full-width push buttons under the component and runs the matching
    /// action when one is clicked.
    /// </summary>
    public class Button_GUIAttributes_Recompute : Grasshopper.Kernel.Attributes.GH_ComponentAttributes
    {
        private List<string> _buttonText;
        private List<RectangleF> _buttonBounds;
        private List<Action> _clickHandles;
        private List<bool> _buttonDown, _buttonHovered;

        private GH_Component myOwner;

        /// <summary>
        /// Button i runs clickHandle[i], so clickHandle needs at least as many entries as
        /// buttonText. Both lists are kept as given, not copied.
        /// </summary>
        public Button_GUIAttributes_Recompute(GH_Component owner, List<string> buttonText, List<Action> clickHandle) : base(owner)
        {
            _buttonText = new List<string>();
            _buttonBounds = new List<RectangleF>();
            _clickHandles = new List<Action>();

            _buttonDown = new List<bool>();
            _buttonHovered = new List<bool>();

            _clickHandles = clickHandle;
            _buttonText = buttonText;
            // The pressed and hovered flags start cleared, one per button text.
            for (int i = 0; i < buttonText.Count; i++)
            {
                _buttonDown.Add(false);
                _buttonHovered.Add(false);
            }

            this.myOwner = owner;
        }

        // Layout is executed as soon as this GH_Component is instantiated (i.e. just before the first Render).
        protected override void Layout()
        {
            //Set the distance between the buttons and the component edges
            int margin = 2;
            //Set the height of the button
            int height = 20;

            //Run the base code provided inside RhinoCommon, should
            //re-create the updated bounds if the component geometry is changed
            base.Layout();

            // Each pass reads Bounds.Bottom after the previous pass grew it, so the buttons stack
            // downward. With two buttons from bottom B, button 0 spans B+4..B+24 and Bounds ends
            // at B+24. Button 1 spans B+28..B+48 and Bounds ends at B+52.
            int i = default;
            //This draws buttons for each of the _buttonText entries in the component.
            while (true)
                //If this index isn't the same as the number of entries in _buttonText then execute
                //otherwise skip
                if (i < _buttonText.Count)
                {
                    //Define the dimensions for the button:
                    //X is the left edge of the component + twice the margin
                    //Y is the bottom edge of the component + twice the margin
                    //Width is the bounds width from the component reduced by four margins
                    //Height is the fixed button height
                    RectangleF button = new RectangleF(Bounds.X + 2 * margin, Bounds.Bottom + 2 * margin,
                        Bounds.Width - (margin * 4), height);

                    //If there are already buttons created, replace it with the new details,
                    //otherwise, add the new buttons
                    if (_buttonBounds.Count == i) _buttonBounds.Add(button);
                    else _buttonBounds[i] = button;

                    // A top margin of 2 grows Bounds by 24, ending exactly at the button's bottom.
                    // A top margin of 4 grows it by 28, leaving 4 below the last button.
                    int topMargin;
                    //Leave more room below the last button than between the buttons
                    if (i != _buttonText.Count - 1) topMargin = 2;
                    else topMargin = 4;

                    //Re-create the component's bounds to account for the new 
                    //button positions
                    Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width,
                        Bounds.Height + height + (topMargin * margin));

                    i++;
                }
                else
                {
                    break;
                }
        }


        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // The component is drawn first so the buttons paint over its body.
            base.Render(canvas, graphics, channel);

            //The buttons are only drawn on the objects channel
            if (channel != GH_CanvasChannel.Objects) return;

            Font font = GH_FontServer.StandardBold;
            // Dividing by the UI scale keeps the label size steady when the canvas is scaled.
            font = new Font(font.FontFamily, font.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);

            Brush fillNormal = global::c.d;
            Brush fillHover = global::c.l;
            Brush fillDown = global::c.k;
            Color borderNormal = global::c.f;
            Color borderHover = global::c.m;
            Color borderDown = global::c.g;

            int i = default;

            //This draws buttons for each of the _buttonText entries in the component.
            while (true)
                if (i < _buttonText.Count)
                {
                    // A diameter of 18 on a 20 tall button makes the ends almost fully round.
                    const int radius = 9;
                    GraphicsPath button =
                        RoundedRect(_buttonBounds[i], radius); // Corner size that's relative to button size

                    Brush fill = _buttonHovered[i] ? fillHover : fillNormal;
                    // The pressed fill wins over the hover fill.
                    if (_buttonDown[i]) graphics.FillPath(fillDown, button);
                    else graphics.FillPath(fill, button);

                    Color borderColour = _buttonHovered[i] ? borderHover : borderNormal;
                    Pen buttonBorder = new Pen(_buttonDown[i] ? borderDown : borderColour)
                        {Width = _buttonDown[i] ? 2 : 1};

                    graphics.DrawPath(buttonBorder, button);
                    // A strip 2 high along the top of the button, whitened with alpha 60 normally,
                    // 40 on hover and 0 when pressed.
                    button = RoundedRect(_buttonBounds[i], 1, true);

                    graphics.FillPath(
                        new SolidBrush(Color.FromArgb(_buttonDown[i] ? 0 :
                            _buttonHovered[i] ? 40 : 60,
                            255, 255, 255)
                        ),
                        button);

                    string text = _buttonText[i];

                    //Render the button text in the middle of the button
                    graphics.DrawString(text, font, global::c.j, _buttonBounds[i],
                        GH_TextRenderingConstants.CenterCenter);

                    i++;
                }
                else
                {
                    break;
                }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            bool left = e.Button == MouseButtons.Left;

            //Left mouse button
            if (left)
            {
                // The first button under the pointer wins. Capture keeps the mouse-up coming to
                // this object.
                int i = 0;
                while (i < _buttonText.Count)
                {
                    RectangleF button = _buttonBounds[i];
                    bool overButton = button.Contains(e.CanvasLocation);
                    if (overButton)
                    {
                        _buttonDown[i] = true;
                        Owner.OnDisplayExpired(false);
                        return GH_ObjectResponse.Capture;
                    }

                    i++;
                }
            }

            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            bool left = e.Button == MouseButtons.Left;

            //Left mouse button
            if (left)
            {
                for (int i = 0; i < _buttonText.Count; i++)
                {
                    RectangleF button = _buttonBounds[i];
                    bool overButton = button.Contains(e.CanvasLocation);

                    // The action runs only if the release lands on the same button that was
                    // pressed.
                    if (overButton && _buttonDown[i])
                    {
                        // The state is reset and a redraw queued before the action runs.
                        _buttonDown[i] = false;
                        _buttonHovered[i] = false;
                        Owner.OnDisplayExpired(false);

                        _clickHandles[i]();

                        return GH_ObjectResponse.Release;
                    }
                }
            }

            return base.RespondToMouseUp(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            int i = 0;
            // Only one button changes per move. The loop returns on the first hover or the first
            // hover that ends.
            while (i < _buttonText.Count)
            {
                RectangleF button = _buttonBounds[i];
                bool overButton = button.Contains(e.CanvasLocation);

                if (overButton)
                {
                    _buttonHovered[i] = true;
                    Owner.OnDisplayExpired(false);
                    sender.Cursor = Cursors.Hand;
                    return GH_ObjectResponse.Capture;
                }

                if (_buttonHovered[i])
                {
                    _buttonHovered[i] = false;
                    Owner.OnDisplayExpired(false);
                    CursorServer.ResetCursor(sender);
                    return GH_ObjectResponse.Release;
                }

                i++;
            }

            return base.RespondToMouseMove(sender, e);
        }

        /// <summary>
        /// Builds a clockwise outline: top-left, top-right, bottom-right, then bottom-left corner.
        /// </summary>
        public static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool overlay = false)
        {
            RectangleF scaleBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            RectangleF arc = new RectangleF(scaleBounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            // In overlay mode the shape is cut to one diameter high, so only the top corners are
            // rounded.
            if (overlay) scaleBounds.Height = diameter;

            // A radius of 0 gives a plain rectangle with no arcs.
            if (radius == 0)
            {
                path.AddRectangle(scaleBounds);
                return path;
            }

            path.AddArc(arc, 180, 90);

            arc.X = scaleBounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            if (!overlay)
            {
                arc.Y = scaleBounds.Bottom - diameter;
                path.AddArc(arc, 0, 90);

                arc.X = scaleBounds.Left;
                path.AddArc(arc, 90, 90);
            }
            else
            {
                // The overlay's bottom edge is a straight line from right to left, which
                // CloseFigure joins back to the first arc.
                path.AddLine(new PointF(scaleBounds.X + scaleBounds.Width, scaleBounds.Y + scaleBounds.Height),
                    new PointF(scaleBounds.X, scaleBounds.Y + scaleBounds.Height));
            }

            path.CloseFigure();

            return path;
        }
    }
}
