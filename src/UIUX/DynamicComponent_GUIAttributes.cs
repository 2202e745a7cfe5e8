/*
 * Draws a row of clickable buttons under a Grasshopper component and runs a per-button action when
 * one is clicked. The constructor takes parallel lists of labels and actions and sizes the pressed
 * and hovered flags to match. Layout places each button rectangle below the component body and
 * grows the component's bounds to include it. Render paints each button from the pressed and
 * hovered flags. The mouse handlers update those flags, ask for a redraw and run the action on
 * release. The handlers index buttonBounds, so Layout must have run before any mouse event or
 * paint.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BellaNex.UIUX
{
    public class DynamicConstructor_GUIAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Drives the loop count in every method, so the other lists must have at least this many
        /// entries.
        /// </summary>
        List<string> buttonText; //Text to display on each button

        List<RectangleF> buttonBounds; //Collection of RectangleFs that encompass each button

        /// <summary>
        /// Indexed in parallel with buttonText; a null entry is skipped by the null-conditional
        /// invoke on mouse up.
        /// </summary>
        List<Action> clickAction; //Could be used to launch a UI for example, can be set to null so that it does nothing

        List<bool> pressed; //Tracks if the mouse is pressed down on the button

        List<bool> hovered; //Tracks if the mouse is over the button

        GH_Component owner;

        /// <summary>
        /// clickHandle must hold an entry for each label, or RespondToMouseUp throws when it
        /// indexes a missing action.
        /// </summary>
        public DynamicConstructor_GUIAttributes(GH_Component owner, List<string> buttonText, List<Action> clickHandle) : base(owner)
        {
            this.buttonBounds = new List<RectangleF>();

            this.buttonText = new List<string>();

            this.clickAction = new List<Action>();

            this.pressed = new List<bool>();

            this.hovered = new List<bool>();

            this.clickAction = clickHandle;

            this.buttonText = buttonText;

            // pressed and hovered get one false per label; buttonBounds stays empty until the
            // first Layout fills it.
            if (0 < buttonText.Count)
            {
                for (int i = 0; i < buttonText.Count; i++)
                {
                    this.pressed.Add(false);

                    this.hovered.Add(false);
                }
            }

            this.owner = owner;
        }

        protected override void Layout()
        {
            // base.Layout sets Bounds for the component body first, and the loop below extends
            // them downward.
            base.Layout();

            int spacing = 2;

            int heightForbuttonRow = 20;

            for (int i = 0; i < buttonText.Count; i++)
            {
                // Each button starts 4 units below the current bottom and is inset 4 units on both
                // sides; because Bounds grows on every pass, later buttons stack below earlier
                // ones.
                var stringrec0 = new RectangleF(this.Bounds.X + 2 * spacing, this.Bounds.Bottom + 2 * spacing, this.Bounds.Width - 4 * spacing, heightForbuttonRow);

                //The following handles the placposins of the buttons:

                if (buttonBounds.Count == i) buttonBounds.Add(stringrec0);

                else buttonBounds[i] = stringrec0;

                // Example with a body of height 50 at Y=0 and two buttons: button 0 sits at Y=54
                // and the height becomes 74; button 1 sits at Y=78, and being last it adds 28,
                // giving 102, so the last button has a 4-unit bottom margin.
                if (i == this.buttonText.Count - 1) this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + heightForbuttonRow + 4 * spacing);
                else this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + heightForbuttonRow + 2 * spacing);
            }
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            // Buttons are drawn only on the Objects channel, after base.Render has drawn the
            // component.
            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }
            for (int buttonNr = 0; buttonNr < buttonText.Count; buttonNr++)
            {
                System.Drawing.Drawing2D.GraphicsPath buttonPath = RoundedRect(buttonBounds[buttonNr], 3, false);

                // Fill priority is pressed (dark grey), then hovered, then idle; the outline
                // follows the same order, and a pressed button gets the thicker 2.2 outline.
                Brush buttonFillColor = hovered[buttonNr] ? Cluster_Manager.com.ButtonRed : Cluster_Manager.com.ButtonOff;

                graphics.FillPath(pressed[buttonNr] ? Cluster_Manager.com.DarkGrey : buttonFillColor, buttonPath);

                Color buttonTextColor = hovered[buttonNr] ? Cluster_Manager.com.BlueHL : Cluster_Manager.com.TextHighlight;

                Pen buttonOutline = new Pen(pressed[buttonNr] ? Cluster_Manager.com.Orange : buttonTextColor) { Width = (pressed[buttonNr] ? 2.2f : 1.2f) };

                graphics.DrawPath(buttonOutline, buttonPath);

                // Radius 1 with overlay gives a strip 2 units tall along the top edge, shaded with
                // alpha 0 while pressed, 200 while hovered and 178 otherwise.
                System.Drawing.Drawing2D.GraphicsPath buttonPathBorder = RoundedRect(buttonBounds[buttonNr], 1, true);

                graphics.FillPath(new SolidBrush(Color.FromArgb(pressed[buttonNr] ? 0 : hovered[buttonNr] ? 200 : 178, 34, 34, 34)), buttonPathBorder);

                string buttonStringText = this.buttonText[buttonNr];

                Font buttonFontStyle = Grasshopper.Kernel.GH_FontServer.StandardBold;

                // Dividing by UiScale keeps the label size steady when the canvas UI scale
                // changes.
                buttonFontStyle = new Font(buttonFontStyle.FontFamily, buttonFontStyle.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);

                graphics.DrawString(buttonStringText, buttonFontStyle, Cluster_Manager.com.TextColorButton, buttonBounds[buttonNr], GH_TextRenderingConstants.CenterCenter);
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            bool mouseInCoordsOfButton;

            RectangleF buttonRec;
            // This if has no braces and governs the whole loop, so only left presses are checked
            // against the buttons.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)

                for (int i = 0; i < this.buttonText.Count; i++)
                {
                    buttonRec = buttonBounds[i];

                    mouseInCoordsOfButton = buttonRec.Contains(e.CanvasLocation);

                    if (mouseInCoordsOfButton == true)
                    {
                        this.pressed[i] = true;

                        this.Owner.OnDisplayExpired(false);

                        // Capture sends the matching mouse up back here; only the first button
                        // that contains the point is marked pressed.
                        return GH_ObjectResponse.Capture;
                    }
                }
            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            bool mouseInCoordsOfButton;

            RectangleF buttonRec;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)

                for (int i = 0; i < this.buttonText.Count; i++)
                {
                    buttonRec = buttonBounds[i];

                    mouseInCoordsOfButton = buttonRec.Contains(e.CanvasLocation);

                    if (mouseInCoordsOfButton == true)
                    {
                        // The action runs only when press and release happen on the same button.
                        if (this.pressed[i])
                        {
                            //Reset button appearance back to "normal"
                            this.pressed[i] = false;

                            this.hovered[i] = false;

                            this.Owner.OnDisplayExpired(false);

                            // Flags are reset and a redraw is requested before the action runs.
                            this.clickAction[i]?.Invoke();

                            return GH_ObjectResponse.Release;
                        }
                    }
                    else if (this.pressed[i])
                    {
                        this.pressed[i] = false;

                        this.Owner.OnDisplayExpired(false);

                        return GH_ObjectResponse.Release;
                    }
                }
            return base.RespondToMouseUp(sender, e);
        }

        /// <summary>
        /// Any mouse button is handled here, and the loop returns at the first button it decides
        /// on.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            bool mouseIsInCoordsOfbutton;

            RectangleF buttonRec;

            for (int i = 0; i < this.buttonText.Count; i++)
            {
                buttonRec = buttonBounds[i];

                mouseIsInCoordsOfbutton = buttonRec.Contains(e.CanvasLocation);

                if (mouseIsInCoordsOfbutton == true)
                {
                    this.hovered[i] = true;

                    // Inside a button, every move requests a redraw and keeps the hand cursor.
                    this.Owner.OnDisplayExpired(false);

                    sender.Cursor = Cursors.Hand;

                    return GH_ObjectResponse.Capture;
                }
                // This runs only for the button that was just left; it clears its hover and
                // restores the default cursor.
                if (this.hovered[i])
                {
                    this.hovered[i] = false;

                    this.Owner.OnDisplayExpired(false);

                    Grasshopper.Instances.CursorServer.ResetCursor(sender);

                    return GH_ObjectResponse.Release;
                }
            }
            return base.RespondToMouseMove(sender, e);
        }

        /// <summary>
        /// Builds a rounded rectangle path that goes clockwise from the top-left corner; radius 0
        /// gives a plain rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool overlay = false)
        {
            RectangleF rect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

            int diameter = radius * 2;

            Size size = new Size(diameter, diameter);

            RectangleF arc = new RectangleF(rect.Location, size);

            GraphicsPath path = new GraphicsPath();

            // In overlay mode the height is cut to one diameter, so only the top two arcs are
            // drawn, and a straight bottom edge closes the strip.
            if (overlay) rect.Height = diameter;

            if (radius == 0)
            {
                path.AddRectangle(rect);

                return path;
            }

            path.AddArc(arc, 180, 90);

            arc.X = rect.Right - diameter;

            path.AddArc(arc, 270, 90);

            if (!(overlay == true))
            {
                arc.Y = rect.Bottom - diameter;

                path.AddArc(arc, 0, 90);

                arc.X = rect.Left;

                path.AddArc(arc, 90, 90);
            }
            else path.AddLine(new PointF(rect.X + rect.Width, rect.Y + rect.Height), new PointF(rect.X, rect.Y + rect.Height));

            path.CloseFigure();

            return path;
        }
    }
}
