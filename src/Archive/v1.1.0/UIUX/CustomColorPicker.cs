/*
 * Provides a clickable color swatch drawn as a rounded rectangle, filled with the chosen color and
 * labeled with its hex code. Mouse handlers set hover and pressed flags and trigger repaints, and
 * OnPaint reads those flags to pick the fill. Each mouse-up raises Click. The control also
 * subscribes to its own Click to open a ColorDialog. Accepting the dialog updates the label,
 * SelectedColor and the fill.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BellaNex.Archive.v1._1._0.UIUX
{
    public class CustomColorPicker : Drawable
    {
        private bool _isHovered = false;
        private bool _isDown = false;
        public bool _Selected = false;
        public string _Text;
        public float _CornerRadius = 0;
        public float _BorderThickness = 0;
        public Font _Font = Theme.BodyFont;
        public Color _BackgroundColor = Theme.DarkGrayColor;
        public Color _TextColor = Theme.WhiteColor;
        public Color _BorderColor = Colors.Black;
        /// <summary>
        /// These pressed and hover fills come from Theme.DarkGrayColor when the control is created,
        /// so they do not follow _BackgroundColor or the picked color.
        /// </summary>
        private Color _HoveredBackgroundColor = Theme.FadeColor(Theme.DarkGrayColor, 0.1f);
        private Color _DownBackgroundColor = Theme.BlendColors(Theme.DarkGrayColor, Colors.Black, 0.1f);
        public Color _Color = Colors.DeepSkyBlue;
        public event EventHandler<EventArgs> ColorChanged;
        public event EventHandler Click;

        public Color SelectedColor
        {
            get => _Color;
            // Only a real change repaints and raises ColorChanged, so assigning the same color is
            // a no-op.
            set
            {
                if (_Color != value)
                {
                    _Color = value;
                    Invalidate();
                    ColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public CustomColorPicker(int width, int height, Color color, float cornerRadius = 0)
        {
            SetUIElements();
            _CornerRadius = cornerRadius;
            _BackgroundColor = color;
            Size = new Size(width, height);
            // Writing the field directly, not SelectedColor, means construction never raises
            // ColorChanged.
            _Color = color;
            _Text = color.ToHex();
        }

        private void SetUIElements()
        {
            MouseEnter += OnHover;
            MouseDown += OnDown;
            MouseUp += OnUp;
            MouseLeave += OnLeave;
            Click += OnClicked;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var graphics = e.Graphics;
            // Pressed wins over hovered, which wins over the base fill.
            var bgColor = _isDown ? _DownBackgroundColor : (_isHovered ? _HoveredBackgroundColor : _BackgroundColor);
            var borderThickness = _Selected ? 2 : _BorderThickness;
            using (var path = new GraphicsPath())
            {
                // The shape is shrunk by the border thickness, so a selected 100x30 control draws
                // a 98x28 path.
                path.AddRoundedRectangle(Width - borderThickness, Height - borderThickness, _CornerRadius, _CornerRadius, _CornerRadius, _CornerRadius);
                graphics.FillPath(bgColor, path);
                if (borderThickness > 0)
                {
                    var borderPen = new Pen(_BorderColor, borderThickness);
                    graphics.DrawPath(borderPen, path);
                }
            }

            // Text is measured before the null check below, and 3 pixels of padding are added so
            // the centered label does not touch the edges.
            var textWidth = (float)Math.Ceiling(CustomControls.MeasureTextWidth(graphics, _Text, _Font)) + 3;
            var textHeight = (float)Math.Ceiling(CustomControls.MeasureTextHeight(graphics, _Text, _Font)) + 3;
            if (!string.IsNullOrEmpty(_Text))
                graphics.DrawText(_Font, _TextColor, (Width - textWidth) / 2, (Height - textHeight) / 2, _Text);
        }

        private void OnHover(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Pointer;
            _isHovered = true;
            Invalidate();
        }

        private void OnLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Default;
            _isHovered = false;
            _isDown = false;
            Invalidate();
        }

        private void OnDown(object sender, MouseEventArgs e)
        {
            _isDown = true;
            Invalidate();
        }

        private void OnUp(object sender, MouseEventArgs e)
        {
            _isDown = false;
            Invalidate();
            // Any mouse-up raises Click, including after a press that started elsewhere.
            Click?.Invoke(this, EventArgs.Empty);
        }

        private void OnClicked(object sender, EventArgs e)
        {
            // Deferring lets the mouse-up handling finish before the modal dialog blocks.
            Application.Instance.AsyncInvoke(() =>
            {
                try
                {
                    var dialog = new ColorDialog();
                    dialog.Color = _Color;
                    bool result = dialog.ShowDialog(this) == DialogResult.Ok;
                    if (result)
                    {
                        // The label is set before SelectedColor, which triggers the repaint. A
                        // cancelled dialog leaves all state unchanged.
                        _Text = dialog.Color.ToHex();
                        SelectedColor = dialog.Color;
                        _BackgroundColor = dialog.Color;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged to the console, and the control keeps its previous
                    // color.
                    Console.WriteLine("Error opening color picker: " + ex.Message);
                }
            });
        }
    }
}
