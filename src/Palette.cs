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
            return Lighten(BaseColor, 0.7);
        }
    }


    static Palette()
    {
        LightColor = Lighten(BaseColor, 0.5);
        ShadowColor = Blend(BaseColor, Color.Black, 0.5);
    }

    internal static Color Lighten(Color a, double b)
    {
        Color simulationPanel = Color.White;

        return Color.FromArgb(255, (int)((b * simulationPanel.R) + ((1 - b) * a.R)), (int)((b * simulationPanel.G) + ((1 - b) * a.G)), (int)((b * simulationPanel.B) + ((1 - b) * a.B)));
    }

    internal static Color Blend(Color a, Color b, double c)
    {
        return Color.FromArgb(255, (int)((c * b.R) + ((1 - c) * a.R)), (int)((c * b.G) + ((1 - c) * a.G)), (int)((c * b.B) + ((1 - c) * a.B)));
    }
}
