/*
 * Holds the add-in's shared UI styling as read-only statics: fonts, named colors, two matching
 * palettes and layout sizes. The static constructor fills them once, before first use, with every
 * number taken from ConstantSource.a, and the font sizes depend on the platform. The helper
 * methods mix Eto colors toward white or toward each other, and convert between Eto and
 * System.Drawing colors.
 */
using System.Collections.Generic;
using BellaNex.Infrastructure.Rhino;
using Color = Eto.Drawing.Color;
using Eto.Drawing;

internal class UiTheme
{
    /// <summary>
    /// Runs once, before any member is first read. Assignments run in order, so derived sizes must
    /// come after the values they read; otherwise they would see the default 0.
    /// </summary>
    static UiTheme()
    {
        // Each font picks one of two sizes depending on OperatingSystemClass._IsWindows. The
        // family is the normFont constant, which is already set because constants are
        // compile-time.
        HeadingFont  = new Font(normFont, OperatingSystemClass._IsWindows ? ConstantSource.a(12) : ConstantSource.a(11), (FontStyle)ConstantSource.a(1), (FontDecoration)ConstantSource.a(0));
        BodyFont     = new Font(normFont, OperatingSystemClass._IsWindows ? ConstantSource.a(14) : ConstantSource.a(13), (FontStyle)ConstantSource.a(0), (FontDecoration)ConstantSource.a(0));
        BoldBodyFont = new Font(normFont, OperatingSystemClass._IsWindows ? ConstantSource.a(14) : ConstantSource.a(13), (FontStyle)ConstantSource.a(1), (FontDecoration)ConstantSource.a(0));
        EmphasisFont = new Font(normFont, OperatingSystemClass._IsWindows ? ConstantSource.a(14) : ConstantSource.a(13), (FontStyle)ConstantSource.a(15), (FontDecoration)ConstantSource.a(0));
        LinkFont     = new Font(normFont, OperatingSystemClass._IsWindows ? ConstantSource.a(16) : ConstantSource.a(14), (FontStyle)ConstantSource.a(4), (FontDecoration)ConstantSource.a(0));

        WhiteColor                      = Colors.White;
        GrayColor                       = Colors.Gray;
        BlackColor                      = Colors.Black;
        LightGreyColor                  = Colors.LightGrey;
        DarkGrayColor                   = Colors.DarkGray;
        // DrawingPalette and ColorPalette use the same RGB entries in the same order, so index i
        // means the same hue in both. Add or reorder entries in both lists together.
        DrawingPalette = new List<System.Drawing.Color>()
        {
            System.Drawing.Color.FromArgb(ConstantSource.a(0), ConstantSource.a(17), ConstantSource.a(18)),
            System.Drawing.Color.FromArgb(ConstantSource.a(13), ConstantSource.a(19), ConstantSource.a(20)),
            System.Drawing.Color.FromArgb(ConstantSource.a(21), ConstantSource.a(22), ConstantSource.a(23)),
            System.Drawing.Color.FromArgb(ConstantSource.a(24), ConstantSource.a(25), ConstantSource.a(26)),
            System.Drawing.Color.FromArgb(ConstantSource.a(27), ConstantSource.a(28), ConstantSource.a(0)),
            System.Drawing.Color.FromArgb(ConstantSource.a(29), ConstantSource.a(30), ConstantSource.a(4)),
            System.Drawing.Color.FromArgb(ConstantSource.a(31), ConstantSource.a(32), ConstantSource.a(15)),
            System.Drawing.Color.FromArgb(ConstantSource.a(33), ConstantSource.a(34), ConstantSource.a(35)),
            System.Drawing.Color.FromArgb(ConstantSource.a(36), ConstantSource.a(37), ConstantSource.a(38))
        };

        // Eto's FromArgb takes red, green, blue and then alpha, so the fourth argument sets the
        // alpha for every entry. The System.Drawing three-argument form above always gives full
        // alpha.
        ColorPalette = new List<Color>()
        {
            Color.FromArgb(ConstantSource.a(0), ConstantSource.a(17), ConstantSource.a(18), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(13), ConstantSource.a(19), ConstantSource.a(20), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(21), ConstantSource.a(22), ConstantSource.a(23), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(24), ConstantSource.a(25), ConstantSource.a(26), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(27), ConstantSource.a(28), ConstantSource.a(0), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(29), ConstantSource.a(30), ConstantSource.a(4), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(31), ConstantSource.a(32), ConstantSource.a(15), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(33), ConstantSource.a(34), ConstantSource.a(35), ConstantSource.a(10)),
            Color.FromArgb(ConstantSource.a(36), ConstantSource.a(37), ConstantSource.a(38), ConstantSource.a(10))
        };

        OuterWidth                      = ConstantSource.a(39);
        OuterHeight                     = ConstantSource.a(40);
        RightMargin                     = ConstantSource.a(41);
        TopInset                        = ConstantSource.a(13);
        BottomInset                     = ConstantSource.a(13);
        LeftInset                       = ConstantSource.a(13);
        RightInset                      = ConstantSource.a(13);
        ItemWidth                       = ConstantSource.a(14);
        ItemHeight                      = ConstantSource.a(13);
        ThumbWidth                      = ConstantSource.a(42);
        ThumbHeight                     = ConstantSource.a(43);
        IconWidth                       = ConstantSource.a(42);
        IconHeight                      = ConstantSource.a(43);
        LabelWidth                      = ConstantSource.a(44);
        LabelHeight                     = ConstantSource.a(43);
        // Usable width is the outer width minus the right margin and both side insets. For
        // example, 400, 20, 10 and 10 would give 360.
        InnerWidth                      = OuterWidth - (RightMargin + RightInset + LeftInset);
        // TopInset is scaled by ConstantSource.a(15) before being added to BottomInset, so the top
        // inset counts that many times and the bottom inset counts once.
        InnerHeight                     = OuterHeight - (ConstantSource.a(15) * TopInset + BottomInset);
        ExtraOffset                     = ConstantSource.a(45);
    }

    /// <summary>
    /// Mixes the color toward white channel by channel: result = factor × white + (1 − factor) ×
    /// color. A factor of 0 keeps the RGB and 1 gives white. With factor 0.5 and red 100, red
    /// becomes 177.5, which the int cast truncates to 177. The input alpha is dropped in favor of
    /// ConstantSource.a(10). A factor between 0 and 1 keeps each channel within 0..255.
    /// </summary>
    internal static Eto.Drawing.Color FadeColor(Eto.Drawing.Color color, double factor)
    {
        var lColor = Eto.Drawing.Colors.White;
        return Eto.Drawing.Color.FromArgb(
                (int)((factor * lColor.Rb) + ((1 - factor) * color.Rb)),
                (int)((factor * lColor.Gb) + ((1 - factor) * color.Gb)),
                (int)((factor * lColor.Bb) + ((1 - factor) * color.Bb)),
                ConstantSource.a(10)
            );
    }
    /// <summary>
    /// Works like FadeColor with the second color in place of white: factor 0 gives first's RGB and
    /// 1 gives second's. Alpha again comes from ConstantSource.a(10), not from either input.
    /// </summary>
    internal static Eto.Drawing.Color BlendColors(Eto.Drawing.Color first, Eto.Drawing.Color second, double factor)
    {
        return Eto.Drawing.Color.FromArgb(
                (int)((factor * second.Rb) + ((1 - factor) * first.Rb)),
                (int)((factor * second.Gb) + ((1 - factor) * first.Gb)),
                (int)((factor * second.Bb) + ((1 - factor) * first.Bb)),
                ConstantSource.a(10)
            );
    }

    internal static System.Drawing.Color ToSystemColor(Color color)
    {
        // System.Drawing's FromArgb takes alpha first, while Eto's takes it last, hence the
        // reordered arguments. All four channels carry over.
        return System.Drawing.Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);
    }

    internal static Color ToEtoColor(System.Drawing.Color color)
    {
        // Reorders the channels the other way to Eto's red, green, blue, alpha order, so a round
        // trip through ToSystemColor returns the same channels.
        return Color.FromArgb(color.R, color.G, color.B, color.A);
    }

    const  string           normFont                    = "Montserrat, sans-serif";
    internal static readonly Font HeadingFont;
    internal static readonly Font BodyFont;
    internal static readonly Font BoldBodyFont;
    internal static readonly Font EmphasisFont;
    internal static readonly Font LinkFont;
    internal static readonly Color WhiteColor;
    internal static readonly Color GrayColor;
    internal static readonly Color BlackColor;
    internal static readonly Color LightGreyColor;
    internal static readonly Color DarkGrayColor;
    /// <summary>
    /// Same entries as ColorPalette, for code that works with System.Drawing colors.
    /// </summary>
    internal static readonly List<System.Drawing.Color> DrawingPalette;
    internal static readonly List<Color> ColorPalette;
    internal static readonly int OuterWidth;
    internal static readonly int OuterHeight;
    internal static readonly int RightMargin;
    /// <summary>
    /// InnerWidth and InnerHeight are computed from the outer size and insets rather than set
    /// directly.
    /// </summary>
    internal static readonly int InnerWidth;
    internal static readonly int InnerHeight;
    internal static readonly int TopInset;
    internal static readonly int BottomInset;
    internal static readonly int LeftInset;
    internal static readonly int RightInset;
    internal static readonly int ItemWidth;
    internal static readonly int ItemHeight;
    internal static readonly int ThumbWidth;
    internal static readonly int ThumbHeight;
    internal static readonly int IconWidth;
    internal static readonly int IconHeight;
    internal static readonly int LabelWidth;
    internal static readonly int LabelHeight;
    internal static readonly int ExtraOffset;

}
