using Eto.Drawing;
using Eto.Forms;
using System.Drawing.Imaging;

namespace BellaNex.UIUX
{
	public class CustomControls
    {
		// https://discourse.mcneel.com/t/c-grasshopper-eto-forms-dropdown-dynamic-texture-generator/134362/7
		// https://developer.rhino3d.com/guides/eto/icons/
		// https://discourse.mcneel.com/t/tesxt-icon-creation-in-grasshopper/40109/5

        // Grasshopper System.Drawing.Bitmap -> Eto.Drawing.Bitmap conversion
        internal static Eto.Drawing.Bitmap SysBitMapToEtoBitmap(System.Drawing.Bitmap icon)
        {
            if (icon == null) return null;

            try
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    // Save the GDI+ bitmap to a stream in a common format (PNG preserves alpha)
                    icon.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                    // Copy the stream contents and build an Eto bitmap from them
                    byte[] imageData = stream.ToArray();
                    var memoryStream = new System.IO.MemoryStream(imageData);
                    var etoBitmap = new Eto.Drawing.Bitmap(memoryStream);
                    return etoBitmap;
                }
            }
            catch
            {
                return null;
            }
        }

        internal static float GetWidthOfString(
            Eto.Drawing.Graphics g,
            
            string text,
            Eto.Drawing.Font font)
        {
            float width;
            // Check if g or font are null
            if (g == null || string.IsNullOrEmpty(text) || font == null)
            {
                width = 0;
            }
            else
            {
                // Measure the width of the text
                Eto.Drawing.SizeF size = g.MeasureString(font, text);

                width = size.Width;
            }
            return width;
        }

        internal static float GetHeightOfString(
            Eto.Drawing.Graphics g,
            
            string text,
            Eto.Drawing.Font font)
        {
            float height;
            // Check if g or font are null
            if (g == null || string.IsNullOrEmpty(text) || font == null)
            {
                height = 0;
            }
            else
            {
                // Measure the height of the text
                Eto.Drawing.SizeF size = g.MeasureString(font, text);

                height = size.Height;
            }
            return height;
        }

        internal static string BytesToUnicodeString(byte[] data)
        {
            try
            {
                string text = System.Text.Encoding.Unicode.GetString(data);
                return text;
            }
            catch
            {
                return null;
            }
        }

    #region Key Input
        internal static bool GetPrintableChar(KeyEventArgs e, out char c)
        {
            c = '\0';
            bool retValue = false;

            // Letters A-Z
            if (e.Key >= Keys.A && e.Key <= Keys.Z && !e.Control)
            {
                c = (char)((e.Shift ? 'A' : 'a') + (e.Key - Keys.A));
                retValue = true;
            }
            // Numbers 0-9 (top row)
            else if (e.Key >= Keys.D0 && e.Key <= Keys.D9)
            {
                // Digits 0-9 are contiguous in ASCII
                c = (char)('0' + (e.Key - Keys.D0));
                retValue = true;
            }
            // Space
            else if (e.Key == Keys.Space)
            {
                c = ' ';
                retValue = true;
            }
            // Fallback: use KeyChar when printable
            else if (e.KeyChar != '\0' && !char.IsControl(e.KeyChar))
            {
                c = e.KeyChar;
                retValue = true;
            }
            // Unsupported key (e.g., function keys, media keys)
            else
            {
                retValue = false;
            }

            return retValue;
        }
        #endregion
    }
}
