/*
 * Adds a row of three small icon buttons, two lines of status text and a stack of labelled buttons
 * underneath a Grasshopper component, and turns mouse clicks on them into calls to supplied Action
 * delegates. Layout runs first: it works out every rectangle below the base component box and
 * grows Bounds so the canvas counts the extra area as part of the component. Render then paints
 * each control from its pressed and hover flags. The mouse handlers set those flags: a press or
 * hover marks a control, and a release over the same pressed control runs its delegate. Names,
 * Buttons, ButtonClickers and the two flag lists are parallel lists that share one index per
 * labelled button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using BellaNex.Components;
using BellaNex.Archive.v1._0._0;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using BellaNex.Archive.v1._1._0.UIUX;

/// <summary>
/// Labelled buttons use list-based state, while the three icon buttons (Mimic, Zoom to Ensemble,
/// Zoom to ROI) each have their own rectangle, delegate and pair of flags.
/// </summary>
[Obsolete("This class is deprecated and will be removed in future versions. Please use the latest Button_GUIAttributes_v1 class.")]
internal class ComponentButtonAttributes : GH_ComponentAttributes
{
    // Fields
    private List<string> Names;             // Names of the buttons
    /// <summary>
    /// Filled only by Layout. Render and the mouse handlers index it from 0 to Names.Count - 1, so
    /// they depend on Layout having run at least once for the current Names.
    /// </summary>
    private List<RectangleF> Buttons;       // Rectangles for the buttons
    /// <summary>
    /// Indexed like Names, so it needs at least Names.Count entries, or RespondToMouseUp fails when
    /// a later button is released.
    /// </summary>
    private List<Action> ButtonClickers;    // Actions for the buttons
    private Action MimicButtonClicker;      // Action for the Mimic button
    private Action ZoomEnsembleBtnClicker;  // Action for the Zoom to Ensemble button
    private Action ZoomROIBtnClicker;       // Action for the Zoom to ROI button
    RectangleF SIMfileBtnTXTrec;            // Simulation info text rectangle
    RectangleF AGENTfileBtnTXTrec;          // Agent info text rectangle
    RectangleF MimicBtnRec;                 // Mimic button rectangle
    RectangleF ZoomEnsembleBtnRec;          // Zoom to Ensemble button rectangle
    RectangleF ZoomROIBtnRec;               // Zoom to ROI button rectangle
    List<bool> boolListOne;                 // Pressed state of each button
    List<bool> boolListTwo;                 // Hover state of each button
    private bool MimicPressed;              // Pressed state of the Mimic button
    private bool MimicHover;                // Hover state of the Mimic button
    private bool ZoomEnsemblePressed;       // Pressed state of the Zoom to Ensemble button
    private bool ZoomEnsembleHover;         // Hover state of the Zoom to Ensemble button
    private bool ZoomROIPressed;            // Pressed state of the Zoom to ROI button
    private bool ZoomROIHover;              // Hover state of the Zoom to ROI button
    private GH_Component owner;             // Owner component

    // Constructor
    internal ComponentButtonAttributes(GH_Component owner, List<string> names, List<Action> clickActions, Action mimicButtonClickAction, Action ZoomEnsBtnClickAction, Action ZoomROIBtnClickAction) : base(owner)
    {
        this.Names = new List<string>();
        this.Buttons = new List<RectangleF>();
        this.ButtonClickers = new List<Action>();
        this.SIMfileBtnTXTrec = new RectangleF();
        this.AGENTfileBtnTXTrec = new RectangleF();
        this.MimicBtnRec = new RectangleF();
        this.ZoomEnsembleBtnRec = new RectangleF();
        this.ZoomROIBtnRec = new RectangleF();
        this.boolListOne = new List<bool>();
        this.boolListTwo = new List<bool>();
        this.MimicPressed = false;
        this.MimicHover = false;
        this.ZoomEnsemblePressed = false;
        this.ZoomEnsembleHover = false;
        this.ZoomROIPressed = false;
        this.ZoomROIHover = false;
        // The caller's lists are kept by reference, which replaces the empty lists created above.
        this.Names = names;
        this.ButtonClickers = clickActions;
        this.MimicButtonClicker = mimicButtonClickAction;
        this.ZoomEnsembleBtnClicker = ZoomEnsBtnClickAction;
        this.ZoomROIBtnClicker = ZoomROIBtnClickAction;
        // One pressed flag and one hover flag per name, all false. Names is not resized later, so
        // the flag lists keep this length.
        for (int i = 0; i < names.Count; i++)
        {
            this.boolListOne.Add(false);
            this.boolListTwo.Add(false);
        }
        this.owner = owner;
    }

    // Methods
    protected override void Layout()
    {
        // The base call sets Bounds to the standard component box. Every rectangle below is placed
        // relative to the current Bounds.Bottom, which then moves down.
        base.Layout();

        int spacing = 2;                // Spacing unit between rows
        int fixedButtonHeight = 22;     // Fixed height for each button
        int textHeight = 15;            // Height of each info text row
        int iconSize = 22;              // Width and height of the icon buttons

        // Icon buttons centred below the component
        float centreX = (this.Bounds.Right + this.Bounds.Left) / 2f;
        // iconSize / 2 is integer division and gives 11. With centreX = 100, Mimic spans x 89–111,
        // Zoom to Ensemble spans 56–78 and Zoom to ROI spans 122–144, so Mimic sits in the middle
        // and the other two sit 11 px to either side. All three start 4 px below the base box.
        this.MimicBtnRec = new RectangleF(centreX - iconSize / 2, this.Bounds.Bottom + 2 * spacing, iconSize, iconSize);
        this.ZoomEnsembleBtnRec = new RectangleF(centreX - 2f * iconSize, this.Bounds.Bottom + 2 * spacing, iconSize, iconSize);
        this.ZoomROIBtnRec = new RectangleF(centreX + iconSize, this.Bounds.Bottom + 2 * spacing, iconSize, iconSize);
        // Grows Bounds by 22 + 8 = 30 px so the icon row lies inside the component's area for hit
        // testing and selection.
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + iconSize + 4 * spacing);

        // Simulation info text row
        this.SIMfileBtnTXTrec = new RectangleF(this.Bounds.X + 2 * spacing, this.Bounds.Bottom + 4 * spacing, this.Bounds.Width - 4 * spacing, textHeight);
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + textHeight + 1 * spacing);

        // Agent info text row
        this.AGENTfileBtnTXTrec = new RectangleF(this.Bounds.X + 2 * spacing, this.Bounds.Bottom + 2 * spacing, this.Bounds.Width - 4 * spacing, textHeight);
        this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + textHeight + 1 * spacing);

        // Loop through each button and calculate its layout
        for (int i = 0; i < this.Names.Count; i++)
        {
            // Each button starts 4 px below the current Bottom and spans the width minus 8 px. The
            // stack therefore builds downward, one row per name.
            RectangleF button = new RectangleF(this.Bounds.X + 2 * spacing, this.Bounds.Bottom + 2 * spacing, this.Bounds.Width - 4 * spacing, fixedButtonHeight);

            // Buttons is appended to on the first layout and overwritten on later layouts, so its
            // length stays equal to Names.Count instead of growing each time.
            if (this.Buttons.Count == i)
                this.Buttons.Add(button);
            else
                this.Buttons[i] = button;

            // The last button gets a larger gap below it
            int gap = i == this.Names.Count - 1 ? 4 : 2;
            // Normal rows add 22 + 4 px and the last adds 22 + 8 px. With two names, the loop
            // grows Bounds by 26 + 30 = 56 px.
            this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + fixedButtonHeight + gap * spacing);
        }
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        // The base component is painted first, so the buttons are drawn over it.
        base.Render(canvas, graphics, channel);

        Font textFont = GH_FontServer.StandardBold;
        Font mimicFont = GH_FontServer.StandardBold;

        Brush normalFill = Palette2.BaseBrush;
        Brush hoverFill = Palette2.BlendedBrush;
        Brush pressedFill = Palette2.HighlightBrush;

        Color normalEdge = Palette2.BlendedColor;
        Color hoverEdge = Palette2.LighterColor;
        Color pressedEdge = Palette2.BaseColor;

        textFont = new Font(textFont.FontFamily, textFont.Size / GH_GraphicsUtil.UiScale);
        mimicFont = new Font(mimicFont.FontFamily, mimicFont.Size / GH_GraphicsUtil.UiScale, FontStyle.Bold);

        // Only the Objects channel draws the extra controls. Other channels get only the base
        // rendering.
        if (channel == GH_CanvasChannel.Objects)
        {

            GraphicsPath mimicROIbutton = RoundedRect(this.MimicBtnRec, 15);// creates a rounded rectangle from the MimicBtn rectangle
            Brush mimicFillColor = this.MimicHover ? hoverFill : normalFill;

            // Pressed takes precedence over hover, and hover over normal. The edge colour below
            // follows the same order.
            graphics.FillPath(this.MimicPressed ? pressedFill : mimicFillColor, mimicROIbutton);

            Color mimicbtnROIEdgeColor = this.MimicHover ? hoverEdge : normalEdge;

            Pen mimicButtonROIPen = new Pen(this.MimicPressed ? pressedEdge : mimicbtnROIEdgeColor, 9);

            graphics.DrawPath(mimicButtonROIPen, mimicROIbutton);

            Color arrowfillcolor = Color.White;

            // Define arrow points
            PointF arrowEndPoint = new PointF(this.MimicBtnRec.Right - 1, (this.MimicBtnRec.Top + this.MimicBtnRec.Bottom) / 2);
            PointF arrowMidPoint = new PointF(this.MimicBtnRec.Left + 26, this.MimicBtnRec.Bottom - 4);
            PointF arrowTopPoint = new PointF(this.MimicBtnRec.Left + 26, this.MimicBtnRec.Top + 4);

            SolidBrush arrow_paint_brush = new SolidBrush(arrowfillcolor);

            PointF[] arrowRight = new PointF[3] { arrowTopPoint, arrowMidPoint, arrowEndPoint };

            GraphicsPath arrowPath = new GraphicsPath();

            arrowPath.AddPolygon(arrowRight);

            graphics.FillPath(arrow_paint_brush, arrowPath);

            // Define buttons to zoom to ensemble
            GraphicsPath zoomButtonEnsemble = RoundedRect(this.ZoomEnsembleBtnRec, 15);

            Brush zoomFillColorEns = this.ZoomEnsembleHover ? hoverFill : normalFill;

            graphics.FillPath(this.ZoomEnsemblePressed ? pressedFill : zoomFillColorEns, zoomButtonEnsemble);

            Color zoomButtonEnsembleEdgeColor = this.ZoomEnsembleHover ? hoverEdge : normalEdge;

            Pen zoomButtonEnsemblePen = new Pen(this.ZoomEnsemblePressed ? pressedEdge : zoomButtonEnsembleEdgeColor, 9);

            graphics.DrawPath(zoomButtonEnsemblePen, zoomButtonEnsemble);

            // Two 2 × 12 px bars, one 6 px in from the left edge and one 5 px in from the right,
            // each starting 4 px above the vertical centre.
            RectangleF rectOne = new RectangleF(ZoomEnsembleBtnRec.Left + 6, (ZoomEnsembleBtnRec.Top + ZoomEnsembleBtnRec.Bottom) / 2 - 4, 2, 12);
            RectangleF rectTwo = new RectangleF(ZoomEnsembleBtnRec.Right - 5, (ZoomEnsembleBtnRec.Top + ZoomEnsembleBtnRec.Bottom) / 2 - 4, 2, 12);

            GraphicsPath rectOnePath = RoundedRect(rectOne, 1);
            GraphicsPath rectTwoPath = RoundedRect(rectTwo, 1);

            Brush zoomFillColor = new SolidBrush(arrowfillcolor);

            graphics.FillPath(zoomFillColor, rectOnePath);
            graphics.FillPath(zoomFillColor, rectTwoPath);

            // Define buttons to zoom to ROI
            GraphicsPath zoomButtonROI = RoundedRect(this.ZoomROIBtnRec, 15);

            Brush zoomFillColorROI = this.ZoomROIHover ? hoverFill : normalFill;
            graphics.FillPath(this.ZoomROIPressed ? pressedFill : zoomFillColorROI, zoomButtonROI);

            Color zoomButtonROIEdgeColor = this.ZoomROIHover ? hoverEdge : normalEdge;

            Pen zoomButtonROIPen = new Pen(this.ZoomROIPressed ? pressedEdge : zoomButtonROIEdgeColor, 9);
            graphics.DrawPath(zoomButtonROIPen, zoomButtonROI);

            Color zoomFillColorCtr = Color.White;

            Pen zoomCenterPen = new Pen(zoomFillColorCtr, 2);

            // The 12 × 12 circle's top-left corner is at the button's centre point, so the circle
            // extends right and down from the centre.
            RectangleF zoomCenterCircle = new RectangleF(this.ZoomROIBtnRec.X + (this.ZoomROIBtnRec.Width / 2), this.ZoomROIBtnRec.Y + (this.ZoomROIBtnRec.Height / 2), 12, 12);

            graphics.DrawArc(zoomCenterPen, zoomCenterCircle, 0, 360);

            //Draw the buttons
            for (int i = 0; i < this.Names.Count; ++i)
            {
                // Labelled buttons use a corner radius of 3, much tighter than the radius of 15
                // used for the icon buttons.
                GraphicsPath computeButton = RoundedRect(this.Buttons[i], 3, false);
                Brush fillColor = this.boolListTwo[i] ? hoverFill : normalFill;

                graphics.FillPath(this.boolListOne[i] ? pressedFill : fillColor, computeButton);
                Color edgeColor = this.boolListTwo[i] ? hoverEdge : normalEdge;
                // A pressed button is outlined with a 22 px pen, which matches the button height.
                // Otherwise the pen is 9 px, like the icon buttons.
                Pen buttonPen = new Pen(this.boolListOne[i] ? pressedEdge : edgeColor, this.boolListOne[i] ? 22 : 9);

                graphics.DrawPath(buttonPen, computeButton);

                // Draw a thin strip along the top of the button
                GraphicsPath buttonText = RoundedRect(this.Buttons[i], 1, true);
                // Strip alpha is 0 when pressed, which makes it invisible, 63 on hover and 44
                // otherwise.
                graphics.FillPath(new SolidBrush(this.boolListOne[i] ? Color.FromArgb(0, 10, 10, 10) : this.boolListTwo[i] ? Color.FromArgb(63, 10, 10, 10) : Color.FromArgb(44, 10, 10, 10)), buttonText);

                // Draw texts based on components selected
                dynamic actualType = owner;
                string displayText;

                switch (actualType)
                {
                    case RunPhysicsSimulation runPhysicsSimulation:
                        if (i == 0)
                            displayText = runPhysicsSimulation.IsDisabled ? Language_Defaults.PhysicsComponents.MIMIC_SIM : Language_Defaults.PhysicsComponents.PHYSICS_SIM;
                        else
                            displayText = Names[i];
                        break;
                    case RunCASimulation runCASimulation:
                        if (i == 0)
                            displayText = runCASimulation.IsDisabled ? Language_Defaults.PhysicsComponents.MIMIC_SIM : Language_Defaults.PhysicsComponents.PHYSICS_SIM;
                        else
                            displayText = Names[i];
                        break;
                    case RunNetworkSimulation runNetworkSimulation:
                        if (i == 0)
                            displayText = runNetworkSimulation.IsDisabled ? Language_Defaults.PhysicsComponents.MIMIC_SIM : Language_Defaults.PhysicsComponents.PHYSICS_SIM;
                        else
                            displayText = Names[i];
                        break;
                    default:
                        displayText = Names[i]; break;
                }
                graphics.DrawString(displayText, textFont, Palette2.WhiteBrush, this.Buttons[i], GH_TextRenderingConstants.CenterCenter);
            }

            // Draw simulation and agent information texts
            string SIMfile;
            string AGENTSfile;

            // Only the three simulation component types supply real values. Any other owner shows
            // "NULL" in both text rows.
            switch (this.owner)
            {
                case RunPhysicsSimulation runPhysicsSimulation:
                    // The empty strings add nothing, so the two numbers are joined directly. For
                    // example, StepCount 12 and RowHeight 5 give "125".
                    SIMfile = string.Concat("", runPhysicsSimulation.StepCount.ToString(), "", runPhysicsSimulation.RowHeight.ToString());
                    AGENTSfile = string.Concat("", runPhysicsSimulation._ActiveAgentInstances.Count.ToString());
                    break;
                case RunCASimulation runCASimulation:
                    SIMfile = string.Concat("", runCASimulation.StepCount.ToString(), "", runCASimulation.RowHeight.ToString());
                    AGENTSfile = string.Concat("", runCASimulation._ActiveAgentInstances.Count.ToString());
                    break;
                case RunNetworkSimulation runNetworkSimulation:
                    SIMfile = string.Concat("", runNetworkSimulation.StepCount.ToString(), "", runNetworkSimulation.RowHeight.ToString());
                    AGENTSfile = string.Concat("", runNetworkSimulation._ActiveAgentInstances.Count.ToString());
                    break;
                default:
                    SIMfile = "NULL";
                    AGENTSfile = "NULL";
                    break;
            }

            graphics.DrawString(SIMfile, mimicFont, Palette2.BlackBrush, this.SIMfileBtnTXTrec, GH_TextRenderingConstants.CenterCenter);
            graphics.DrawString(AGENTSfile, mimicFont, Palette2.BlackBrush, this.AGENTfileBtnTXTrec, GH_TextRenderingConstants.CenterCenter);
        }
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        // Only the left button is handled here. Any other button, or a press outside all controls,
        // falls through to the base behaviour.
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            // Labelled buttons are tested before the icon buttons, and the first hit wins. Capture
            // makes the canvas send the following mouse events to this object until a Release is
            // returned.
            for (int index = 0; index < this.Names.Count; ++index)
            {
                if (this.Buttons[index].Contains(e.CanvasLocation))
                {
                    this.boolListOne[index] = true;
                    // Requests a repaint so the pressed fill and edge show immediately.
                    this.Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Capture;
                }
            }


            if (this.ZoomROIBtnRec.Contains(e.CanvasLocation))
            {
                this.ZoomROIPressed = true;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            else if (this.MimicBtnRec.Contains(e.CanvasLocation))
            {
                this.MimicPressed = true;
                this.Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;
            }
            else if (this.ZoomEnsembleBtnRec.Contains(e.CanvasLocation))
            {
                this.ZoomEnsemblePressed = true;
                this.Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;
            }
        }
        return base.RespondToMouseDown(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            for (int index = 0; index < this.Names.Count; ++index)
            {
                // The delegate runs only when the release lands on the same button that was
                // pressed. A button that was not pressed is skipped, and the release falls through
                // to the icon tests and the cleanup below.
                if (this.Buttons[index].Contains(e.CanvasLocation))
                {
                    if (!this.boolListOne[index])
                        continue;
                    // The delegate runs before the flags are cleared and the repaint is requested.
                    this.ButtonClickers[index]();
                    this.boolListOne[index] = false;
                    this.boolListTwo[index] = false;
                    this.Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Release;
                }
            }

            // These are else-if branches, so only the first icon that contains the point is
            // considered. If it was not pressed, control continues to the cleanup block.
            if (this.ZoomROIBtnRec.Contains(e.CanvasLocation))
            {
                if (this.ZoomROIPressed)
                {
                    this.ZoomROIPressed = false;
                    this.ZoomROIHover = false;
                    this.Owner.OnDisplayExpired(false);

                    // For the icon buttons the repaint is requested before the delegate runs,
                    // which is the reverse of the order for labelled buttons.
                    this.ZoomROIBtnClicker();
                    return GH_ObjectResponse.Release;
                }
            }
            else if (this.MimicBtnRec.Contains(e.CanvasLocation))
            {
                if (this.MimicPressed)
                {
                    this.MimicPressed = false;
                    this.MimicHover = false;
                    this.Owner.OnDisplayExpired(false);
                    this.MimicButtonClicker();
                    return GH_ObjectResponse.Release;
                }
            }
            else if (this.ZoomEnsembleBtnRec.Contains(e.CanvasLocation))
            {
                if (this.ZoomEnsemblePressed)
                {
                    this.ZoomEnsemblePressed = false;
                    this.ZoomEnsembleHover = false;
                    this.Owner.OnDisplayExpired(false);
                    this.ZoomEnsembleBtnClicker();
                    return GH_ObjectResponse.Release;
                }
            }

            // A release off the pressed button clears its pressed state without its action
            if (this.boolListOne.Contains(true) || this.ZoomROIPressed || this.MimicPressed || this.ZoomEnsemblePressed)
            {
                // Clears every pressed flag, labelled and icon, but leaves the hover flags as they
                // are.
                for (int index = 0; index < this.boolListOne.Count; ++index)
                    this.boolListOne[index] = false;
                this.ZoomROIPressed = this.MimicPressed = this.ZoomEnsemblePressed = false;
                this.Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Release;
            }
        }
        return base.RespondToMouseUp(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        // Each move event makes at most one hover change and then returns. For example, when the
        // pointer jumps from button 0 to button 1, this event only clears button 0's hover, and
        // button 1 is highlighted on the next move.
        for (int index = 0; index < this.Names.Count; ++index)
        {
            if (this.Buttons[index].Contains(e.CanvasLocation))
            {
                this.boolListTwo[index] = true;
                this.Owner.OnDisplayExpired(false);
                // The hand cursor shows while the pointer is over any control. Each branch that
                // clears a hover restores the default cursor through the cursor server.
                sender.Cursor = Cursors.Hand;
                return GH_ObjectResponse.Capture;
            }
            if (this.boolListTwo[index])
            {
                this.boolListTwo[index] = false;
                this.Owner.OnDisplayExpired(false);
                Instances.CursorServer.ResetCursor((Control)sender);
                return GH_ObjectResponse.Release;
            }
        }
        // Icon hovers are checked in the order Mimic, Zoom to Ensemble, Zoom to ROI, and each one
        // is tested only after no labelled button has responded.
        if (this.MimicBtnRec.Contains(e.CanvasLocation))
        {
            this.MimicHover = true;
            this.Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.MimicHover)
        {
            this.MimicHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor((Control)sender);
            return GH_ObjectResponse.Release;
        }
        if (this.ZoomEnsembleBtnRec.Contains(e.CanvasLocation))
        {
            this.ZoomEnsembleHover = true;
            this.Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.ZoomEnsembleHover)
        {
            this.ZoomEnsembleHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor((Control)sender);
            return GH_ObjectResponse.Release;
        }
        if (this.ZoomROIBtnRec.Contains(e.CanvasLocation))
        {
            this.ZoomROIHover = true;
            this.Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            return GH_ObjectResponse.Capture;
        }
        if (this.ZoomROIHover)
        {
            this.ZoomROIHover = false;
            this.Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor((Control)sender);
            return GH_ObjectResponse.Release;
        }
        // When the move involves no control, the base attributes handle it.
        return base.RespondToMouseMove(sender, e);
    }

    /// <summary>
    /// Builds a closed path with rounded corners, running clockwise from the top-left arc. With
    /// flatBottom, the shape is cut down to a strip 2 × radius px high along the top of Rect, with
    /// rounded top corners and a straight bottom. For example, radius 1 gives the 2 px strip drawn
    /// on each labelled button. A radius of 0 gives a plain rectangle.
    /// </summary>
    private static GraphicsPath RoundedRect(RectangleF Rect, int radius, bool flatBottom = false)
    {
        RectangleF bounds = new RectangleF(Rect.X, Rect.Y, Rect.Width, Rect.Height);
        int diameter = radius * 2;
        Size size = new Size(diameter, diameter);
        // A corner box one diameter square, starting at the top-left corner. It is moved to each
        // corner in turn to trace that corner's arc.
        RectangleF rectangleF = new RectangleF(bounds.Location, (SizeF)size);

        GraphicsPath graphicsPath = new GraphicsPath();

        // A flat-bottomed shape is only as tall as its corner arcs
        if (flatBottom)
            bounds.Height = diameter;

        if (radius == 0)
        {
            graphicsPath.AddRectangle(bounds);
            return graphicsPath;
        }

        // Arcs start at 180°, 270°, 360° and 90°, giving the top-left, top-right, bottom-right and
        // bottom-left corners. CloseFigure joins the last point back to the first.
        graphicsPath.AddArc(rectangleF, 180, 90);
        rectangleF.X = bounds.Right - diameter;
        graphicsPath.AddArc(rectangleF, 270, 90);
        if (!flatBottom)
        {
            rectangleF.Y = bounds.Bottom - diameter;
            graphicsPath.AddArc(rectangleF, 360, 90);
            rectangleF.X = bounds.Left;
            graphicsPath.AddArc(rectangleF, 90, 90);
        }
        else
        {
            // Straight edge from the strip's bottom-right to its bottom-left. CloseFigure then
            // joins it back to the start of the top-left arc.
            graphicsPath.AddLine(new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height), new PointF(bounds.X, bounds.Y + bounds.Height));
        }
        graphicsPath.CloseFigure();

        return graphicsPath;
    }
}
