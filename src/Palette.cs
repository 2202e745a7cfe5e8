/*
 * Builds a fixed dark grey base colour and lighter and darker shades of it by linear mixing,
 * exposing them as colours and brushes. The static constructor derives LightColor and ShadowColor
 * from BaseColor once. Brush getters over custom colours allocate a new SolidBrush on every call,
 * while the black and white ones return shared system brushes.
 */
using System.Drawing;

internal class Palette
{

    internal static readonly System.Drawing.Color BaseColor = Color.FromArgb(255, 44, 44, 44);
    internal static readonly System.Drawing.Color LightColor;
    internal static readonly System.Drawing.Color ShadowColor;

    internal static Brush BaseBrush
    {
        get
        {
            // The caller owns each brush returned here and disposes it.
            return new SolidBrush(BaseColor);
        }
    }

    internal static Brush LightBrush
    {
        get
        {
            return new SolidBrush(LightColor);
        }
    }


    internal static System.Drawing.Color DarkColor
    {
        get
        {
            return ShadowColor;
        }
    }


    internal static System.Drawing.Color DefaultColor
    {
        get
        {
            return BaseColor;
        }
    }

    internal static System.Drawing.Color DarkGrayColor
    {
        get
        {
            return Color.DarkGray;
        }
    }


    internal static Brush BlackBrush
    {
        get
        {
            return Brushes.Black;
        }
    }

    internal static Brush WhiteBrush
    {
        get
        {
            return Brushes.White;
        }
    }

    internal static Brush PaleBrush
    {
        get
        {
            return new SolidBrush(Lighten(BaseColor, 0.5));
        }
    }

    internal static Brush DarkBrush
    {
        get
        {
            return new SolidBrush(Blend(BaseColor, Color.Black, 0.5));
        }
    }


    internal static System.Drawing.Color PaleColor
    {
        get
        {
            // Each channel becomes 0.7*255 + 0.3*44 = 191.7, truncated to 191.
            return Lighten(BaseColor, 0.7);
        }
    }


    static Palette()
    {
        // Each channel becomes 0.5*255 + 0.5*44 = 149.5, truncated to 149.
        LightColor = Lighten(BaseColor, 0.5);
        // Each channel becomes 0.5*0 + 0.5*44 = 22.
        ShadowColor = Blend(BaseColor, Color.Black, 0.5);
    }

    internal static Color Lighten(Color color, double amount)
    {
        Color simulationPanel = Color.White;

        // An amount of 0 keeps the colour and 1 gives white, with alpha always forced to 255.
        // Amounts outside 0 to 1 can push a channel outside 0 to 255, and FromArgb then throws.
        return Color.FromArgb(255, (int)((amount * simulationPanel.R) + ((1 - amount) * color.R)), (int)((amount * simulationPanel.G) + ((1 - amount) * color.G)), (int)((amount * simulationPanel.B) + ((1 - amount) * color.B)));
    }

    internal static Color Blend(Color first, Color second, double amount)
    {
        return Color.FromArgb(255, (int)((amount * second.R) + ((1 - amount) * first.R)), (int)((amount * second.G) + ((1 - amount) * first.G)), (int)((amount * second.B) + ((1 - amount) * first.B)));
    }
}
