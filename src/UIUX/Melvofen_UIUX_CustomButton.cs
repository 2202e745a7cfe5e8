/*
 * A clickable Eto drawable that paints its own rounded, optionally bordered background with text,
 * an icon, or an icon followed by text. The mouse handlers set two private flags, hover and
 * pressed, and call Invalidate, so OnPaint redraws with the background color and icon those flags
 * select. Releasing the mouse raises Click. The text and size-only constructors derive the hover
 * and pressed colors from the background in UpdateColors, while the icon constructor makes both
 * transparent. Public fields changed after construction show on the next repaint, but a new
 * _BackgroundColor does not refresh the derived colors, since UpdateColors runs only from
 * constructors.
 */
using System;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Eto.Forms;
using Eto.Drawing;

using BellaNex.CustomObjectClasses;
using BellaNex.Helpers.Network;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.IO.Pipes;

using BellaNex;

using BellaNex.DefaultParameters;

namespace BellaNex.UIUX
{
    public class CustomButton : Drawable
    {
        private bool _HoverState;
        private bool _ClickedState;
        /// <summary>
        /// When true, OnPaint draws a 2-unit border whatever _BorderThickness holds.
        /// </summary>
        public bool _Selected = false;
        public event EventHandler Click;
        public string _Text;
        /// <summary>
        /// OnPaint picks one of these three icons by state: pressed first, then hover, then base.
        /// If the chosen one is null, the button lays out as text only for that state.
        /// </summary>
        public Image _BaseIcon;
        public Image _HoverIcon;
        public Image _ClickedIcon;
        /// <summary>
        /// The four radii are passed per corner to AddRoundedRectangle, in north-west, north-east,
        /// south-east, south-west order.
        /// </summary>
        public float _NWCornerRadius = 0.0f;
        public float _NECornerRadius = 0.0f;
        public float _SECornerRadius = 0.0f;
        public float _SWCornerRadius = 0.0f;
        public float _BorderThickness = 0.0f;
        public Font _Font = new Font(SystemFonts.Default().FamilyName,((float)11.62));
        public Color _BackgroundColor = CustomObjectClasses.MyColors.Stright_Jacket;
        public Color _TextColor = CustomObjectClasses.MyColors.White_Chocolate;
        public Color _BorderColor = Colors.Black;
        private Color _HoverColor;
        private Color _ClickColor;

        public CustomButton(int width, int height)
        {
            this.Size = new Size(width, height);
            this.UpdateColors();
            this.InitializeEvents();
        }

        public CustomButton(int width, int height, string text, float cornerRadius = 0.0f)
        {
            this.Size = new Size(width, height);
            this._Text = text;
            this.InitializeEvents();

            // All four radii already default to zero, so a zero argument just keeps square
            // corners.
            if (cornerRadius != 0.0f)
            {
                this._NWCornerRadius = cornerRadius;
                this._NECornerRadius = cornerRadius;
                this._SECornerRadius = cornerRadius;
                this._SWCornerRadius = cornerRadius;
            }

            // This runs after the text is set so the derived colors come from the default
            // _BackgroundColor.
            this.UpdateColors();
        }

        public CustomButton(int width, int height, Image icon, Image clickedIcon, Image hoverIcon, float cornerRadius = 0.0f)
        {
            this.Size = new Size(width, height);
            this._BaseIcon = icon;
            this._ClickedIcon = clickedIcon;
            this._HoverIcon = hoverIcon;
            this.InitializeEvents();

            if (cornerRadius != 0.0f)
            {
                this._NWCornerRadius = cornerRadius;
                this._NECornerRadius = cornerRadius;
                this._SECornerRadius = cornerRadius;
                this._SWCornerRadius = cornerRadius;
            }

            // Icon buttons get transparent hover and pressed fills, so only the icon swap shows
            // the state. No transparent fill is painted, so when not idle the rounded background
            // is not drawn.
            this._HoverColor = Colors.Transparent;
            this._ClickColor = Colors.Transparent;
        }

        private void InitializeEvents()
        {
            this.MouseEnter += MouseEnterHandler;
            this.MouseLeave += MouseLeaveHandler;
            this.MouseDown += MouseDownHandler;
            this.MouseUp += MouseUpHandler;
        }

        // Draw button
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics graphics = e.Graphics;

            // Background Color
            Color backgroundColor = this._ClickedState ? this._ClickColor : this._HoverState ? this._HoverColor : this._BackgroundColor;

            // Button icon Image
            Image buttonIcon = this._ClickedState ? this._ClickedIcon : this._HoverState ? this._HoverIcon : this._BaseIcon;

            // Button Thickness
            float thickness = this._Selected ? 2.0f : this._BorderThickness;

            // Rectangle and Background
            using (GraphicsPath path = new GraphicsPath())
            {
                // The path is shrunk by the effective border thickness. For example, a 100x30
                // selected button gets a 98x28 path.
                path.AddRoundedRectangle(this.Width- thickness, this.Height- thickness, this._NWCornerRadius,this._NECornerRadius,this._SECornerRadius,this._SWCornerRadius);

                // No outline is stroked at zero thickness, which is the default unless _Selected
                // is set.
                bool bor = thickness > 0;
                graphics.FillPath(backgroundColor,path);

                // Outline
                if (bor)
                {
                    // Pen color for drawing border
                    Pen pen = new Pen(this._BorderColor, thickness);

                    // Draw border
                    graphics.DrawPath(pen, path);
                }
            }

            // Calculate the required size for the text
            SizeF textSize = new SizeF((float)Math.Ceiling(CustomControls.MeasureTextWidth(graphics, this._Text, this._Font)) + 3, (float)Math.Ceiling(CustomControls.MeasureTextHeight(graphics, this._Text, this._Font)) + 3);

             // Three layouts follow: icon alone, text alone, or icon with text beside it.
             if (string.IsNullOrEmpty(this._Text) && buttonIcon != null)
            {
                // The icon sits at a quarter of the leftover space, not half. A 16-wide icon in a
                // 40-wide button lands at x=6 rather than the centred x=12.
                graphics.DrawImage(buttonIcon,(this.Width - buttonIcon.Width) / 4, (this.Height - buttonIcon.Height) / 4);
            }

            else if (buttonIcon == null)
            {
                if (string.IsNullOrEmpty(this._Text) == false)
                {
                    // Centring uses the measured size padded by 3 and rounded up, not the raw text
                    // extent.
                    graphics.DrawText(this._Font, this._TextColor, (this.Width - textSize.Width) / 2, (this.Height - textSize.Height) / 2, this._Text);
                }

            }
            else
            {
                // This is the horizontal gap between icon and text, currently none.
                float offsetX = 0;

                // Calculate the required size for the text and image
                SizeF textAndImageSize = new SizeF(textSize.Width + buttonIcon.Width + offsetX,
                                                    textSize.Height);

                // The icon and text are centred as one block, with the text starting right after
                // the icon. For width 120, text 60 and icon 20, the block is 80 wide, so the icon
                // is at x=20 and the text at x=40.
                graphics.DrawText(this._Font, this._TextColor, (this.Width - textAndImageSize.Width) / 2 + buttonIcon.Width + offsetX, (this.Height - textSize.Height) / 2, this._Text);
                // The vertical position uses the same quarter-offset rule as the icon-only case,
                // truncated to an int.
                graphics.DrawImage(buttonIcon,(this.Width - textAndImageSize.Width) / 2,(int)((this.Height - buttonIcon.Height) / 4));
            }
        }
        
        // Mouse Events
        private void MouseEnterHandler(object sender, MouseEventArgs e)
        {
            this._HoverState = true;
            this.Cursor = Cursors.Pointer;
            this.Invalidate();
        }

        private void MouseLeaveHandler(object sender, MouseEventArgs e)
        {
            // Leaving also clears the pressed state, so a press dragged off the button does not
            // keep the pressed look.
            this._ClickedState = false;
            this._HoverState = false;
            this.Cursor = Cursors.Default;
            this.Invalidate();
        }

        private void MouseDownHandler(object sender, MouseEventArgs e)
        {            
            this._ClickedState = true;
            this.Invalidate();
        }

        private void MouseUpHandler(object sender, MouseEventArgs e)
        {
            this._ClickedState = false;
            this.Invalidate();
            // Click is raised on each mouse-up the control receives, after the pressed look is
            // cleared and a repaint is requested.
            Click?.Invoke(this, EventArgs.Empty);
        }
      
        // Color manipulation
        private void UpdateColors()
        {
            // Calculate hover and click colors based on the background color
            this._HoverColor = CustomObjectClasses.MyColors.Lighten(this._BackgroundColor, 0.15f);
            // The pressed color comes from darkening the background toward black by 0.15, and the
            // hover color from lightening it by the same amount.
            this._ClickColor = CustomObjectClasses.MyColors.Darken(this._BackgroundColor, Colors.Black, 0.15f);
        }
    }
}
