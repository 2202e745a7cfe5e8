/*
 * Static helpers that bridge System.Drawing and Eto: a bitmap is converted by round-tripping it
 * through PNG bytes, text extents are measured with an Eto Graphics, UTF-16 bytes are decoded, and
 * key events are mapped to typed characters. The methods share no state, and each returns null, 0
 * or false instead of throwing when its input is missing or unusable.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using Font = Eto.Drawing.Font;

namespace BellaNex.Archive.v1._1._0.UIUX
{
    #region "Custom Controls"
    /// <summary>
    /// Helpers for the custom Eto controls
    /// </summary>
    public class CustomControls
    {
        /// <summary>
        /// Any save or load failure also returns null, so callers must treat null as "no image"
        /// whether the input was missing or broken.
        /// </summary>
        internal static Bitmap ToEtoBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null) return null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    byte[] bytes = ms.ToArray();
                    // The Eto bitmap gets its own stream over the copied bytes because ms is
                    // disposed when the using block exits.
                    return new Bitmap(new MemoryStream(bytes));
                }
            }
            catch
            {
                return null;
            }
        }
        internal static float MeasureTextWidth(Graphics graphs, string text, Font fontz)
        {
            // Missing graphics or font, or empty text, measure as 0 rather than throwing; the
            // height method below follows the same rule.
            if (graphs == null || string.IsNullOrEmpty(text) || fontz == null)
                return 0;

            var size = graphs.MeasureString(fontz, text);
            return size.Width;
        }
        internal static float MeasureTextHeight(Graphics graphs, string text, Font fontz)
        {
            if (graphs == null || string.IsNullOrEmpty(text) || fontz == null)
                return 0;

            var size = graphs.MeasureString(fontz, text);
            return size.Height;
        }
        internal static string DecodeUnicode(byte[] data)
        {
            try
            {
                // A null array makes GetString throw, which the catch turns into a null result.
                var s = Encoding.Unicode.GetString(data);
                return s;
            }
            catch { return null; }
        }
        internal static bool TryGetTypedChar(KeyEventArgs e, out char result)
        {
            bool handled = true;
            result = '\0';

            if (e.Key >= Keys.A && e.Key <= Keys.Z)
            {
                // Letters are always lowercase whatever the modifiers; for example Keys.C is two
                // past Keys.A, giving 'a' + 2 = 'c'.
                result = (char)('a' + (e.Key - Keys.A));
            }
            else if (e.Key >= Keys.D0 && e.Key <= Keys.D9)
            {
                // For example Keys.D7 gives '0' + 7 = '7'.
                result = (char)('0' + (e.Key - Keys.D0));
            }
            // Fallback
            else
            {
                if (e.Key == Keys.Space)
                {
                    result = ' ';
                    handled = true;
                }
                else
                {
                    // Other keys count only if they carry a printable KeyChar, so Enter, Tab and
                    // bare modifiers return false.
                    if (e.KeyChar != 0 && !(char.IsControl(e.KeyChar)))
                    {
                        result = e.KeyChar;
                        handled = true;
                    }
                    else handled = false;
                }
            }
            return handled;
        }
    }
    #endregion
}
