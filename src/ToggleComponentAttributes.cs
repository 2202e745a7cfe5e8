/*
 * Draws a custom Grasshopper component face and handles its mouse input. Below the standard body
 * it adds two status text lines, three round control buttons (run, stop, settings) and a column of
 * labeled option buttons. Layout grows Bounds step by step and stores each control's rectangle.
 * Render draws the controls on the Objects channel from the pressed and highlight flags. The mouse
 * handlers set those flags and run the owner-supplied Action when a click is released on the
 * control it started on. The status text and the first option's label come from the owner when it
 * is one of the three simulation component types; any other owner shows "Unknown".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel.Attributes;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.Simulation.CA;
using BellaNex.Archive.v1._1._0.Simulation.Physics;
using BellaNex.Archive.v1._1._0.SimulationComponents.Network;

/// <summary>
/// Each string in ButtonOptions is matched by index to a rectangle in Options, an Action in
/// buttonOptionsActions, and one entry in each of the pressed and highlight lists.
/// </summary>
internal class ToggleComponentAttributes : GH_ComponentAttributes
{
    private List<string> ButtonOptions;
    /// <summary>
    /// Option rectangles in canvas coordinates, overwritten on every Layout pass.
    /// </summary>
    private List<RectangleF> Options;
    private List<Action> buttonOptionsActions;
    private Action SimBtnAction;
    private Action StopBtnAction;
    private Action SettingsBtnAction;

    /// <summary>
    /// These rectangles are computed in Layout and read by Render and the mouse handlers; they stay
    /// empty until the first Layout has run.
    /// </summary>
    private RectangleF StepsTextRec;
    private RectangleF AgentsTextRec;
    private RectangleF RunSimulationBtn;
    private RectangleF StopSimulationBtn;
    private RectangleF SettingsBtn;

    /// <summary>
    /// Per-option pressed and hover flags, sized once in the constructor to the number of options.
    /// </summary>
    private List<bool> ButtonOptionsPressedList;
    private List<bool> ButtonOptionsHighlightList;

    /// <summary>
    /// Pressed is set on mouse down inside a control and cleared on mouse up; highlight follows the
    /// cursor in mouse move. Render checks pressed first, so a pressed control shows the pale fill
    /// whatever its highlight state.
    /// </summary>
    private bool RunSimulationBtnPressed;
    private bool RunSimulationBtnHighlight;
    private bool StopSimulationBtnPressed;
    private bool StopSimulationBtnHighlight;
    private bool SettingsBtnPressed;
    private bool SettingsBtnHighlight;

    /// <summary>
    /// Typed as GH_Component so Render can test its concrete type for the status text and the pause
    /// label.
    /// </summary>
    private GH_Component ownerComponent;

    internal ToggleComponentAttributes(GH_Component owner,
    List<string> _ButtonOptions,
    List<Action> _ButtonOptionsActions,
    Action simBtnAction, Action stopBtnAction, Action _SettingsBtnAction)
        : base(owner)
    {
        //ButtonOptions lists
        ButtonOptions = new List<string>();
        // These fresh lists are replaced below by the caller's lists, which are assigned by
        // reference.
        Options = new List<RectangleF>();
        buttonOptionsActions = new List<Action>();

        //Additional Buttons Rectangles
        StepsTextRec = default(RectangleF);
        AgentsTextRec = default(RectangleF);
        RunSimulationBtn = default(RectangleF);
        StopSimulationBtn = default(RectangleF);
        SettingsBtn = default(RectangleF);

        //Pressed and hover state lists
        ButtonOptionsPressedList = new List<bool>();
        ButtonOptionsHighlightList = new List<bool>();

        //Pressed and hover states of the control buttons
        RunSimulationBtnPressed = false;
        RunSimulationBtnHighlight = false;
        StopSimulationBtnPressed = false;
        StopSimulationBtnHighlight = false;
        SettingsBtnPressed = false;
        SettingsBtnHighlight = false;

        ButtonOptions = _ButtonOptions;
        buttonOptionsActions = _ButtonOptionsActions;
        SimBtnAction = simBtnAction;
        StopBtnAction = stopBtnAction;
        SettingsBtnAction = _SettingsBtnAction;

        // One pressed and one highlight flag per option. Because the flags are sized only here,
        // ButtonOptions must keep this count, and the action list needs an entry for every option
        // index that mouse up may call.
        for (int i = 0; i < _ButtonOptions.Count; i++)
        {
            ButtonOptionsPressedList.Add(false);
            ButtonOptionsHighlightList.Add(false);
        }

        ownerComponent = owner;
    }

    protected override void Layout()
    {
        // base.Layout sets Bounds to the standard component body, and every step below extends
        // Bounds downward from there.
        base.Layout();
        int scale = 2;
        int optionHeight = 20;
        int textHeight = 10;
        int btnWidth = 20;

        // Text lines with the simulation readout
        StepsTextRec = new RectangleF(Bounds.X + 2 * scale, Bounds.Bottom + 4 * scale, Bounds.Width - 4 * scale, (float)textHeight);
        // Each rectangle is placed against the current bottom before Bounds grows, so the order of
        // placement and growth matters. With scale 2 and textHeight 10, the steps line spans 8 to
        // 18 below the body, exactly the 18 units Bounds gains; the agents line then starts 4
        // below the new edge, and the next 18-unit growth leaves 4 units under it.
        this.Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + textHeight + 4 * scale);
        AgentsTextRec = new RectangleF(Bounds.X + 2 * scale, Bounds.Bottom + 2 * scale, Bounds.Width - 4 * scale, (float)textHeight);
        this.Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + textHeight + 4 * scale);

        // Control buttons
        RunSimulationBtn = new RectangleF((Bounds.Right + Bounds.Left) / 2 - btnWidth / 2, Bounds.Bottom + 2 * scale, (float)btnWidth, (float)btnWidth);
        // Stop sits left of run and settings right of it. With btnWidth 20 and centre c, run spans
        // c-10 to c+10, stop c-40 to c-20 and settings c+20 to c+40, leaving 10-unit gaps. The
        // 28-unit growth covers the 20-unit height plus 4 units above and below.
        StopSimulationBtn = new RectangleF((Bounds.Right + Bounds.Left) / 2 - 2 * btnWidth, Bounds.Bottom + 2 * scale, (float)btnWidth, (float)btnWidth);
        SettingsBtn = new RectangleF((Bounds.Right + Bounds.Left) / 2 + btnWidth, Bounds.Bottom + 2 * scale, (float)btnWidth, (float)btnWidth);
        this.Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + btnWidth + 4 * scale);

        // Each option row is 20 tall and starts 4 below the current bottom. Bounds grows by 24 per
        // row, or 28 after the last one. For two options the face gains 18 + 18 + 28 + 24 + 28 =
        // 116 units over the base body.
        for (int i = 0; i < ButtonOptions.Count; i++)
        {
            // Set the rectangle location and size
            RectangleF optionRec = new RectangleF(
                Bounds.X + 2 * scale,
                Bounds.Bottom + 2 * scale,
                Bounds.Width - 4 * scale,
                (float)optionHeight
            );

            // Layout runs repeatedly, so a rectangle is appended only on the first pass for its
            // index and overwritten after that. This keeps Options.Count equal to the number of
            // options instead of growing on every pass.
            if (Options.Count == i)
            {
                //Create a new Options Rectangles
                Options.Add(optionRec);
            }
            else
            {
                Options[i] = optionRec;
            }

            // Additional spacing below the last item
            int btnSpacing = (i == ButtonOptions.Count - 1) ? 4 : 2;
            this.Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + optionHeight + btnSpacing * scale);
        }
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        // The base body is drawn first, so the added controls paint over it.
        base.Render(canvas, graphics, channel);
        // Only the Objects channel draws the added controls and status text; other channels get
        // just the base rendering.
        Font stdFont = GH_FontServer.StandardBold;
        Font titleFont = GH_FontServer.StandardBold;
        Brush recordBrushNdl = Palette.BaseBrush;
        Brush recordBrushDkl = Palette.DarkBrush;
        Brush optionHighlightedBrush = Palette.PaleBrush;
        Color outlineColor = Palette.DarkColor;
        Color highlightedOutlineColor = Palette.PaleColor;
        Color pressedOutlineColor = Palette.DefaultColor;

        // Both fonts are rebuilt with their size divided by GH_GraphicsUtil.UiScale; at a UiScale
        // of 1.5, a 9-point font becomes 6 points.
        stdFont = new Font(stdFont.FontFamily, (float)(stdFont.Size / GH_GraphicsUtil.UiScale), FontStyle.Regular);
        titleFont = new Font(titleFont.FontFamily, (float)(titleFont.Size / GH_GraphicsUtil.UiScale), FontStyle.Bold);

        // Make control buttons
        if (channel == GH_CanvasChannel.Objects)
        {
            //Simulation run button
            GraphicsPath controlRecord = ToggleComponentAttributes.RoundedRect(RunSimulationBtn, 10);
            // The fill uses the dark brush while hovered and the base brush otherwise, but a
            // pressed button overrides both with the pale brush. The 9-wide outline follows the
            // same priority.
            Brush recordFillColor = RunSimulationBtnHighlight ? recordBrushDkl : recordBrushNdl;
            graphics.FillPath(RunSimulationBtnPressed ? optionHighlightedBrush : recordFillColor, controlRecord);

            Color outlineColormode = RunSimulationBtnHighlight ? highlightedOutlineColor : outlineColor;
            Pen outlineColorCurrent = new Pen(RunSimulationBtnPressed ? pressedOutlineColor : outlineColormode, 9);

            graphics.DrawPath(outlineColorCurrent, controlRecord);

            //Play triangle
            PointF firstPointKvS = new PointF(RunSimulationBtn.Left + 10, RunSimulationBtn.Top + 4);
            // The triangle's left edge is 10 in from the button's left side and inset 4 at top and
            // bottom. Its tip sits 1 inside the right edge at mid-height, so it points right
            // within the 20-unit button.
            PointF secondPointKvS = new PointF(RunSimulationBtn.Left + 10, RunSimulationBtn.Bottom - 4);
            PointF thirdPointKvS = new PointF(RunSimulationBtn.Right - 1, (RunSimulationBtn.Top + RunSimulationBtn.Bottom) / 2);
            PointF[] triangleController = {
                        firstPointKvS, secondPointKvS, thirdPointKvS,
                    };
            GraphicsPath triangle = new GraphicsPath();
            {
                triangle.AddPolygon(triangleController);
            };
            Color whiteColor = Color.White;
            Brush StepFillColor = new SolidBrush(whiteColor);
            graphics.FillPath(StepFillColor, triangle);

            #region Simulation Stop Button
            // Stop uses the same pressed-over-highlight rules for fill and outline as run.
            GraphicsPath stopRecord = ToggleComponentAttributes.RoundedRect(StopSimulationBtn, 10);
            Brush stopFillColor = StopSimulationBtnHighlight ? recordBrushDkl : recordBrushNdl;
            graphics.FillPath(StopSimulationBtnPressed ? optionHighlightedBrush : stopFillColor, stopRecord);

            Color stopOutlineColorCurrent = StopSimulationBtnHighlight ? highlightedOutlineColor : outlineColor;
            Pen outlineColorStopSimulation = new Pen(StopSimulationBtnPressed ? pressedOutlineColor : stopOutlineColorCurrent, 9);

            graphics.DrawPath(outlineColorStopSimulation, stopRecord);

            // Pause bars
            RectangleF leftPauseBar = new RectangleF(StopSimulationBtn.Left + 6, (StopSimulationBtn.Top + StopSimulationBtn.Bottom) / 2 - 4, 2, 12);
            // Each bar is 2 wide and 12 tall and starts 4 above the button's vertical centre. On
            // the 20-unit button, the left bar's left edge is 6 from the left side and the right
            // bar's left edge is 5 from the right side.
            RectangleF rightPauseBar = new RectangleF(StopSimulationBtn.Right - 5, (StopSimulationBtn.Top + StopSimulationBtn.Bottom) / 2 - 4, 2, 12);
            GraphicsPath leftPausePath = ToggleComponentAttributes.RoundedRect(leftPauseBar, 1);
            GraphicsPath rightPausePath = ToggleComponentAttributes.RoundedRect(rightPauseBar, 1);
            Brush pauseBarBrush = new SolidBrush(whiteColor);
            graphics.FillPath(pauseBarBrush, leftPausePath);
            graphics.FillPath(pauseBarBrush, rightPausePath);
            #endregion

            #region Simulation Settings Button
            {
                // Settings repeats the same pressed-over-highlight rules.
                GraphicsPath settingsRecord = ToggleComponentAttributes.RoundedRect(SettingsBtn, 10);
                Brush settingsFillColor = SettingsBtnHighlight ? recordBrushDkl : recordBrushNdl;
                graphics.FillPath(SettingsBtnPressed ? optionHighlightedBrush : settingsFillColor, settingsRecord);

                Color settingsOutlineColorCurrent = SettingsBtnHighlight ? highlightedOutlineColor : outlineColor;
                Pen settingsBrushColor = new Pen(SettingsBtnPressed ? pressedOutlineColor : settingsOutlineColorCurrent, 9);

                graphics.DrawPath(settingsBrushColor, settingsRecord);

                // Draw an arc with a specified pen
                Pen arcPen = new Pen(whiteColor, 2);
                // The 12 by 12 arc box is anchored at X plus Width and Y plus Height of the
                // button, and DrawArc sweeps 27 degrees clockwise from the 0-degree direction.
                RectangleF arcRectangle = new RectangleF(SettingsBtn.X + SettingsBtn.Width / 1, SettingsBtn.Y + SettingsBtn.Height / 1, 12, 12);
                graphics.DrawArc(arcPen, arcRectangle, 0, 27);
            }
            #endregion

            //Option buttons
            for (int i = 0; i < ButtonOptions.Count; i++)
            {
                // Option boxes use radius 3, and a pressed option gets a 12-wide outline instead
                // of 9.
                GraphicsPath optionRecord = ToggleComponentAttributes.RoundedRect(Options[i], 3);
                Brush optionFillColor = ButtonOptionsHighlightList[i] ? recordBrushDkl : recordBrushNdl;
                graphics.FillPath(ButtonOptionsPressedList[i] ? optionHighlightedBrush : optionFillColor, optionRecord);

                Color optionOutlineColor = ButtonOptionsHighlightList[i] ? highlightedOutlineColor : outlineColor;
                Pen optionOutline = new Pen(ButtonOptionsPressedList[i] ? pressedOutlineColor : optionOutlineColor, ButtonOptionsPressedList[i] ? 12 : 9);
                graphics.DrawPath(optionOutline, optionRecord);

                // With left true, RoundedRect gives a strip only 2 units tall (radius 1) along the
                // option's top. The dark overlay's alpha is 63 at rest, 44 while hovered and 0
                // while pressed, so the strip fades as the button is engaged.
                GraphicsPath optionTopStrip = ToggleComponentAttributes.RoundedRect(Options[i], 1, true);
                int stripAlpha = ButtonOptionsPressedList[i] ? 0 : (ButtonOptionsHighlightList[i] ? 44 : 63);
                graphics.FillPath(new SolidBrush(Color.FromArgb(stripAlpha, 10, 10, 10)), optionTopStrip);

                // The first option toggles between pausing and resuming
                string optionLabel = ButtonOptions[i];
                // Only index 0 has a dynamic label: for the three simulation owner types it
                // follows their isPaused flag, and any other owner keeps the supplied text.
                if (i == 0)
                {
                    if (ownerComponent is RunPhysicsSimulation physicsOwner)
                        optionLabel = physicsOwner.isPaused ? "Resume" : "Pause";
                    else if (ownerComponent is RunCASimulation caOwner)
                        optionLabel = caOwner.isPaused ? "Resume" : "Pause";
                    else if (ownerComponent is RunNetworkSimulation networkOwner)
                        optionLabel = networkOwner.isPaused ? "Resume" : "Pause";
                }

                graphics.DrawString(optionLabel, stdFont, Palette.WhiteBrush, Options[i], GH_TextRenderingConstants.CenterCenter);
            }

            string simulationAgentStepsString;
            string simulationAgentNumberString;
            // The owner is tested against each simulation type in turn. A match supplies its
            // UpdateCounter, its maximumValue and the count of its _ActiveAgentInstances for the
            // two status lines.
            if (ownerComponent is RunPhysicsSimulation)
            {
                RunPhysicsSimulation PhysicsPointer = (RunPhysicsSimulation)ownerComponent;
                simulationAgentStepsString = "Simulation completed after " + PhysicsPointer.UpdateCounter.ToString() + " agent steps in " + PhysicsPointer.maximumValue.ToString();
                simulationAgentNumberString = "Number of agents: " + PhysicsPointer._ActiveAgentInstances.Count.ToString();
            }
            else if (ownerComponent is RunCASimulation)
            {
                RunCASimulation CAPointer = (RunCASimulation)ownerComponent;
                simulationAgentStepsString = "Simulation completed after " + CAPointer.UpdateCounter.ToString() + " agent steps in " + CAPointer.maximumValue.ToString();
                simulationAgentNumberString = "Number of agents: " + CAPointer._ActiveAgentInstances.Count.ToString();
            }
            else if (ownerComponent is RunNetworkSimulation)
            {
                RunNetworkSimulation NetworkPointer = (RunNetworkSimulation)ownerComponent;
                simulationAgentStepsString = "Simulation completed after " + NetworkPointer.UpdateCounter.ToString() + " agent steps in " + NetworkPointer.maximumValue.ToString();
                simulationAgentNumberString = "Number of agents: " + NetworkPointer._ActiveAgentInstances.Count.ToString();
            }
            else
            {
                simulationAgentStepsString = "Unknown";
                simulationAgentNumberString = "Unknown";
            }

            // Add two lines of text reading out the simulation state
            graphics.DrawString(simulationAgentStepsString, titleFont, Palette.BlackBrush, StepsTextRec, GH_TextRenderingConstants.CenterCenter);
            // Both status lines use the bold title font in black, centered in the rectangles that
            // Layout reserved below the body.
            graphics.DrawString(simulationAgentNumberString, titleFont, Palette.BlackBrush, AgentsTextRec, GH_TextRenderingConstants.CenterCenter);
        }
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        // Only the left button is handled. Options are tested before the three control buttons,
        // and the first hit sets its pressed flag, redraws and returns Capture, so the matching
        // mouse up comes back to this object.
        if (e.Button == MouseButtons.Left)
        {
            // Which button was pushed
            for (int currentButtonOption = 0; currentButtonOption < ButtonOptions.Count; currentButtonOption++)
            {
                if (Options[currentButtonOption].Contains(e.CanvasLocation))
                {
                    ButtonOptionsPressedList[currentButtonOption] = true;
                    Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Capture;
                }
            }
            if (RunSimulationBtn.Contains(e.CanvasLocation))
            {
                RunSimulationBtnPressed = true;
                Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            if (StopSimulationBtn.Contains(e.CanvasLocation))
            {
                StopSimulationBtnPressed = true;
                Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
            if (SettingsBtn.Contains(e.CanvasLocation))
            {
                SettingsBtnPressed = true;
                Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Capture;
            }
        }

        // Non-left buttons and clicks outside every control fall through to the default component
        // behaviour.
        return base.RespondToMouseDown(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (e.Button == MouseButtons.Left)
        {
            // An action runs only when the release lands inside the same control whose pressed
            // flag was set, so dragging off a button before releasing cancels it.
            for (int i = 0; i < ButtonOptions.Count; i++)
            {
                if (Options[i].Contains(e.CanvasLocation) && ButtonOptionsPressedList[i])
                {
                    // Pressed and highlight flags are cleared and the display expired before the
                    // action runs.
                    ButtonOptionsPressedList[i] = false;
                    ButtonOptionsHighlightList[i] = false;
                    Owner.OnDisplayExpired(false);
                    buttonOptionsActions[i](); // Execute associated action.
                    return GH_ObjectResponse.Release;
                }
            }
            if (RunSimulationBtn.Contains(e.CanvasLocation) && RunSimulationBtnPressed)
            {
                RunSimulationBtnPressed = false;
                RunSimulationBtnHighlight = false;
                Owner.OnDisplayExpired(false);
                SimBtnAction();
                return GH_ObjectResponse.Release;
            }
            if (StopSimulationBtn.Contains(e.CanvasLocation) && StopSimulationBtnPressed)
            {
                StopSimulationBtnPressed = false;
                StopSimulationBtnHighlight = false;
                Owner.OnDisplayExpired(false);
                StopBtnAction();
                return GH_ObjectResponse.Release;
            }
            if (SettingsBtn.Contains(e.CanvasLocation) && SettingsBtnPressed)
            {
                SettingsBtnPressed = false;
                SettingsBtnHighlight = false;
                Owner.OnDisplayExpired(false);
                SettingsBtnAction();
                return GH_ObjectResponse.Release;
            }
            // A release off the pressed button clears its pressed state without its action
            if (ButtonOptionsPressedList.Contains(true) || RunSimulationBtnPressed || StopSimulationBtnPressed || SettingsBtnPressed)
            {
                // All pressed flags are cleared together, so whichever control was pressed is
                // reset, and Release ends the capture taken on mouse down.
                for (int i = 0; i < ButtonOptionsPressedList.Count; i++)
                    ButtonOptionsPressedList[i] = false;
                RunSimulationBtnPressed = StopSimulationBtnPressed = SettingsBtnPressed = false;
                Owner.OnDisplayExpired(false);
                return GH_ObjectResponse.Release;
            }
        }

        return base.RespondToMouseUp(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        GH_ObjectResponse mouseMoveResponse;
        //foreach option label box
        for (int i = 0; i < ButtonOptions.Count; i++)
        {
            // Options are checked in order, and the method returns at the first option under the
            // cursor or the first one that loses its highlight. In either case the control buttons
            // below are not examined during that move event.
            bool reactToMouse = Options[i].Contains(e.CanvasLocation);
            if (reactToMouse)
            {
                ButtonOptionsHighlightList[i] = true;
                Owner.OnDisplayExpired(false);
                sender.Cursor = Cursors.Hand;
                return GH_ObjectResponse.Capture;
            }
            if (ButtonOptionsHighlightList[i])
            {
                ButtonOptionsHighlightList[i] = false;
                Owner.OnDisplayExpired(false);
                // Leaving a control resets the cursor through the canvas cursor server and returns
                // Release, so other objects receive mouse moves again.
                Instances.CursorServer.ResetCursor(sender);
                return GH_ObjectResponse.Release;
            }
        }
        // The control buttons form a single else-if chain, so exactly one branch runs per move
        // event and at most one highlight flag changes.
        if (RunSimulationBtn.Contains(e.CanvasLocation))
        {
            RunSimulationBtnHighlight = true;
            Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            mouseMoveResponse = GH_ObjectResponse.Capture;
        }
        else if (RunSimulationBtnHighlight)
        {
            RunSimulationBtnHighlight = false;
            Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(sender);
            mouseMoveResponse = GH_ObjectResponse.Release;
        }
        else if (StopSimulationBtn.Contains(e.CanvasLocation))
        {
            StopSimulationBtnHighlight = true;
            Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            mouseMoveResponse = GH_ObjectResponse.Capture;
        }
        else if (StopSimulationBtnHighlight)
        {
            StopSimulationBtnHighlight = false;
            Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(sender);
            mouseMoveResponse = GH_ObjectResponse.Release;
        }
        else if (SettingsBtn.Contains(e.CanvasLocation))
        {
            SettingsBtnHighlight = true;
            Owner.OnDisplayExpired(false);
            sender.Cursor = Cursors.Hand;
            mouseMoveResponse = GH_ObjectResponse.Capture;
        }
        else if (SettingsBtnHighlight)
        {
            SettingsBtnHighlight = false;
            Owner.OnDisplayExpired(false);
            Instances.CursorServer.ResetCursor(sender);
            mouseMoveResponse = GH_ObjectResponse.Release;
        }
        else mouseMoveResponse = base.RespondToMouseMove(sender, e);

        return mouseMoveResponse;
    }

    /// <summary>
    /// Builds a path from quarter arcs of diameter 2 * radius at the corners, closed with
    /// CloseFigure. For a 20 by 20 button with radius 10 the arcs are 20 across, so the corners
    /// meet and the shape is a circle. With left true the height is cut to the diameter and the
    /// bottom becomes a straight line, which gives the thin top strip drawn over option buttons.
    /// </summary>
    private static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool left = false)
    {
        RectangleF vertices = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        int diameter = radius * 2;
        Size sizeRect = new Size(diameter, diameter);
        RectangleF arc = new RectangleF(vertices.Location, sizeRect);
        GraphicsPath path = new GraphicsPath();

        // The arc box was built from the original top-left location, so shortening the height here
        // only moves the bottom edge that the lower arcs or line use.
        if (left == true)
        {
            vertices.Height = diameter;
        }

        // With radius 0 the arcs would have zero size, so a plain rectangle path is returned
        // instead.
        if (radius == 0)
        {
            path.AddRectangle(vertices);
            return path;
        }

        // top left arc  
        path.AddArc(arc, 180, 90);

        // top right arc  
        arc.X = vertices.Right - diameter;
        // Each arc box is moved to the corner it draws and keeps its 2 * radius size; here it
        // shifts to the right edge minus the diameter.
        path.AddArc(arc, 270, 90);

        if (left == false)
        {
            // bottom right arc  
            arc.Y = vertices.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc 
            arc.X = vertices.Left;
            path.AddArc(arc, 90, 90);
        }
        else
        {
            // In the strip case the path ends with a straight bottom edge drawn from right to
            // left, and CloseFigure joins it back to the start of the top-left arc.
            path.AddLine(new PointF(vertices.X + vertices.Width, vertices.Y + vertices.Height), new PointF(vertices.X, vertices.Y + vertices.Height));
        }
        path.CloseFigure();
        return path;
    }
}
