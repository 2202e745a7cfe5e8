/*
 * Draws a fixed-size panel as a filled rounded rectangle whose four corner radii can differ. The
 * constructor sets the size and radii, and OnPaint rebuilds the path from the public fields on
 * every repaint.
 */
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace BellaNex.UIUX
{
    public class CustomPanel : Drawable
    {
        public float _NWCornerRadius = (float)2;
        public float _NECornerRadius = (float)2;
        public float _SECornerRadius = (float)2;
        public float _SWCornerRadius = (float)2;
        public float _BorderThickness = (float)2;
        public Color _BackgroundColor = Colors.White;
        public Color _BorderColor = Colors.Black;

        /// <summary>
        /// Because cornerRadius defaults to 0, calling with only width and height sets all four
        /// radii to 0, giving square corners rather than the field defaults of 2.
        /// </summary>
        public CustomPanel(int width, int height, float cornerRadius = 0f)
        {
            bool _adjusted;
            Size = new Size(width, height);
            _adjusted = cornerRadius == (float)2 ? false : true;
            if (!_adjusted)
            {
                return;
            } // If corner radius is 2, return. The corners already have that radius.
            _NWCornerRadius = cornerRadius;
            _NECornerRadius = cornerRadius;
            _SECornerRadius = cornerRadius;
            _SWCornerRadius = cornerRadius;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics _graphics = e.Graphics;
            using GraphicsPath _backgroundBorderPath = new GraphicsPath();
            // The path is shrunk by the border thickness, so a 100 by 40 panel with thickness 2
            // gets a 98 by 38 path.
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
            _graphics.FillPath(_BackgroundColor, _backgroundBorderPath);
            // With the default thickness of 2 this is false, so only the fill is painted.
            bool _shouldDraw = _BorderThickness > (float)2;
            if (_shouldDraw)
            {
                _graphics.DrawPath(Colors.Black, _backgroundBorderPath);
            } // If border thickness is greater than 2, draw a thin, black border.
        } // Draw the panel with a rounded border.
    }
}
