/*
 * Draws a two-state switch: a rounded track coloured by the current state and a square knob that
 * sits at one end or the other. Each constructor attaches a mouse handler that flips the state,
 * raises IsToggled with the new value and repaints. OnPaint then reads the state to pick the track
 * colour and the knob position.
 */
using Eto.Forms;
using Eto.Drawing;
using System;

namespace BellaNex.UIUX
{
    public class CustomToggle : Drawable
    {
        public bool _ToggleState = false;
        /// <summary>
        /// Raised after each primary-button press, with the state already flipped; it is not raised
        /// when _ToggleState is set directly or by a constructor.
        /// </summary>
        public event EventHandler<bool> IsToggled;
        public Color _TrueColor = BellaNex.UserInterface.Melvofen_ColorPalette.AppPalette[1];
        public Color _FalseColor = BellaNex.UserInterface.Melvofen_ColorPalette.AppPalette[14];
        public Color _ToggleColor = Colors.White;
        public float _NWCornerRadius = (float)2;
        public float _NECornerRadius = (float)2;
        public float _SECornerRadius = (float)2;
        public float _SWCornerRadius = (float)2;
        public float _BorderThickness = (float)2;
        public float _Padding = (float)1;
        public CustomToggle(int width, int height, bool toggleState)
        { // Constructors do not need an explicit return type. (They don't have one)
            Size = new Size(width, height);
            _ToggleState = toggleState;
            MouseToggle();
        }

        public CustomToggle(int width, int height, float cornerRadius, bool toggleState)
        {
            Size = new Size(width, height);
            _NWCornerRadius = cornerRadius;
            _NECornerRadius = cornerRadius;
            _SECornerRadius = cornerRadius;
            _SWCornerRadius = cornerRadius;
            _ToggleState = toggleState;
            MouseToggle();
        }

        /// <summary>
        /// Called once from each constructor, so each instance gets one click handler and the
        /// pointer cursor.
        /// </summary>
        private void MouseToggle()
        {
            MouseDown += (_, e) =>
            {
                // Only a press reported as exactly the primary button flips the state; any other
                // press leaves the state unchanged and raises no event.
                if (e.Buttons != MouseButtons.Primary)
                {
                    return;
                }
                _ToggleState = !_ToggleState;
                IsToggled?.Invoke(this, _ToggleState);
                // Invalidate makes OnPaint run again, so the colour and the knob follow the new
                // state.
                Invalidate();
            };
            Cursor = Cursors.Pointer;
        }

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
                // With width 40, height 20 and _Padding 1, the knob side is 19 and this value is
                // 40 - 19 - 1 = 20 when on and 1 when off, leaving one padding between the knob
                // and either end.
                float _padding = _ToggleState == true ? _width - (_height - 1 * _Padding) - _Padding : _Padding;

                // The knob reuses the track's corner radii, and only the height and _Padding set
                // its size; _BorderThickness does not.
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
    }
}
