/*
 * Static helpers for custom Eto drawing and input. They convert a System.Drawing bitmap to an Eto
 * bitmap, measure text, decode bytes to text, read the culture's decimal separator, interpret key
 * events and outline a rounded rectangle. The methods share no state and can be called in any
 * order; several of them answer null, zero or nothing instead of throwing when given null or
 * unusable input.
 */
using System;
using System.Buffers.Text;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using BellaNex.UI.Controls;
using Rhino;

namespace BellaNex.UI.Controls
{
    public class CustomControls
    {
        internal static Eto.Drawing.Bitmap ToEtoBitmap(System.Drawing.Bitmap bitmap)
        {
            // Null input and any failure while encoding or loading both give null, so callers must
            // check the result.
            if (bitmap == null) return null;

            try
            {
                using (var stream = new MemoryStream())
                {
                    // Round-trips through PNG bytes, so the Eto bitmap is built from encoded data
                    // rather than from the System.Drawing object itself.
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    byte[] imageData = stream.ToArray();

                    // Create the Eto bitmap from a new memory stream (not the one to be disposed)
                    return new Eto.Drawing.Bitmap(new MemoryStream(imageData));
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null graphics, a null font or null or empty text measure as 0. Width and height each
        /// call MeasureString separately, so a caller that needs both pays for two measurements.
        /// </summary>
        internal static float MeasureTextWidth(Eto.Drawing.Graphics graphics, string text, Eto.Drawing.Font font)
        {
            if (graphics == null || string.IsNullOrEmpty(text) || font == null)
                return 0;

            Eto.Drawing.SizeF size = graphics.MeasureString(font, text);
            return size.Width;
        }

        internal static float MeasureTextHeight(Eto.Drawing.Graphics graphics, string text, Eto.Drawing.Font font)
        {
            if (graphics == null || string.IsNullOrEmpty(text) || font == null)
                return 0;

            Eto.Drawing.SizeF size = graphics.MeasureString(font, text);
            return size.Height;
        }

        internal static string DecodeUtf8(byte[] data)
        {
            if (data == null) return null;
            try
            {
                // Byte order mark detection lets a UTF-16 or UTF-32 mark override UTF-8 and drops
                // a UTF-8 mark from the text; null input and any exception both give null.
                using (var stream = new MemoryStream(data, writable: false))
                using (var reader = new StreamReader(stream, Encoding.UTF8, detectEncodingFromByteOrderMarks: true))
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
                return null;
            }
        }

        internal static char GetDecimalSeparator()
        {
            string sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // A culture whose separator is not exactly one character falls back to '.'.
            return sep.Length == 1 ? sep[0] : '.';
        }

        internal static bool IsConfirmKey(Eto.Forms.KeyEventArgs e)
        {
            // Treats the main Enter key and the numeric-keypad Enter key alike.
            return (e.Key == Eto.Forms.Keys.Enter || e.Key == Eto.Forms.Keys.NumpadEnter);
        }

        /// <summary>
        /// Prefers the typed character when the event carries a non-control one; otherwise maps key
        /// codes by their offset, so Keys.C, two past Keys.A, gives 'c' and Keys.D7 gives '7'.
        /// Letters come out lowercase whatever the modifiers, and the method returns true only when
        /// it found a character.
        /// </summary>
        internal static bool GetPrintableChar(Eto.Forms.KeyEventArgs e, out char c)
        {
            c = '\0';
            if (e.KeyChar is char k && k != '\0' && !char.IsControl(k))
                c = k;
            else if (e.Key >= Eto.Forms.Keys.A && e.Key <= Eto.Forms.Keys.Z)
                c = (char)('a' + (e.Key - Eto.Forms.Keys.A));
            else if (e.Key >= Eto.Forms.Keys.D0 && e.Key <= Eto.Forms.Keys.D9)
                c = (char)('0' + (e.Key - Eto.Forms.Keys.D0));
            else if (e.Key == Eto.Forms.Keys.Space)
                c = ' ';
            return c != '\0';
        }

        internal static void DrawRoundedRectangle(Eto.Drawing.Graphics graphics, int X, int Y, float Width, float Height, float RadiusX, float RadiusY)
        {
            // X or Y of 1 or less draws nothing, since the path is offset one pixel up and left of
            // them.
            if (graphics == null || X <= 1 || Y <= 1) return;

            using (var path = new Eto.Drawing.GraphicsPath())
            using (var pen2 = new Eto.Drawing.Pen(Eto.Drawing.Colors.Black, 2))
            using (var pen = new Eto.Drawing.Pen(Eto.Drawing.Colors.White, 3))
            {
                // Anti-aliasing is switched on for the caller's graphics and stays on after
                // return.
                graphics.AntiAlias = true;

                // Size and radii each shrink by 2 and are clamped at 0, so small rectangles never
                // pass negative values.
                path.AddRoundedRectangle((X - 1), (Y - 1), Math.Max(0, Width - 2), Math.Max(0, Height - 2), Math.Max(0, RadiusX - 2), Math.Max(0, RadiusY - 2), 2, 2);
                // Order matters: the white stroke drawn next is painted on top of this black one
                // along the same path.
                graphics.DrawPath(pen2, path);
                graphics.DrawPath(pen, path);
            }
        }
    }
}
