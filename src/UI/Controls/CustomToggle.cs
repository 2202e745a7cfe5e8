/*
 * Draws a two-state switch: a rounded track filled with one of two colours, and a square knob that
 * sits at the left or right end depending on _ToggleState. Primary mouse clicks and confirm keys
 * flip the state through Toggle, which raises IsToggled with the new value and repaints. Press and
 * release are tracked separately, so the state changes only on a release that follows a matching
 * press in this control. Losing focus clears any pending press.
 */
using System;

using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace BellaNex.UI.Controls
{
    public class CustomToggle : Drawable
    {
        #region Fields
        /// <summary>
        /// Current on/off value, which OnPaint reads to pick the track colour and knob position.
        /// Writing it directly never raises IsToggled, and the display changes only on the next
        /// repaint.
        /// </summary>
        public bool _ToggleState;

        /// <summary>
        /// Raised by Toggle after the state flips, with the new state as the argument.
        /// </summary>
        public event EventHandler<bool> IsToggled;

        bool IsFocused = false;

        //Mouse Events
        bool MouseHover = false;

        /// <summary>
        /// Set by a confirm-key press and cleared on its release or on focus loss, so only a
        /// release that follows a press seen here calls Toggle.
        /// </summary>
        bool KeyPressed = false;

        /// <summary>
        /// Appearance settings read on every paint; assigning them does not repaint the control by
        /// itself.
        /// </summary>
        public Color _TrueColor, _FalseColor, _ToggleColor, _BorderColor;
        public float _NWCornerRadius, _NECornerRadius, _SECornerRadius, _SWCornerRadius;
        public float _BorderThickness, _Padding;

        #endregion

        #region Constructors
        /// <summary>
        /// Starts with square corners, no border and 2 units of padding, then applies the requested
        /// size and state before wiring input.
        /// </summary>
        public CustomToggle(int width, int height, bool toggleState)
        {
            _ToggleState = false;
            _TrueColor = AppTheme.Palette[1];
            _FalseColor = AppTheme.Palette[ConstantSource.a(14)];
            _ToggleColor = Colors.White;
            _BorderColor = Colors.Black;

            _NWCornerRadius = _NECornerRadius = _SECornerRadius = _SWCornerRadius = 0;
            _BorderThickness = 0;
            _Padding = 2;


            _ToggleState = toggleState;
            this.Size = new Size(width, height);
            InitializeToggle();
        }
        /// <summary>
        /// Uses the same defaults as the other constructor, except that all four corners take
        /// cornerRadius for both the track and the knob.
        /// </summary>
        public CustomToggle(int width, int height, float cornerRadius, bool toggleState)
        {
            _ToggleState = false;
            _TrueColor = AppTheme.Palette[1];
            _FalseColor = AppTheme.Palette[ConstantSource.a(14)];
            _ToggleColor = Colors.White;
            _BorderColor = Colors.Black;

            _NWCornerRadius = _NECornerRadius = _SECornerRadius = _SWCornerRadius = 0;
            _BorderThickness = 0;
            _Padding = 2;

            _NWCornerRadius = cornerRadius;
            _NECornerRadius = cornerRadius;
            _SWCornerRadius = cornerRadius;
            _SECornerRadius = cornerRadius;


            _ToggleState = toggleState;
            this.Size = new Size(width, height);
            InitializeToggle();
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Hooks up the mouse, focus and keyboard handlers and makes the control focusable so the
        /// keyboard path can be reached.
        /// </summary>
        private void InitializeToggle()
        {
            this.Cursor = Cursors.Pointer;

            MouseLeave += MouveLeave;

            GotFocus += GottenFocus;
            LostFocus += LostTheFocus;

            //Mouse Input
            MouseDown += MouseIsDown;
            MouseUp += MouseIsUp;


            //Keyboard Input
            KeyDown += (o, s) =>
            {
                if (CustomControls.IsConfirmKey(s))
                {
                    // Only the first KeyDown of a held key redraws; auto-repeat events find the
                    // flag already set and skip the redraw.
                    if (KeyPressed == false)
                    {
                        KeyPressed = true;
                        Invalidate();
                    }

                    // Confirm keys are marked handled even on repeats, so they are not processed
                    // further.
                    s.Handled = true;
                }
            };
            KeyUp += (o, s) =>
            {
                if (CustomControls.IsConfirmKey(s))
                {
                    // A release with no recorded press, such as a key that went down before focus
                    // arrived, only redraws.
                    if (KeyPressed == true)
                    {
                        KeyPressed = false;
                        Toggle();
                    }
                    else Invalidate();

                    s.Handled = true;
                }
            };
            CanFocus = true;
        }
        #endregion

        #region Paint
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            Graphics _graphics = e.Graphics;

            _graphics.AntiAlias = true;

            // Colour of the background. (Switch logic)
            Color _color = _ToggleState == true ? _TrueColor : _FalseColor;

            using (GraphicsPath _backgroundBorderPath = new GraphicsPath())
            {
                GraphicsPathExtensions.AddRoundedRectangle(
                    _backgroundBorderPath,
                    Width - _BorderThickness,
                    Height - _BorderThickness,
                    _NWCornerRadius,
                    _NECornerRadius,
                    _SECornerRadius,
                    _SWCornerRadius,
                    (float)2,
                    (float)2
                );
                _graphics.FillPath(_color, _backgroundBorderPath);
            }

            using (GraphicsPath _togglePath = new GraphicsPath())
            {
                _graphics.AntiAlias = true;
                
                float _width = this.Width;
                float _height = this.Height;
                // Knob x offset. With width 50, height 24 and padding 2, the knob is 22 wide. When
                // on, it sits at 50 - 22 - 2 = 26 and ends 2 units from the right edge; when off,
                // it sits at 2.
                float _padding = _ToggleState == true ? _width - (_height - 1 * _Padding) - _Padding : _Padding;

                // Both size arguments are height minus padding, so the knob is square.
                GraphicsPathExtensions.AddRoundedRectangle(
                        _togglePath,
                        _height - 1 * _Padding,
                        _height - 1 * _Padding,
                        _NWCornerRadius,
                        _NECornerRadius,
                        _SECornerRadius,
                        _SWCornerRadius,
                        _padding,
                        _Padding
                    );

                _graphics.FillPath(_ToggleColor, _togglePath);
            }
        }
        #endregion

        #region Toggle
        private void Toggle()
        {
            _ToggleState = !_ToggleState;

            // The delegate is read once into a local, so the null check and the call see the same
            // handler list.
            EventHandler<bool> handler = IsToggled;
            if (handler != null)
                handler(this, _ToggleState);

            Invalidate();
        }
        #endregion

        #region Mouse and Keyboard Inputs
        /// <summary>
        /// Disarms a pending click; a release after this repaints without toggling.
        /// </summary>
        private void MouveLeave(object? sender, MouseEventArgs e)
        {
            MouseHover = false;
            Invalidate();
        }

        private void MouseIsDown(object? sender, MouseEventArgs e)
        {
            // Only the primary button arms a click, and it also takes focus so keyboard toggling
            // works afterwards.
            if (e.Buttons == MouseButtons.Primary)
            {
                Focus();
                MouseHover = true;
                Invalidate();
                e.Handled = true;
            }
        }

        private void MouseIsUp(object? sender, MouseEventArgs e)
        {
            bool wasPressed = MouseHover;
            // A toggle needs both the armed press and a primary-button release; otherwise the
            // control just repaints.
            bool tempMouse = (wasPressed == true) && (e.Buttons == MouseButtons.Primary);

            if (wasPressed)
            {
                MouseHover = false;
                e.Handled = true;
            }

            if (tempMouse)
            {
                this.Toggle();
            }
            else
            {
                Invalidate();
            }
        }

        private void GottenFocus(object? sender, EventArgs e)
        {
            IsFocused = true;
            Invalidate();
        }

        private void LostTheFocus(object? sender, EventArgs e)
        {
            // Clearing both press flags means a key or button released after focus moves away does
            // not toggle.
            KeyPressed = false;
            IsFocused = false;
            MouseHover = false;
            Invalidate();
        }
        #endregion
    }
}
