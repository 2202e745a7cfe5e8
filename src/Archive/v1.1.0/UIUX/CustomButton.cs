/*
 * A clickable Eto Drawable that paints its own rounded background, optional border and a centred
 * icon and/or text, changing its fill and icon as the mouse hovers or presses. The mouse handlers
 * set two private flags and call Invalidate, and OnPaint reads those flags to choose what to draw.
 * Releasing the mouse raises this class's own Click event, and leaving the control clears both
 * flags. Public fields can be changed after construction and take effect on the next paint.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices.ComTypes;

namespace BellaNex.Archive.v1._1._0.UIUX
{
    public class CustomButton : Drawable
    {
        private bool _Hovered = false;
        private bool _Clicked = false;

        /// <summary>
        /// When true, OnPaint draws a border 2 units thick in place of _BorderThickness.
        /// </summary>
        public bool _Selected = false;

        /// <summary>
        /// Hides the inherited Click and is raised only from OnMouseUp.
        /// </summary>
        public new event EventHandler Click;

        public string _Text;
        public Image _BaseIcon;
        public Image _HoverIcon;
        public Image _ClickedIcon;

        /// <summary>
        /// Passed to AddRoundedRectangle in NW, NE, SE, SW order.
        /// </summary>
        public float _NWCornerRadius = 0f;
        public float _NECornerRadius = 0f;
        public float _SECornerRadius = 0f;
        public float _SWCornerRadius = 0f;

        public float _BorderThickness = 0f;

        public Font _Font = UiTheme.BoldBodyFont;

        public Color _BackgroundColor = UiTheme.DarkGrayColor;
        public Color _TextColor = UiTheme.WhiteColor;
        public Color _BorderColor = Colors.Black;

        /// <summary>
        /// Set once in a constructor, so a later change to _BackgroundColor does not change the
        /// hover or pressed fills.
        /// </summary>
        private Color _HoverColor;
        private Color _ClickedColor;

        public CustomButton(int width, int height)
        {
            Size = new Size(width, height);

            _HoverColor = UiTheme.FadeColor(UiTheme.DarkGrayColor, 0.075f);
            _ClickedColor = UiTheme.BlendColors(UiTheme.DarkGrayColor, Colors.Black, 0.075f);

            SetupEventHandlers();
        }

        public CustomButton(int width, int height, string text, float cornerRadius = 0f)
        {
            Size = new Size(width, height);
            _Text = text;

            // A zero radius skips this block, which leaves the field defaults of zero, so the
            // result is the same.
            if (cornerRadius != 0f)
            {
                _NWCornerRadius = cornerRadius; 
                _NECornerRadius = cornerRadius;
                _SECornerRadius = cornerRadius;
                _SWCornerRadius = cornerRadius;
            }

            _HoverColor = UiTheme.FadeColor(_BackgroundColor, 0.075f);
            _ClickedColor = UiTheme.BlendColors(_BackgroundColor, Colors.Black, 0.075f);

            SetupEventHandlers();
        }

        public CustomButton(int width, int height, Image icon, Image clickedIcon, Image hoverIcon, float cornerRadius = 0f)
        {
            Size = new Size(width, height);

            _BaseIcon = icon;
            _HoverIcon = hoverIcon;
            _ClickedIcon = clickedIcon;

            if (cornerRadius != 0f)
            {
                _NWCornerRadius = cornerRadius;
                _NECornerRadius = cornerRadius;
                _SECornerRadius = cornerRadius;
                _SWCornerRadius = cornerRadius;
            }

            // With transparent hover and pressed fills, the background is not visible while
            // hovered or pressed, and swapping icons is the only feedback.
            _HoverColor = Colors.Transparent;
            _ClickedColor = Colors.Transparent;

            SetupEventHandlers();
        }

        private void SetupEventHandlers()
        {
            MouseEnter += OnMouseEnter;
            MouseUp += OnMouseUp;
            MouseDown += OnMouseDown;
            MouseLeave += OnMouseLeave;
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            base.OnPaint(e);
            Graphics graphics = e.Graphics;

            
            //Assign button fill color
            var fillColor = _Clicked ? _ClickedColor : _Hovered ? _HoverColor : _BackgroundColor;
            // Pressed takes priority over hovered. If the chosen state's icon is null, only the
            // text is drawn, or nothing if there is no text.
            var buttonIcon = _Clicked ? _ClickedIcon : _Hovered ? _HoverIcon : _BaseIcon;

            float borderThickness = _Selected ? 2f : _BorderThickness;

            using (var path = new GraphicsPath())
            {
                // The path is shrunk by the border thickness: a 100x40 button with a 2-unit border
                // gets a 98x38 path.
                path.AddRoundedRectangle(Width - borderThickness, Height - borderThickness, _NWCornerRadius, _NECornerRadius, _SECornerRadius, _SWCornerRadius);
                graphics.FillPath(fillColor, path);

                if (borderThickness > 0)
                {
                    var pen = new Pen(_BorderColor, borderThickness);
                    graphics.DrawPath(pen, path);
                }
            }

            // Measurements are rounded up and padded by 3, so a measured width of 41.2 becomes 45.
            float textWidth = (float)Math.Ceiling(CustomControls.MeasureTextWidth(graphics, _Text, _Font)) + 3f;
            float textHeight = (float)Math.Ceiling(CustomControls.MeasureTextHeight(graphics, _Text, _Font)) + 3f;

            float iconGap = 4f;

            if (!String.IsNullOrEmpty(_Text) && buttonIcon != null)
            {
                // The icon, gap and text are centred as one block. For example, with Width 120,
                // text 45 and icon 16, the block is 65 wide, so the icon starts at 27.5 and the
                // text at 47.5.
                float buttonWidth = textWidth + buttonIcon.Width + iconGap;
                

                // Height and icon height are both ints, so the vertical offset uses integer
                // division and an odd difference rounds down.
                graphics.DrawImage(buttonIcon, (Width - buttonWidth) / 2, (float)((Height - buttonIcon.Height) / 2));
                graphics.DrawText(_Font, _TextColor, (Width - buttonWidth) / 2 + buttonIcon.Width + iconGap, (Height - textHeight) / 2, _Text);
            } else if(buttonIcon != null)
            {
                graphics.DrawImage(buttonIcon, (float)((Width - buttonIcon.Width) / 2), (float)((Height - buttonIcon.Height) / 2));
            } else if(!String.IsNullOrEmpty(_Text))
            {
                graphics.DrawText(_Font, _TextColor, (Width - textWidth) / 2, (Height - textHeight) / 2, _Text);
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _Hovered = true;
            Invalidate();
            Cursor = Cursors.Pointer;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _Hovered = false;
            Cursor = Cursors.Default;
            Invalidate();
            // Clearing the pressed flag here stops the pressed look from staying after the pointer
            // leaves mid-press.
            _Clicked = false;
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            _Clicked = true;
            Invalidate();
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            _Clicked = false;
            Invalidate();
            // Copying to a local before the null check means an unsubscribe between the check and
            // the call cannot cause a null invocation.
            EventHandler handler = Click;

            if (handler == null) { return; }   

            handler(this, EventArgs.Empty);
        }
    }
}
