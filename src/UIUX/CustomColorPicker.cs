/*
 * Draws a clickable color swatch as a rounded rectangle filled with the chosen color and labeled
 * with its hex code. Mouse handlers track hover and press state and request repaints. Releasing
 * the mouse raises Click, which the constructor wires to open a color dialog. Accepting the dialog
 * updates the fill, the label and SelectedColor, which raises ColorChanged only when the color
 * differs.
 */
using System;
using System.Reflection;
using Eto.Forms;
using Eto.Drawing;
using BellaNex.DefaultParameters;

namespace BellaNex.UIUX
{
    public class CustomColorPicker : Drawable
    {
        private bool isHovered = false;
        private bool isActive = false;
        /// <summary>
        /// When true, OnPaint uses a 2-pixel border instead of _BorderThickness.
        /// </summary>
        public bool _Selected = false;

        public event EventHandler Click;
        public event EventHandler<EventArgs> ColorChanged;

        public string _Text;
        public float _CornerRadius = 1f;
        public float _BorderThickness = 1f;
        public Font _Font = CustomFonts.NormalFont;
        public Color _BackgroundColor = UIHelpers._Bg;
        public Color _TextColor = UIHelpers._White;
        public Color _BorderColor = Colors.Black;

        /// <summary>
        /// The hover and press shades are derived from UIHelpers._Bg in SetupPicker, not from the
        /// chosen color, so hovering or pressing replaces the swatch fill.
        /// </summary>
        private Color _ColorBrighter;
        private Color _ColorDarker;
        public Color _Color = Colors.DeepSkyBlue;

        public Color SelectedColor
        {
            get => _Color;
            set
            {
                // Assigning the same color again neither repaints nor raises ColorChanged.
                if (_Color != value)
                {
                    _Color = value;
                    Invalidate();
                    ColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public CustomColorPicker(int width, int height, Color color, float cornerRadius = 0f)
        {
            SetupPicker(width, height, color, cornerRadius);
        }

        private void SetupPicker(int width, int height, Color color, float cornerRadius)
        {
            SetupEvents();
            // Select is subscribed first, so handlers added to Click later run after it has queued
            // the dialog.
            Click += Select;

            Size = new Size(width, height);
            _CornerRadius = cornerRadius;
            _BackgroundColor = color;
            _Text = color.ToHex();

            _ColorBrighter = UIHelpers.ChangeItensity(UIHelpers._Bg, 30);
            _ColorDarker = UIHelpers.Blend(UIHelpers._Bg, Colors.Black, 30);
            // Assigned to the field directly, so construction never raises ColorChanged.
            _Color = color;
        }

        private void SetupEvents()
        {
            MouseEnter += Hover;
            MouseLeave += Leave;
            MouseDown += Down;
            MouseUp += Up;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            // Colors & Dimentions
            Color col = isActive ? _ColorDarker : (isHovered ? _ColorBrighter : _BackgroundColor);
            // Pressed outranks hovered, which outranks the normal fill. With the default thickness
            // of 1, no border is drawn unless _Selected raises it to 2.
            float borderThickness = _Selected ? 2f : _BorderThickness;

            // Background
            using (GraphicsPath path = new GraphicsPath())
            {
                // Shrinking the path by the border thickness keeps the stroke inside the control,
                // e.g. a 40-wide control with a 2-pixel border gets a 38-wide path.
                path.AddRoundedRectangle(Width - borderThickness, Height - borderThickness, _CornerRadius, _CornerRadius, _CornerRadius, _CornerRadius, 1, 1);
                g.FillPath(col, path);

                // Border
                if (borderThickness > 1f)
                {
                    Pen pen = new(_BorderColor, borderThickness);
                    g.DrawPath(pen, path);
                }
            }
            // Text
            float w = (float)Math.Ceiling(g.MeasureString(_Font, _Text).Width) + 3;
            float h = (float)Math.Ceiling(g.MeasureString(_Font, _Text).Height) + 3;
            if (!(string.IsNullOrEmpty(_Text)))
            {
                g.DrawText(_Font, _TextColor, (Width - w) / 2, (Height - h) / 2, _Text);
            }
        }

        // Events
        private void Hover(object s, MouseEventArgs e)
        {
            isHovered = true;
            Invalidate();
            Cursor = Cursors.Pointer;
        }
        private void Leave(object s, MouseEventArgs e)
        {
            isHovered = false;
            // Leave also clears the pressed state, so a press that ends outside the control
            // doesn't stay drawn dark.
            isActive = false;
            Cursor = Cursors.Default;
            Invalidate();
        }
        private void Down(object s, MouseEventArgs e)
        {
            isActive = true;
            Invalidate();
        }
        private void Up(object s, MouseEventArgs e)
        {
            isActive = false;
            Invalidate();
            Click?.Invoke(this, EventArgs.Empty);
        }

        private void Select(object sender, EventArgs e)
        {
            // The dialog is deferred until the current mouse event has finished on the UI thread.
            Application.Instance.AsyncInvoke(() =>
            {
                try
                {
                    var picker = new ColorDialog();
                    picker.Color = _Color;
                    bool isInvoked = picker.ShowDialog(this) == DialogResult.Ok;

                    if (isInvoked)
                    {
                        // The fill and label are set before SelectedColor, so its repaint and
                        // ColorChanged handlers already see them.
                        _BackgroundColor = picker.Color;
                        _Text = picker.Color.ToHex();
                        SelectedColor = picker.Color;
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Errors only reach the console, and the swatch keeps its previous color.
                    Console.WriteLine("Exception: " + ex.Message);
                }
            });
        }
    }
}
