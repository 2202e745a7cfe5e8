/*
 * Draws a Grasshopper component with a row of four square buttons, an info strip, an agent-count
 * strip and one clickable box per name beneath its normal body, and runs a caller-supplied action
 * when one of them is clicked. Layout grows the component's Bounds step by step and records each
 * control's rectangle. Render paints those rectangles, and RespondToMouseDown, RespondToMouseUp
 * and RespondToMouseMove hit-test the same rectangles. The three mouse handlers share the press
 * and hover flags: a press sets a flag, a release over the same control clears it and fires the
 * action, and a move only changes hover colour and cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using BellaNex.Components.CA;
using BellaNex.Components.Network;
using BellaNex.Components.Physics;

/// <summary>
/// Canvas attributes that add buttons and name boxes to a GH_Component. Its rectangles are only
/// valid after Layout has run, because every hit test and draw call reads them.
/// </summary>
class SimulationComponentAttributes : GH_ComponentAttributes
{
    /// <summary>
    /// Labels for the name boxes. Its count sets how many boxes Layout creates and how many entries
    /// the flag lists hold.
    /// </summary>
    private readonly List<string> names = new List<string>();
    /// <summary>
    /// Callbacks indexed like names. RespondToMouseUp calls clickActions[index] for a released box,
    /// so it needs at least names.Count entries.
    /// </summary>
    private readonly List<Action> clickActions = new List<Action>();
    /// <summary>
    /// Callbacks for the four buttons. activeAction, lessAction and editAction are invoked directly
    /// on release, while moreAction is invoked with ?. and may be null.
    /// </summary>
    private readonly Action activeAction;
    private readonly Action lessAction;
    private readonly Action editAction;
    private readonly Action moreAction;

    /// <summary>
    /// One rectangle per name, filled by Layout and reused across layouts instead of being rebuilt.
    /// </summary>
    private List<RectangleF> Boxs = new List<RectangleF>();

    /// <summary>
    /// Button rectangles, all buttonSize square and sharing one top edge just below the component's
    /// original body.
    /// </summary>
    private RectangleF active_Record;
    private RectangleF edit_Record;
    /// <summary>
    /// Text strips: Info shows the counts from ChangeCount and MaxIterations, and Agent_Info shows
    /// the active agent count.
    /// </summary>
    private RectangleF Info;
    private RectangleF Agent_Info;
    private RectangleF less_Record;
    private RectangleF more_Record;

    /// <summary>
    /// Per-box pressed and hovered flags, parallel to names and filled with false by the
    /// constructor.
    /// </summary>
    private readonly List<bool> isActive = new List<bool>();
    private readonly List<bool> isHovered = new List<bool>();
    /// <summary>
    /// Pressed and hovered flags for the four buttons, set by the mouse handlers and read by Render
    /// to pick brushes and pens.
    /// </summary>
    private bool activeHover;
    private bool activePress;
    private bool editHover;
    private bool editPress;
    private bool lessHover;
    private bool lessPress;
    private bool moreHover;
    private bool morePress;
    /// <summary>
    /// The owning component, kept so Render can switch on its concrete simulation type to choose
    /// labels and counts.
    /// </summary>
    private readonly GH_Component comp;

    /// <summary>
    /// The lists are stored by reference, not copied. names.Count must not change after
    /// construction, or the flag lists and Boxs will no longer line up with it.
    /// </summary>
    internal SimulationComponentAttributes(GH_Component component, List<string> names, List<Action> clickActions, Action activeAction, Action lessAction, Action editAction, Action moreAction = null)
      : base(component)
    {
        this.comp = component;
        this.names = names;
        this.clickActions = clickActions;
        this.activeAction = activeAction;
        this.lessAction = lessAction;
        this.editAction = editAction;
        this.moreAction = moreAction;
        // Seeds one false flag per name so RespondToMouseDown, RespondToMouseUp and Render can
        // index isActive and isHovered directly.
        for (int n = 0; n < names.Count; ++n)
        {
            this.isActive.Add(false);
            this.isHovered.Add(false);
        }
    }

    /// <summary>
    /// Grows Bounds downward in stages: the button row, then Info, then Agent_Info, then each name
    /// box. Each new rectangle is placed relative to the current Bounds.Bottom, so the order of
    /// these steps decides the stacking.
    /// </summary>
    protected override void Layout()
    {
        // base.Layout sizes the component body first, so the added rows hang below the standard
        // layout.
        base.Layout();
        int unit = 2;
        int boxHeight = 30;
        int infoHeight = ConstantSource.a(13);
        int buttonSize = 30;
        int margin = ConstantSource.a(68);

        RectangleF bounds1 = this.Bounds;
        // centre is the horizontal middle of the body. Each button's x is centre plus a
        // ConstantSource factor times buttonSize.
        float centre = (bounds1.Right + bounds1.Left) / 2f;
        // With unit = 2, the buttons start 4 px below the body.
        float top = bounds1.Bottom + 2 * unit;
        this.less_Record = new RectangleF(centre - ConstantSource.c(24) * buttonSize, top, buttonSize, buttonSize);
        this.active_Record = new RectangleF(centre - ConstantSource.c(23) * buttonSize, top, buttonSize, buttonSize);
        this.edit_Record = new RectangleF(centre + ConstantSource.c(8) * buttonSize, top, buttonSize, buttonSize);
        this.more_Record = new RectangleF(centre + ConstantSource.c(25) * buttonSize, top, buttonSize, buttonSize);
        // Extends Bounds to cover the button row plus margin * unit of spacing, so the canvas
        // treats the whole area as part of the component.
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + buttonSize + margin * unit);
        // Info starts margin * unit below the enlarged bottom and is margin * unit narrower than
        // the component.
        this.Info = new RectangleF(this.Bounds.X + 2 * unit, this.Bounds.Bottom + margin * unit, this.Bounds.Width - margin * unit, infoHeight);
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + infoHeight + ConstantSource.a(16) * unit);
        this.Agent_Info = new RectangleF(this.Bounds.X + 2 * unit, this.Bounds.Bottom + 2 * unit, this.Bounds.Width - margin * unit, infoHeight);
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + infoHeight + ConstantSource.a(16) * unit);
        // Each box is 30 px high and starts 4 px below the current bottom. Bounds then grows by 30
        // + padding * 2, so with padding 2 the boxes repeat every 34 px with a 4 px gap between
        // them.
        for (int i = 0; i < this.names.Count; ++i)
        {
            RectangleF rectangleF = new RectangleF(
                this.Bounds.X + 2 * unit,
                this.Bounds.Bottom + 2 * unit,
                this.Bounds.Width - margin * unit,
                boxHeight);
            // Boxs only grows on the first layout; later layouts overwrite the existing entries in
            // place.
            if (this.Boxs.Count == i)
                this.Boxs.Add(rectangleF);
            else
                this.Boxs[i] = rectangleF;
            // Only the last box gets margin instead of 2, which leaves extra space at the
            // component's bottom edge.
            int padding = i == this.names.Count - 1 ? margin : 2;
            this.Bounds = new RectangleF(
                this.Bounds.X,
                this.Bounds.Y,
                this.Bounds.Width,
                this.Bounds.Height + boxHeight + padding * unit);
        }
    }

    /// <summary>
    /// Paints the body through base, then in the Objects channel draws the four buttons, the name
    /// boxes with their labels, and the two info strips.
    /// </summary>
    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        base.Render(canvas, graphics, channel);

        Font bold = GH_FontServer.StandardBold;
        Font font = GH_FontServer.StandardBold;
        Brush pushBrush = Palette3.BaseBrush;
        Brush pushHoverBrush = Palette3.BlendedBrush;
        Brush pushPressBrush = Palette3.DimBrush;
        Color pushColourPen = Palette3.BlendedColor;
        Color pushHoverColourPen = Palette3.HighlightColor;
        Color colourPen = Palette3.BaseColor;

        // Divides the font size by GH_GraphicsUtil.UiScale. For example, a 9 pt font at a 1.5 UI
        // scale becomes 6 pt.
        bold = new Font(bold.FontFamily, bold.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);
        font = new Font(font.FontFamily, font.Size / GH_GraphicsUtil.UiScale, FontStyle.Bold);

        // All custom drawing happens only in the Objects channel, so the other channels show just
        // the base rendering.
        if (channel == GH_CanvasChannel.Objects)
        {
            // Each button uses the same state scheme. The fill is the dim brush when pressed,
            // otherwise the blended brush when hovered, otherwise the base brush. The outline uses
            // the base colour when pressed, the highlight colour when hovered, and the blended
            // colour otherwise.
            GraphicsPath surface = RoundedRectangle(this.active_Record, ConstantSource.a(13));
            Brush brush = this.activeHover ? pushHoverBrush : pushBrush;
            graphics.FillPath(this.activePress ? pushPressBrush : brush, surface);
            Color color = this.activeHover ? pushHoverColourPen : pushColourPen;
            Pen pen = new Pen(this.activePress ? colourPen : color) { Width = ConstantSource.c(9) };
            graphics.DrawPath(pen, surface);
            Color white = System.Drawing.Color.White;
            // The white triangle has two corners on a shared vertical line near the left edge and
            // its third corner at the right edge's vertical midpoint.
            PointF pointF1 = new PointF(active_Record.Left + ConstantSource.c(26), active_Record.Top + ConstantSource.c(4));
            PointF pointF2 = new PointF(active_Record.Left + ConstantSource.c(26), active_Record.Bottom - ConstantSource.c(4));
            PointF pointF3 = new PointF(active_Record.Right - ConstantSource.c(1), (active_Record.Top + active_Record.Bottom) / 2f);
            PointF[] points = new PointF[3] { pointF1, pointF2, pointF3 };
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(points);
            SolidBrush solidBrush = new SolidBrush(white);
            graphics.FillPath(solidBrush, path);

            GraphicsPath surface1 = RoundedRectangle(this.less_Record, ConstantSource.a(13));
            Brush brush1 = this.lessHover ? pushHoverBrush : pushBrush;
            graphics.FillPath(this.lessPress ? pushPressBrush : brush1, surface1);
            Color color1 = this.lessHover ? pushHoverColourPen : pushColourPen;
            Pen pen1 = new Pen(this.lessPress ? colourPen : color1) { Width = ConstantSource.c(9) };
            graphics.DrawPath(pen1, surface1);
            // Two 2 px wide white bars, one near each side of the less button, drawn as rounded
            // rectangles with radius 1.
            RectangleF rect1 = new RectangleF(less_Record.Left + ConstantSource.c(6), (less_Record.Top + less_Record.Bottom) / 2f - ConstantSource.c(4),
                2, ConstantSource.c(12));
            RectangleF rect2 = new RectangleF(less_Record.Right - ConstantSource.c(5), (less_Record.Top + less_Record.Bottom) / 2f - ConstantSource.c(4),
                2, ConstantSource.c(12));
            GraphicsPath path1 = RoundedRectangle(rect1, 1);
            GraphicsPath path2 = RoundedRectangle(rect2, 1);
            SolidBrush barBrush = new SolidBrush(white);
            graphics.FillPath(barBrush, path1);
            graphics.FillPath(barBrush, path2);

            GraphicsPath surface2 = RoundedRectangle(this.edit_Record, ConstantSource.a(13));
            Brush brush2 = this.editHover ? pushHoverBrush : pushBrush;
            graphics.FillPath(this.editPress ? pushPressBrush : brush2, surface2);
            Color color2 = this.editHover ? pushHoverColourPen : pushColourPen;
            Pen pen2 = new Pen(this.editPress ? colourPen : color2) { Width = ConstantSource.c(9) };
            graphics.DrawPath(pen2, surface2);
            Color white2 = System.Drawing.Color.White;
            Pen pen3 = new Pen(white2, 2);
            // A white 2 px arc inside the edit button, starting at 0 degrees and sweeping by a
            // ConstantSource value.
            RectangleF rect3 = new RectangleF(edit_Record.X + edit_Record.Width / ConstantSource.c(1), edit_Record.Y + edit_Record.Height / ConstantSource.c(1), ConstantSource.c(12), ConstantSource.c(12));
            graphics.DrawArc(pen3, rect3, 0, ConstantSource.c(27));

            GraphicsPath surface3 = RoundedRectangle(this.more_Record, ConstantSource.a(13));
            Brush brush3 = this.moreHover ? pushHoverBrush : pushBrush;
            graphics.FillPath(this.morePress ? pushPressBrush : brush3, surface3);
            Color color3 = this.moreHover ? pushHoverColourPen : pushColourPen;
            Pen pen4 = new Pen(this.morePress ? colourPen : color3) { Width = ConstantSource.c(9) };
            graphics.DrawPath(pen4, surface3);
            Color white1 = System.Drawing.Color.White;
            // The more button combines a white filled triangle with a white arc, built the same
            // way as the edit icon.
            PointF pointF4 = new PointF(more_Record.Right - ConstantSource.c(29), (more_Record.Top + more_Record.Bottom) / 2f + 2);
            PointF pointF5 = new PointF(more_Record.Right - ConstantSource.c(5), (more_Record.Top + more_Record.Bottom) / 2f + ConstantSource.c(3));
            PointF pointF6 = new PointF(more_Record.Right - ConstantSource.c(30), (more_Record.Top + more_Record.Bottom) / 2f - ConstantSource.c(29));
            PointF[] points1 = new PointF[3] { pointF4, pointF5, pointF6 };
            GraphicsPath path3 = new GraphicsPath();
            path3.AddPolygon(points1);
            Brush solidBrush1 = new SolidBrush(white1);
            graphics.FillPath(solidBrush1, path3);
            Pen pen5 = new Pen(white1, 2);
            RectangleF rect4 = new RectangleF(more_Record.X + more_Record.Width / ConstantSource.c(1), more_Record.Y + more_Record.Height / ConstantSource.c(1), ConstantSource.c(12), ConstantSource.c(12));
            graphics.DrawArc(pen5, rect4, ConstantSource.c(4), ConstantSource.c(28));

            // Name boxes use a corner radius of 3 and the same fill and outline colour rules as
            // the buttons. A pressed box also gets a different outline width.
            for (int index = 0; index < this.names.Count; ++index)
            {
                GraphicsPath boxSurface = RoundedRectangle(this.Boxs[index], 3);
                Brush boxBrush = this.isHovered[index] ? pushHoverBrush : pushBrush;
                graphics.FillPath(this.isActive[index] ? pushPressBrush : boxBrush, boxSurface);
                Color boxColor = this.isHovered[index] ? pushHoverColourPen : pushColourPen;
                Pen boxPen = new Pen(this.isActive[index] ? colourPen : boxColor)
                {
                    Width = this.isActive[index] ? ConstantSource.c(22) : ConstantSource.c(9)
                };
                graphics.DrawPath(boxPen, boxSurface);

                //Switch Glow Path
                GraphicsPath glowPath = RoundedRectangle(this.Boxs[index], 1, true);
                // The strip is 2 px high along the top of the box. Its alpha is 0 while the box is
                // pressed, so the strip vanishes, and it takes one of two ConstantSource alphas
                // for hovered and idle.
                int alpha = this.isActive[index] ? 0 : (this.isHovered[index] ? ConstantSource.a(44) : ConstantSource.a(63));
                SolidBrush background1 = new SolidBrush(System.Drawing.Color.FromArgb(alpha, ConstantSource.a(10), ConstantSource.a(10), ConstantSource.a(10)));
                graphics.FillPath(background1, glowPath);

                string text;
                // For the three simulation component types, box 0 shows a label chosen by
                // IsRunning. Every other box, and every box on any other component type, shows its
                // name.
                switch (comp)
                {
                    case RunPhysicsSimulation physicsBox:
                        text = index == 0 ? (physicsBox.IsRunning ? "Simulation Complete" : "Run Physics Simulation") : names[index];
                        break;
                    case RunCASimulation cellularBox:
                        text = index == 0 ? (cellularBox.IsRunning ? "Simulation Complete" : "Run Physics Simulation") : names[index];
                        break;
                    case RunNetworkSimulation networkBox:
                        text = index == 0 ? (networkBox.IsRunning ? "Simulation Complete" : "Run Physics Simulation") : names[index];
                        break;
                    default:
                        text = names[index];
                        break;
                }
                graphics.DrawString(text, bold, Palette3.WhiteBrush, Boxs[index], GH_TextRenderingConstants.CenterCenter);
            }

            string infoText;
            string agentInfoText;
            // Builds the two strip texts from the component's ChangeCount, MaxIterations and
            // _ActiveAgentInstances.Count. Any other component type gets a fixed placeholder
            // string in both strips.
            switch (comp)
            {
                case RunPhysicsSimulation physics:
                    infoText = "Homogenous  (ped/m²): " + physics.ChangeCount.ToString() + "  |  Hetero.  (x,y,vds,θ): " + physics.MaxIterations.ToString();
                    agentInfoText = "Heterogenous  (ped):  " + physics._ActiveAgentInstances.Count.ToString();
                    break;

                case RunCASimulation cellular:
                    infoText = "Homogenous  (ped/m²): " + cellular.ChangeCount.ToString() + "  |  Hetero.  (x,y,vds,θ): " + cellular.MaxIterations.ToString();
                    agentInfoText = "Heterogenous  (ped):  " + cellular._ActiveAgentInstances.Count.ToString();
                    break;

                case RunNetworkSimulation network:
                    infoText = "Homogenous  (ped/m²): " + network.ChangeCount.ToString() + "  |  Hetero.  (x,y,vds,θ): " + network.MaxIterations.ToString();
                    agentInfoText = "Heterogenous  (ped):  " + network._ActiveAgentInstances.Count.ToString();
                    break;

                default:
                    infoText = "¯\\_(ツ)_/¯";
                    agentInfoText = "¯\\_(ツ)_/¯";
                    break;
            }

            // Both strips use the bold font in black, centred in their rectangles.
            graphics.DrawString(infoText, font, Palette3.BlackBrush,
                this.Info,
                GH_TextRenderingConstants.CenterCenter);
            graphics.DrawString(agentInfoText, font, Palette3.BlackBrush, this.Agent_Info, GH_TextRenderingConstants.CenterCenter);
        }
    }

    /// <summary>
    /// Only a left click is handled. Name boxes are tested before the buttons, and the first
    /// control hit is marked pressed and redrawn. Returning Capture sends the following mouse-up to
    /// this object even if the pointer has moved off.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
        if (e.Button == MouseButtons.Left)
        {
            for (int index = 0; index < this.names.Count; ++index)
            {
                if (this.Boxs[index].Contains(e.CanvasLocation))
                {
                    this.isActive[index] = true;
                    // OnDisplayExpired(false) requests a repaint without re-solving the component,
                    // so the pressed colour appears at once.
                    this.Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Capture;
                }
            }
            if (this.active_Record.Contains(e.CanvasLocation))
            {
                this.activePress = true;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            if (this.less_Record.Contains(e.CanvasLocation))
            {
                this.lessPress = true;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            if (this.edit_Record.Contains(e.CanvasLocation))
            {
                this.editPress = true;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            if (this.more_Record.Contains(e.CanvasLocation))
            {
                this.morePress = true;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
        }
        // Clicks outside every control fall through to normal component behaviour such as
        // selecting and dragging.
        return base.RespondToMouseDown(canvas, e);
    }

    /// <summary>
    /// An action fires only when the button is released over the same control that was pressed.
    /// Releasing over a different control does nothing for that control because its pressed flag is
    /// false.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
        if (e.Button == MouseButtons.Left)
        {
            for (int index = 0; index < this.names.Count; ++index)
            {
                if (this.Boxs[index].Contains(e.CanvasLocation) && this.isActive[index])
                {
                    // Press and hover are cleared and a repaint is queued before the callback
                    // runs, so the control does not stay drawn as pressed or hovered after its
                    // action.
                    this.isActive[index] = false;
                    this.isHovered[index] = false;
                    this.Owner.OnDisplayExpired(false);
                    this.clickActions[index]();
                    return GH_ObjectResponse.Release;
                }
            }
            if (this.active_Record.Contains(e.CanvasLocation) && this.activePress)
            {
                this.activePress = false;
                this.activeHover = false;
                this.Owner.OnDisplayExpired(false);
                this.activeAction();
                return GH_ObjectResponse.Release;
            }
            if (this.less_Record.Contains(e.CanvasLocation) && this.lessPress)
            {
                this.lessPress = false;
                this.lessHover = false;
                this.Owner.OnDisplayExpired(false);
                this.lessAction();
                return GH_ObjectResponse.Release;
            }
            if (this.edit_Record.Contains(e.CanvasLocation) && this.editPress)
            {
                this.editPress = false;
                this.editHover = false;
                this.Owner.OnDisplayExpired(false);
                this.editAction();
                return GH_ObjectResponse.Release;
            }
            if (this.more_Record.Contains(e.CanvasLocation) && this.morePress)
            {
                this.morePress = this.moreHover = false;
                this.Owner.OnDisplayExpired(false);
                // moreAction is optional, so the ?. makes a release on that button just a visual
                // reset when no action was supplied.
                this.moreAction?.Invoke();
                return GH_ObjectResponse.Release;
            }
            // Handles a press that ended off its control: all pressed flags are cleared without
            // firing any action, and Release ends the capture.
            if (this.isActive.Contains(true) || this.activePress || this.lessPress || this.editPress || this.morePress)
            {
                for (int index = 0; index < this.isActive.Count; ++index)
                    this.isActive[index] = false;
                this.activePress = this.lessPress = this.editPress = this.morePress = false;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Release;
            }
        }
        // Without any pending press, the mouse-up goes to the default handling.
        return base.RespondToMouseUp(canvas, e);
    }

    /// <summary>
    /// Updates at most one hover state per move. The name boxes come first, then the buttons in the
    /// order active, less, edit, more, and each check returns as soon as it changes a state.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
        for (int index = 0; index < this.names.Count; ++index)
        {
            // Entering a box marks it hovered, shows the hand cursor and returns Capture, so later
            // moves reach this method and leaving the box can be detected.
            if (this.Boxs[index].Contains(e.CanvasLocation))
            {
                this.isHovered[index] = true;
                this.Owner.OnDisplayExpired(false);
                canvas.Cursor = Cursors.Hand;
                return GH_ObjectResponse.Capture;
            }
            // Leaving a hovered box clears its flag, restores the default cursor and returns
            // Release. Because this returns early, a box entered in the same move is picked up on
            // the next move event.
            if (this.isHovered[index])
            {
                this.isHovered[index] = false;
                this.Owner.OnDisplayExpired(false);
                Instances.CursorServer.ResetCursor(canvas);
                return GH_ObjectResponse.Release;
            }
        }
        // The buttons use the same enter and leave pattern as the name boxes.
        if (this.active_Record.Contains(e.CanvasLocation))
        {
            this.activeHover = true;
            this.Owner.OnDisplayExpired(false);
            canvas.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.activeHover)
        {
            this.activeHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(canvas);
            return GH_ObjectResponse.Release;
        }
        if (this.less_Record.Contains(e.CanvasLocation))
        {
            this.lessHover = true;
            this.Owner.OnDisplayExpired(false);
            canvas.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.lessHover)
        {
            this.lessHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(canvas);
            return GH_ObjectResponse.Release;
        }
        if (this.edit_Record.Contains(e.CanvasLocation))
        {
            this.editHover = true;
            this.Owner.OnDisplayExpired(false);
            canvas.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.editHover)
        {
            this.editHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(canvas);
            return GH_ObjectResponse.Release;
        }
        if (this.more_Record.Contains(e.CanvasLocation))
        {
            this.moreHover = true;
            this.Owner.OnDisplayExpired(false);
            canvas.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.moreHover)
        {
            this.moreHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(canvas);
            return GH_ObjectResponse.Release;
        }
        // No control changed state, so the default move handling runs.
        return base.RespondToMouseMove(canvas, e);
    }

    /// <summary>
    /// Builds a closed path with quarter-circle corners of radius Curve, adding the arcs clockwise
    /// from the top-left corner. With flatBottom set, the path covers only a 2 * Curve high strip
    /// at the top with a straight bottom edge.
    /// </summary>
    private static GraphicsPath RoundedRectangle(RectangleF Rectangle, int Curve, bool flatBottom = false)
    {
        GraphicsPath path = new GraphicsPath();
        // Each corner arc is drawn inside a square of side 2 * Curve. For example, Curve 3 gives 6
        // x 6 corner squares.
        int size = Curve * 2;
        SizeF size1 = new SizeF(size, size);

        RectangleF rectangleF1 = new RectangleF(Rectangle.X, Rectangle.Y, Rectangle.Width, Rectangle.Height);
        RectangleF rectangleF2 = new RectangleF(rectangleF1.Location, size1);

        // For flatBottom, the height equals one corner square, so with Curve 1 the strip is 2 px
        // high and its two top arcs span its full height.
        if (flatBottom)
            rectangleF1.Height = size;

        // A zero radius has no arcs to draw, so the full rectangle is returned as is.
        if (Curve == 0)
        {
            path.AddRectangle(rectangleF1);
            return path;
        }

        // The corner square is moved in turn to top-left, top-right, bottom-right and bottom-left.
        // GraphicsPath links consecutive arcs with straight segments, which form the sides.
        path.AddArc(rectangleF2, 180, 90);
        rectangleF2.X = rectangleF1.Right - size;
        path.AddArc(rectangleF2, 270, 90);
        if (!flatBottom)
        {
            rectangleF2.Y = rectangleF1.Bottom - size;
            path.AddArc(rectangleF2, 0, 90);
            rectangleF2.X = rectangleF1.Left;
            path.AddArc(rectangleF2, 90, 90);
        }
        else
        {
            // Closes the flat-bottom shape with a line from the bottom-right corner to the
            // bottom-left corner.
            path.AddLine(new PointF(rectangleF1.X + rectangleF1.Width, rectangleF1.Y + rectangleF1.Height), new PointF(rectangleF1.X, rectangleF1.Y + rectangleF1.Height));
        }
        // CloseFigure adds the final left side back to the first arc, so FillPath and DrawPath
        // treat the shape as one closed outline.
        path.CloseFigure();

        return path;
    }
}
