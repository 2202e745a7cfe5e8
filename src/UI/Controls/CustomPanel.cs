using Eto.Drawing;
using Eto.Forms;
using System;

namespace BellaNex.UI.Controls
{
    public class CustomPanel : Drawable
    {
        #region "define values"
        /// <summary>
        /// These fields are read on each paint, and nothing in this class repaints when they
        /// change.
        /// </summary>
        public float _NWCornerRadius = 0f;
        public float _NECornerRadius = 0f;
        public float _SECornerRadius = 0f;
        public float _SWCornerRadius = 0f;
        public float _BorderThickness =  0f;
        public Color _BackgroundColor = Colors.White;
        public Color _BorderColor = Colors.Black;
        #endregion

        #region "constructor"
        public CustomPanel(int width, int height, float cornerRadius = 0f)
        {
            this.Size = new Size(width, height);
            bool cornerRadiusIsZero = cornerRadius == 0f;
            // A zero radius leaves every corner at its default of 0. A negative radius is stored
            // as given and floored to 0 when painting.
            if(cornerRadiusIsZero) { return; }
            _NWCornerRadius = cornerRadius;
            _SWCornerRadius = cornerRadius;
            _SECornerRadius = cornerRadius;
            _NECornerRadius = cornerRadius;
        }
        #endregion "constructor"

        #region "methods override"
        /// <summary>
        /// Border thickness is clamped to between 0 and half the smaller side, e.g. 8 on a 10x40
        /// panel becomes 5. The path is offset and each corner radius reduced by half the
        /// thickness, floored at 0, e.g. radius 10 with thickness 4 gives radius 8 at offset 2. A
        /// thickness of 0 or less fills the background only.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // ! component check
            base.OnPaint(e);
            // ! graphics
            var g = e.Graphics;

            // ! rendering optimizations
            g.AntiAlias = true;

            // ! clamp border thickness according to the component size
            var borderThickness = Math.Max(0f, Math.Min(_BorderThickness, Math.Min(Width, Height) / 2f));
            // ! define the border radius as border thickness divided by two (to avoid the interior corner radius change)
            var br = borderThickness / 2f;

            // ! private instance of the graphic path to draw rounded rectangles
            using (var gp = new GraphicsPath())
            {
                // ! create a rounded rectangle path
                gp.AddRoundedRectangle(
                    Width - borderThickness, 
                    Height - borderThickness,
                    Math.Max(0f, _NWCornerRadius - br),
                    Math.Max(0f, _NECornerRadius - br),
                    Math.Max(0f, _SECornerRadius - br),
                    Math.Max(0f, _SWCornerRadius - br),
                    br,
                    br
                );

                // ! fill the background
                g.FillPath(_BackgroundColor, gp);

                // ! check border thickness
                bool borderThicknessIsPositive = borderThickness > 0f;
                // ! if border thickness is not positive return
                if (!borderThicknessIsPositive) { return; }

                // ! private instance of the graphic pen to draw the border
                using (var p = new Pen(_BorderColor, borderThickness))
                {
                    // ! draw the border path
                    g.DrawPath(p, gp);
                }
            }
        }
        #endregion
    }
}
