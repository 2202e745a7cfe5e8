/*
 * Two custom-drawn Eto controls: a panel that fills a rounded rectangle with an optional outline,
 * and a toggle switch that paints a state-colored background with a square knob on top. The toggle
 * flips its boolean on a primary mouse press, raises IsToggled with the new value, and then
 * repaints itself. Both keep their look in public fields, so assigning a field triggers nothing;
 * the caller must invalidate afterwards, as the summary example does.
 */
using System;
using Eto.Drawing;
using Eto.Forms;


namespace BellaNex.Archive.v1._1._0.UIUX
{
    /// <summary>
    /// A UIUX panel that can be displayed in an EtoGrasshopperDialogue
    /// UIUX.CustomPanel panel = new UIUX.CustomPanel(200, 200, 10);
    /// UIUX.CustomToggle toggle = new UIUX.CustomToggle(20, 10, 5, true);
    /// table.Rows.Add(new TableRow(new TableCell(panel, true), new TableCell(toggle, true)));
    /// 
    /// bool x = toggle._ToggleState;
    /// panel._BackgroundColor = x ? Colors.Black : Colors.White;
    /// _window._WindowStructure.Invalidate();
    /// </summary>
    public class CustomPanel : Drawable
    {
        #region FIELDS
        /// <summary>
        /// Radii go to AddRoundedRectangle in NW, NE, SE, SW order and default to zero.
        /// </summary>
        public float _NWCornerRadius = 0;
        public float _NECornerRadius = 0;
        public float _SECornerRadius = 0;
        public float _SWCornerRadius = 0;
        /// <summary>
        /// Thickness reaches the drawing only by shrinking the shape and by gating the outline;
        /// DrawPath is never given this value.
        /// </summary>
        public float _BorderThickness = 0;
        public Color _BackgroundColor = Colors.White;
        public Color _BorderColor = Colors.Black;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// A cornerRadius of exactly zero leaves the four radii at their zero defaults, while any
        /// other value, negative included, is copied to all four.
        /// </summary>
        public CustomPanel(int width, int height, float cornerRadius = 0)
        {
            // permanent fixtures
            bool isCornerRadiusEmpty = cornerRadius == 0 ? true : false;
            
            // apply changes
            this.Size = new Size(width, height);
            if (!isCornerRadiusEmpty)
            {
                _NECornerRadius = cornerRadius;
                _NWCornerRadius = cornerRadius;
                _SECornerRadius = cornerRadius;
                _SWCornerRadius = cornerRadius;
            }
        }
        #endregion

        #region EVENT REACTORS
        /// <summary>
        /// Base painting runs first; a fresh path is then built, filled and optionally outlined on
        /// every paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // run EVENT regardless of circumstance
            base.OnPaint(e);

            // unpack graphics
            Graphics graphics = e.Graphics;

            // draw rounded rectangle
            using (var path = new GraphicsPath())
            {
                // The full thickness is subtracted from each dimension: a 200x200 panel with
                // thickness 2 gives a 198x198 shape.
                path.AddRoundedRectangle(this.Width - _BorderThickness, this.Height - _BorderThickness, _NWCornerRadius, _NECornerRadius, _SECornerRadius, _SWCornerRadius);

                graphics.FillPath(_BackgroundColor, path);

                // Zero or negative thickness means fill only.
                bool hasBorders = _BorderThickness > 0;
                if (hasBorders) { graphics.DrawPath(_BorderColor, path); }
            }
        }
        #endregion
    }

    /// <summary>
    /// A UIUX toggle that can be displayed in an EtoGrasshopperDialogue
    /// UIUX.CustomPanel panel = new UIUX.CustomPanel(200, 200, 10);
    /// UIUX.CustomToggle toggle = new UIUX.CustomToggle(20, 10, 5, true);
    /// table.Rows.Add(new TableRow(new TableCell(panel, true), new TableCell(toggle, true)));
    /// 
    /// bool x = toggle._ToggleState;
    /// panel._BackgroundColor = x ? Colors.Black : Colors.White;
    /// _window._WindowStructure.Invalidate();
    /// </summary>
    public class CustomToggle : Drawable
    {
        #region FIELDS
        /// <summary>
        /// Clicks flip this field, but assigning it directly raises no event and does not repaint.
        /// </summary>
        public bool _ToggleState = false;

        /// <summary>
        /// The palette is read once per instance by these initializers, so later palette changes
        /// don't reach an existing toggle.
        /// </summary>
        public Color _TrueColor = UiTheme.ColorPalette[1];
        public Color _FalseColor = UiTheme.ColorPalette[14];
        public Color _ToggleColor = Colors.White;

        public float _NWCornerRadius = 0;
        public float _NECornerRadius = 0;
        public float _SECornerRadius = 0;
        public float _SWCornerRadius = 0;

        public float _BorderThickness = 0;
        /// <summary>
        /// Inset in pixels around the knob; the knob's side length is height minus twice this
        /// value.
        /// </summary>
        public float _Padding = 2;

        // EVENTS
        public event EventHandler<bool> IsToggled;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Radii stay zero here, so the background and knob get zero corner radii.
        /// </summary>
        public CustomToggle(int width, int height, bool toggleState)
        {
            // Both constructors call this first so each toggle gets its cursor and click handler.
            InterfaceFunctions();
            this.Size = new Size(width, height);
            this._ToggleState = toggleState;
        }
        /// <summary>
        /// One radius is shared by all four corners of both the background and the knob.
        /// </summary>
        public CustomToggle(int width, int height, float cornerRadius, bool toggleState)
        {
            InterfaceFunctions();
            this.Size = new Size(width, height);

            this._NECornerRadius = cornerRadius;
            this._NWCornerRadius = cornerRadius;
            this._SECornerRadius = cornerRadius;
            this._SWCornerRadius = cornerRadius;

            this._ToggleState = toggleState;
        }
        #endregion

        #region INTERFACE FUNCTIONALITY
        private void InterfaceFunctions()
        {
            // bind
            Cursor = Cursors.Pointer;
            // Hooking MouseDown means the state changes on press, not on release.
            MouseDown += OnControlClicked;
        }
        private void OnControlClicked(object sender, MouseEventArgs e)
        {
            // only light up via left click
            bool leftClickedControl = e.Buttons == MouseButtons.Primary;
            // Presses of any other button leave the state and display untouched.
            if (leftClickedControl)
            {
                // mutate
                this._ToggleState = !this._ToggleState;

                // broadcast
                EventHandler<bool> toggled = IsToggled;
                // The delegate is copied to a local first so a handler removed after the null
                // check can't leave a null to invoke; handlers receive the flipped value before
                // the repaint is requested.
                if (toggled is not null) { toggled(this, this._ToggleState); }

                // apply
                Invalidate();
            }
        }
        #endregion

        #region EVENT REACTORS
        /// <summary>
        /// The background is filled before the knob so the knob fill lands on top of it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // run EVENT regardless of circumstance
            base.OnPaint(e);

            // unpack graphics
            Graphics graphics = e.Graphics;

            // background
            using (var backgroundPath = new GraphicsPath())
            {
                graphics.AntiAlias = true;
                Color color = this._ToggleState ? this._TrueColor : this._FalseColor;
                backgroundPath.AddRoundedRectangle
                (
                    this.Width - _BorderThickness,
                    this.Height - _BorderThickness,
                    _NWCornerRadius,
                    _NECornerRadius,
                    _SECornerRadius,
                    _SWCornerRadius
                );
                graphics.FillPath(color, backgroundPath);
            }

            // toggle
            using (var togglePath = new GraphicsPath())
            {
                graphics.AntiAlias = true;
                float width = this.Width;
                float height = this.Height;
                float padding = this._Padding;
                // With height 10 and padding 2 the knob is 6 by 6.
                float circleDiameter = height - ((float)2.0 * padding);
                // For width 20: on gives x = 20 - 6 - 2 = 12, off gives x = 2, keeping the knob
                // one padding from the right or left edge.
                float x = this._ToggleState ? width - circleDiameter - padding : padding;
                float y = padding;
                // Unlike the background, the knob call passes x and y to position it.
                togglePath.AddRoundedRectangle
                (
                    circleDiameter,
                    circleDiameter,
                    _NWCornerRadius,
                    _NECornerRadius,
                    _SECornerRadius,
                    _SWCornerRadius,
                    x,
                    y
                );
                // The knob color stays the same in both states; only its position and the
                // background color change.
                graphics.FillPath(this._ToggleColor, togglePath);
            }
        }
        #endregion
    }
}
