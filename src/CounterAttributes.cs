/*
 * Adds a line of text, one wide labelled button and a row of three square buttons below a
 * Grasshopper component's standard body on the canvas. Layout places each strip at the current
 * bottom of Bounds and then enlarges Bounds to include it. Render paints the controls, taking the
 * text and the wide button's label from owner callbacks. The mouse handlers share per-button
 * pressed and hover flags: a left press sets one flag, and the release reads it to choose which
 * callback to run. RefreshState clears every flag and asks for a redraw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

#region CounterAttributes

/// <summary>
/// Draws the extra controls and turns clicks on them into calls to the delegates passed in by the
/// owning component.
/// </summary>
internal class CounterAttributes : GH_ComponentAttributes
{
    /// <summary>
    /// Each callback is run on release inside a button. _preview goes with PreviewButtonBounds,
    /// _undo with UndoButtonBounds, _clicked with UpdateButtonBounds and _Locked with
    /// LockButtonBounds.
    /// </summary>
    private readonly Action _preview;
    private readonly Action _undo;
    private readonly Action _clicked;
    private readonly Action _Locked;
    /// <summary>
    /// Polled on every Render. This one picks the "On" or "Off" label, _UpdatePreview supplies the
    /// number in the text strip, and _UpdateMessage receives a message on each press of the wide
    /// button.
    /// </summary>
    private readonly Func<bool> _UpdateHidden;
    private readonly Func<int> _UpdatePreview;
    private readonly Action<string> _UpdateMessage;

    /// <summary>
    /// Hit areas and drawing areas in canvas coordinates, rebuilt by every Layout call. Mouse
    /// handling compares e.CanvasLocation against these same rectangles.
    /// </summary>
    private RectangleF UpdateButtonBounds;
    private RectangleF PreviewTextBounds;
    private RectangleF UndoButtonBounds;
    private RectangleF PreviewButtonBounds;
    private RectangleF LockButtonBounds;

    /// <summary>
    /// Pressed and hover state for each button. A pressed flag set in RespondToMouseDown is what
    /// lets RespondToMouseUp run an action. The MouseOver pair belongs to the preview button.
    /// </summary>
    private bool IsMouseDownUpdate = false;
    private bool IsMouseOverUpdate = false;

    private bool IsMouseDownUndo = false;
    private bool IsMouseOverUndo = false;

    private bool IsMouseDownLock = false;
    private bool IsMouseOverLock = false;
    private bool IsMouseDownMouseOver = false;
    private bool IsMouseOverMouseOver = false;


    /// <summary>
    /// debugCallback is optional. The other delegates are stored as given.
    /// </summary>
    internal CounterAttributes(GH_Component owner,
                                  Action preview,
                                  Action undo,
                                  Action Clicked,
                                  Action Locked,
                                  Func<bool> isHidden,
                                  Func<int> UpdatePreview,
                                  Action<string> debugCallback = null)
                                  : base(owner)
    {
        this._preview = preview;
        this._undo = undo;
        this._clicked = Clicked;
        this._Locked = Locked;
        this._UpdateHidden = isHidden;
        this._UpdatePreview = UpdatePreview;
        this._UpdateMessage = debugCallback;
    }

    /// <summary>
    /// The order matters: each strip is placed at the current Bounds.Bottom before Bounds grows, so
    /// the text strip, the wide button and the button row stack downward without overlapping.
    /// </summary>
    protected override void Layout()
    {
        base.Layout();

        PreviewTextBounds = new RectangleF(Bounds.X + ConstantSource.c(1), Bounds.Bottom + ConstantSource.c(1), Bounds.Width - ConstantSource.c(5), ConstantSource.c(12));
        // Bounds grows by the strip height plus a gap, so the next strip starts below this one.
        Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + ConstantSource.c(12) + ConstantSource.c(5));

        UpdateButtonBounds = new RectangleF(Bounds.X + ConstantSource.c(1), Bounds.Bottom + ConstantSource.c(1), Bounds.Width - ConstantSource.c(5), ConstantSource.c(32));
        Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + ConstantSource.c(32) + ConstantSource.c(5));

        // The three square buttons sit on one row, offset horizontally from the enlarged
        // component's centre line. lowY is read after the wide button has been added, so the row
        // sits below it.
        float midX = (Bounds.Left + Bounds.Right) / 2f;
        float lowY = Bounds.Bottom + ConstantSource.c(1);

        LockButtonBounds = new RectangleF(midX + ConstantSource.c(33), lowY, ConstantSource.c(32), ConstantSource.c(32));
        PreviewButtonBounds = new RectangleF(midX - ConstantSource.c(31), lowY, ConstantSource.c(32), ConstantSource.c(32));
        UndoButtonBounds = new RectangleF(midX - ConstantSource.c(12), lowY, ConstantSource.c(32), ConstantSource.c(32));
        // The last growth makes the selection, hit-testing and drawing area of the component
        // include the button row.
        Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + ConstantSource.c(32) + ConstantSource.c(5));
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        // Call the base method to display the component
        base.Render(canvas, graphics, channel);

        // The controls are drawn only on the objects channel. Other channels get just the base
        // drawing.
        bool isSelectedShiftChannel = channel == GH_CanvasChannel.Objects;
        if (!isSelectedShiftChannel)
            return;

        // The font size is divided by the UI scale so the text size stays fixed when the canvas
        // scales the drawing.
        using (Font fontSmall = new Font(GH_FontServer.StandardBold.FontFamily, GH_FontServer.StandardBold.Size / GH_GraphicsUtil.UiScale, FontStyle.Bold))
        {
            // Display text
            graphics.DrawString($"Preview-{_UpdatePreview.Invoke()}", fontSmall, Palette3.BlackBrush, PreviewTextBounds, GH_TextRenderingConstants.CenterCenter);

            // Each square button uses its own icon. The preview button gets the arrow icon, the
            // undo button gets the cross drawn by DrawLockIcon, and the lock button gets the
            // single bar drawn by DrawMinusIcon.
            DrawButton(graphics, PreviewButtonBounds, IsMouseDownMouseOver, IsMouseOverMouseOver);
            DrawRefreshIcon(graphics, PreviewButtonBounds);
            DrawButton(graphics, UndoButtonBounds, IsMouseDownUndo, IsMouseOverUndo);
            DrawLockIcon(graphics, UndoButtonBounds);
            DrawButton(graphics, LockButtonBounds, IsMouseDownLock, IsMouseOverLock);
            DrawMinusIcon(graphics, LockButtonBounds);

            // The wide button uses the same pressed-then-hover style choice as DrawButton, but
            // with a fixed corner radius of 3 and a white text label.
            Brush buttonBrush = IsMouseDownUpdate ? Palette3.DimBrush : IsMouseOverUpdate ? Palette3.BlendedBrush : Palette3.BaseBrush;
            Color buttonOutline = IsMouseDownUpdate ? Palette3.BaseColor : IsMouseOverUpdate ? Palette3.HighlightColor : Palette3.BlendedColor;
            using (GraphicsPath buttonPath = RoundedRectangle(UpdateButtonBounds, 3))
            using (Pen buttonPen = new Pen(buttonOutline, IsMouseDownUpdate ? ConstantSource.c(22) : ConstantSource.c(9)))
            using (Font fontLabel = new Font(GH_FontServer.StandardBold.FontFamily, GH_FontServer.StandardBold.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular))
            {
                graphics.FillPath(buttonBrush, buttonPath);
                graphics.DrawPath(buttonPen, buttonPath);
                graphics.DrawString(_UpdateHidden.Invoke() ? "On" : "Off", fontLabel, Palette3.WhiteBrush, UpdateButtonBounds, GH_TextRenderingConstants.CenterCenter);
            }
        }
    }

    /// <summary>
    /// override left mouse down
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
        // Only a left press inside a button is handled. The buttons are tested in a fixed order
        // and the first hit wins. The press is captured so that the matching mouse-up comes back
        // to this object.
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            if (UpdateButtonBounds.Contains(e.CanvasLocation))
            {
                // Ensure that _UpdateMessage is not null before calling it
                if (this._UpdateMessage != null)
                {
                    // The message reports the canvas position of the press. It is sent only when a
                    // debug callback was supplied.
                    this._UpdateMessage.Invoke($"PreviewControl-callback X: {e.CanvasLocation.X}, Y: {e.CanvasLocation.Y}");
                }

                IsMouseDownUpdate = true;
                // Redraws at once so the button shows its pressed style.
                Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;
            }

            if (PreviewButtonBounds.Contains(e.CanvasLocation))
            {
                this.IsMouseDownMouseOver = true;
                Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;

            }

            if (UndoButtonBounds.Contains(e.CanvasLocation))
            {
                IsMouseDownUndo = true;
                Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;
            }


            if (LockButtonBounds.Contains(e.CanvasLocation))
            {
                IsMouseDownLock = true;
                Owner.OnDisplayExpired(false);

                return GH_ObjectResponse.Capture;
            }
        }
        // Presses outside every button, or with another mouse button, fall through to normal
        // component handling such as selecting or dragging.
        return base.RespondToMouseDown(canvas, e);
    }

    /// <summary>
    /// override left mouse up: a button pressed and released runs its action
    /// </summary>
    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
        // With no button pressed, this release is not ours and goes to the base class.
        if (!IsMouseDownUpdate && !IsMouseDownMouseOver && !IsMouseDownUndo && !IsMouseDownLock)
            return base.RespondToMouseUp(canvas, e);

        // An action is chosen only if the release happens inside the same button that was pressed.
        // Dragging off the button and releasing cancels it, leaving action null. A null delegate
        // passed to the constructor also gives null here, so nothing runs.
        Action action = IsMouseDownUpdate && UpdateButtonBounds.Contains(e.CanvasLocation) ? _clicked
            : IsMouseDownMouseOver && PreviewButtonBounds.Contains(e.CanvasLocation) ? _preview
            : IsMouseDownUndo && UndoButtonBounds.Contains(e.CanvasLocation) ? _undo
            : IsMouseDownLock && LockButtonBounds.Contains(e.CanvasLocation) ? _Locked : null;
        // All flags are cleared and a redraw is requested before the action runs, so the button is
        // drawn unpressed even if the action triggers further work.
        RefreshState();
        action?.Invoke();
        return GH_ObjectResponse.Release;
    }

    /// <summary>
    /// The pressed style takes precedence over the hover style. The outline pen is also given a
    /// different width while the button is pressed.
    /// </summary>
    private static void DrawButton(Graphics graphics, RectangleF bounds, bool isMouseDown, bool isMouseOverMouseOver)
    {
        Brush buttonBrush = isMouseDown ? Palette3.DimBrush : isMouseOverMouseOver ? Palette3.BlendedBrush : Palette3.BaseBrush;
        Color buttonOutline = isMouseDown ? Palette3.BaseColor : isMouseOverMouseOver ? Palette3.HighlightColor : Palette3.BlendedColor;
        using (GraphicsPath buttonPath = RoundedRectangle(bounds, ConstantSource.a(13)))
        using (Pen buttonPen = new Pen(buttonOutline, isMouseDown ? ConstantSource.c(22) : ConstantSource.c(9)))
        {
            graphics.FillPath(buttonBrush, buttonPath);
            graphics.DrawPath(buttonPen, buttonPath);
        }
    }

    /// <summary>
    /// Draws an arc and a filled triangle inside the bounds passed in. Despite the parameter name,
    /// Render passes PreviewButtonBounds.
    /// </summary>
    private static void DrawRefreshIcon(Graphics graphics, RectangleF UpdateButtonBounds)
    {
        using (Pen pen = new Pen(Color.White, 2f))
        {
            RectangleF refreshRect = new RectangleF(UpdateButtonBounds.Left + UpdateButtonBounds.Width / ConstantSource.c(1), UpdateButtonBounds.Top + UpdateButtonBounds.Height / ConstantSource.c(1), ConstantSource.c(12), ConstantSource.c(12));
            graphics.DrawArc(pen, refreshRect, ConstantSource.c(4), ConstantSource.c(28));

            PointF[] arrowheadPoints = new PointF[3];
            arrowheadPoints[0] = new PointF(UpdateButtonBounds.Right - ConstantSource.c(29), UpdateButtonBounds.Top + UpdateButtonBounds.Height / 2f + 2f);
            arrowheadPoints[1] = new PointF(UpdateButtonBounds.Right - ConstantSource.c(5), UpdateButtonBounds.Top + UpdateButtonBounds.Height / 2f + ConstantSource.c(3));
            arrowheadPoints[2] = new PointF(UpdateButtonBounds.Right - ConstantSource.c(30), UpdateButtonBounds.Top + UpdateButtonBounds.Height / 2f - ConstantSource.c(29));

            using (Brush brush = new SolidBrush(Color.White))
            {
                graphics.FillPolygon(brush, arrowheadPoints);
            }
        }
    }

    /// <summary>
    /// Draws two crossing lines of equal length through the centre of bounds, forming a plus sign.
    /// </summary>
    private static void DrawLockIcon(Graphics graphics, RectangleF bounds)
    {
        using (Pen pen = new Pen(Color.White, 2f))
        {
            float cx = bounds.Left + bounds.Width / 2f;
            float cy = bounds.Top + bounds.Height / 2f;
            graphics.DrawLine(pen, cx, cy - ConstantSource.c(4), cx, cy + ConstantSource.c(4));
            graphics.DrawLine(pen, cx - ConstantSource.c(4), cy, cx + ConstantSource.c(4), cy);
        }
    }

    /// <summary>
    /// Draws one horizontal line across the vertical middle of bounds, inset by the same amount
    /// from each side.
    /// </summary>
    private static void DrawMinusIcon(Graphics graphics, RectangleF bounds)
    {
        using (Pen pen = new Pen(Color.White, 2f))
        {
            float cy = bounds.Top + bounds.Height / 2f;
            graphics.DrawLine(pen, bounds.Left + ConstantSource.c(4), cy, bounds.Right - ConstantSource.c(4), cy);
        }
    }

    /// <summary>
    /// Clears the flags of the three square buttons only. The wide button's flags are cleared
    /// separately in RefreshState.
    /// </summary>
    private void ResetButtonStates()
    {
        IsMouseDownMouseOver = false;
        IsMouseOverMouseOver = false;
        IsMouseDownUndo = false;
        IsMouseOverUndo = false;
        IsMouseDownLock = false;
        IsMouseOverLock = false;
    }

    /// <summary>
    /// Returns every button to its unpressed, unhovered look and asks the owner to redraw. This can
    /// be called from outside as well as after each handled release.
    /// </summary>
    internal void RefreshState()
    {
        IsMouseDownUpdate = false;
        IsMouseOverUpdate = false;
        ResetButtonStates();
        Owner.OnDisplayExpired(false);
    }

    // Utility function to create a rounded rectangle path
    private static GraphicsPath RoundedRectangle(RectangleF bounds, int radius)
    {
        // Each corner is a quarter arc of a circle with the given radius. For example, bounds of
        // (0,0,40,20) with radius 3 give 6 by 6 arc boxes at (0,0), (34,0), (34,14) and (0,14),
        // swept clockwise from 180°.
        int diameter = radius * 2;
        GraphicsPath graphicsPath = new GraphicsPath();
        graphicsPath.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180f, 90f);
        graphicsPath.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270f, 90f);
        graphicsPath.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
        graphicsPath.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
        // Closing the figure joins the last arc back to the first, so the straight edges are drawn
        // and FillPath fills a closed shape.
        graphicsPath.CloseFigure();
        return graphicsPath;
    }
}

#endregion CounterAttributes
