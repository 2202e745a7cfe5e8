// Stand-in for Eto (not served here): Eto.Forms controls - Drawable, Label, Button, LinkButton, TextBox, RichTextArea, CheckBox, NumericStepper, ColorPicker, ProgressBar, ImageView.
using System;
using Eto.Drawing;

namespace Eto.Forms
{
    public class PaintEventArgs : EventArgs
    {
        /// <summary>
        /// Always null in this stub, which has no way to set it; Eto passes the Graphics into the
        /// event args.
        /// </summary>
        public Graphics Graphics { get; }
    }

    // Invalidate() paints nothing and nothing here calls OnPaint (the plug-in's controls override it).
    public class Drawable : Panel
    {
        public bool CanFocus { get; set; }
        /// <summary>
        /// Empty here, and there is no Paint event, whereas Eto's OnPaint raises Paint.
        /// </summary>
        protected virtual void OnPaint(PaintEventArgs e) { }
    }

    public enum TextAlignment { Left, Center, Right }
    public enum VerticalAlignment { Stretch, Top, Center, Bottom }
    public enum HorizontalAlignment { Stretch, Left, Center, Right }
    public enum WrapMode { None, Word, Character }

    public class TextControl : Control
    {
        string text = "";
        public string Text { get => text; set { value = value ?? ""; if (text == value) return; text = value; OnTextChanged(EventArgs.Empty); } }
        public Color TextColor { get; set; } = Colors.Black;
        public Font Font { get; set; }
        protected virtual void OnTextChanged(EventArgs e) { }
    }

    public class Label : TextControl
    {
        public WrapMode Wrap { get; set; } = WrapMode.Word;
        public TextAlignment TextAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        // The text's measure (Font.MeasureString), word-wrapped by character count when a width is set.
        public override SizeF GetPreferredSize()
        {
            var font = Font ?? new Font("", 12);
            var size = font.MeasureString(Text);
            if (Wrap == WrapMode.None || Width <= 0 || size.Width <= Width) return size;
            int perLine = Math.Max(1, (int)(Width / (0.6f * font.Size)));
            int lines = 0;
            foreach (var line in Text.Replace("\r\n", "\n").Split('\n'))
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            return new SizeF(Width, font.Size * lines);
        }
    }

    public class Button : TextControl { }

    public class LinkButton : TextControl
    {
        public event EventHandler<EventArgs> Click;
    }

    public class TextBox : TextControl { }

    public class TextArea : TextControl
    {
        public bool ReadOnly { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public int CaretIndex { get; set; }
    }

    public class RichTextArea : TextArea { }

    public class CheckBox : TextControl
    {
        public bool? Checked { get; set; } = false;
    }

    public class NumericStepper : Control
    {
        double value;
        public double Value
        {
            get => value;
            set { this.value = Math.Max(MinValue, Math.Min(MaxValue, value)); }
        }
        public double MinValue { get; set; } = double.MinValue;
        /// <summary>
        /// Read-only here, so the upper clamp in Value is always double.MaxValue; Eto lets MaxValue
        /// be set.
        /// </summary>
        public double MaxValue { get; } = double.MaxValue;
        public double Increment { get; set; } = 1;
        public int DecimalPlaces { get; set; }
        public Color TextColor { get; set; } = Colors.Black;
        public Font Font { get; set; }
    }

    public class ColorPicker : Control
    {
        public Color Value { get; set; } = Colors.Black;
        public bool AllowAlpha { get; set; }
    }

    public class ProgressBar : Control
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; } = 100;
        public int Value { get; set; }
    }

    public class ImageView : Control
    {
        public Image Image { get; set; }
    }
}
