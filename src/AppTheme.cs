/*
 * Holds the shared look of the interface as static read-only values: fonts, named colors, two
 * parallel nine-entry palettes and layout sizes. The static constructor sets all of them once,
 * before first use. Each font size is one of two values, chosen by whether the host reports
 * Windows. Several values are aliases of others or derived from them, so their assignments must
 * follow their sources. The helper methods mix colors toward white or toward another color, and
 * convert between Eto and System.Drawing color types.
 */
using System.Collections.Generic;

/// <summary>
/// Defines the BellaNexUI globals file wich includes the fonts and colors used to build the BellaNexUI interface
/// </summary>
internal class AppTheme
{
    private const string DefaultFontFamily = "Montserrat, sans-serif";

    internal static readonly Eto.Drawing.Font HeaderFont;
    internal static readonly Eto.Drawing.Font BodyFont;
    internal static readonly Eto.Drawing.Font SubheadingFont;
    internal static readonly Eto.Drawing.Font EmphasisFont;
    internal static readonly Eto.Drawing.Font CaptionFont;
    internal static readonly Eto.Drawing.Font ValueFont;
    internal static readonly Eto.Drawing.Font LabelFont;

    internal static readonly Eto.Drawing.Color BackgroundColor;
    internal static readonly Eto.Drawing.Color MutedColor;
    internal static readonly Eto.Drawing.Color DarkColor;
    internal static readonly Eto.Drawing.Color LightGreyColor;
    internal static readonly Eto.Drawing.Color AccentColor;
    internal static readonly Eto.Drawing.Color TitleColor;

    internal static readonly List<System.Drawing.Color> SystemPalette;
    internal static readonly List<Eto.Drawing.Color> Palette;

    internal static readonly int PanelWidth;
    internal static readonly int PanelHeight;
    internal static readonly int LeftMargin;
    internal static readonly int ContentWidth;
    internal static readonly int ContentHeight;
    internal static readonly int RowHeight;
    internal static readonly int RowPadding;
    internal static readonly int RightMargin;
    internal static readonly int TopMargin;
    internal static readonly int IconWidth;
    internal static readonly int IconHeight;
    internal static readonly int ButtonWidth;
    internal static readonly int ButtonHeight;
    internal static readonly int ThumbWidth;
    internal static readonly int ThumbHeight;
    internal static readonly int ArrowWidth;
    internal static readonly int ArrowHeight;
    internal static readonly int SeparatorWidth;

    // Tool tips of the settings window's side and bottom buttons, and the id and caption of its info panel.
    internal const string SettingsToolTip = "Settings";
    internal const string DashboardToolTip = "Dashboard";
    internal const string LogToolTip = "Log";
    internal const string GuideToolTip = "Guide";
    internal const string HelpToolTip = "Help";
    internal const string InfoPanelId = "Info";
    internal const string InfoPanelCaption = "Melvofen";

    static AppTheme()
    {
        // The Windows flag decides, for each font below, which of the two size arguments is used;
        // no other value depends on it.
        bool isWindows = BellaNex.Infrastructure.Rhino.OperatingSystemClass._IsWindows;
        // Every font created below shares this one family name.
        string fontFamily = StringLookup.j("", 60908);

        HeaderFont = new Eto.Drawing.Font(fontFamily, (float)(isWindows ? ConstantSource.a(12) : ConstantSource.a(11)), Eto.Drawing.FontStyle.Bold, Eto.Drawing.FontDecoration.None);
        BodyFont = new Eto.Drawing.Font(fontFamily, (float)(isWindows ? ConstantSource.a(14) : ConstantSource.a(13)), Eto.Drawing.FontStyle.None, Eto.Drawing.FontDecoration.None);
        SubheadingFont = new Eto.Drawing.Font(fontFamily, (float)(isWindows ? ConstantSource.a(14) : ConstantSource.a(13)), Eto.Drawing.FontStyle.Bold, Eto.Drawing.FontDecoration.None);
        // EmphasisFont and CaptionFont take their style from a cast integer rather than a named
        // FontStyle member, so their style is whatever flag bits that value carries.
        EmphasisFont = new Eto.Drawing.Font(fontFamily, (float)(isWindows ? ConstantSource.a(14) : ConstantSource.a(13)), (Eto.Drawing.FontStyle)ConstantSource.a(15), Eto.Drawing.FontDecoration.None);
        CaptionFont = new Eto.Drawing.Font(fontFamily, (float)(isWindows ? ConstantSource.a(16) : ConstantSource.a(14)), (Eto.Drawing.FontStyle)ConstantSource.a(4), Eto.Drawing.FontDecoration.None);

        BackgroundColor = Eto.Drawing.Colors.White;
        MutedColor = Eto.Drawing.Colors.Gray;
        DarkColor = Eto.Drawing.Colors.Black;
        LightGreyColor = Eto.Drawing.Colors.LightGrey;
        AccentColor = Eto.Drawing.Colors.DarkGray;
        // These assignments must stay after their sources, because a static readonly field read
        // before it is assigned still holds its default. Eto fonts are reference types, so
        // ValueFont and LabelFont point at the same font objects as BodyFont and CaptionFont.
        TitleColor = DarkColor;
        ValueFont = BodyFont;
        LabelFont = CaptionFont;

        // Every entry is built with the three-argument FromArgb, so each one is fully opaque.
        SystemPalette = new List<System.Drawing.Color>()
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

        // Palette repeats the nine RGB triples of SystemPalette in the same order, all with this
        // one alpha, so index i names the same hue in both lists; edit both lists together to keep
        // them in step.
        int alpha = ConstantSource.a(10);
        Palette = new List<Eto.Drawing.Color>()
        {
            Eto.Drawing.Color.FromArgb(ConstantSource.a(0), ConstantSource.a(17), ConstantSource.a(18), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(13), ConstantSource.a(19), ConstantSource.a(20), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(21), ConstantSource.a(22), ConstantSource.a(23), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(24), ConstantSource.a(25), ConstantSource.a(26), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(27), ConstantSource.a(28), ConstantSource.a(0), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(29), ConstantSource.a(30), ConstantSource.a(4), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(31), ConstantSource.a(32), ConstantSource.a(15), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(33), ConstantSource.a(34), ConstantSource.a(35), alpha),
            Eto.Drawing.Color.FromArgb(ConstantSource.a(36), ConstantSource.a(37), ConstantSource.a(38), alpha)
        };

        PanelWidth = ConstantSource.a(39);
        PanelHeight = ConstantSource.a(40);
        LeftMargin = ConstantSource.a(41);
        // Row height, row padding and the right and top margins all come from the same source
        // argument; give them separate arguments if they must differ.
        RowHeight = ConstantSource.a(13);
        RowPadding = ConstantSource.a(13);
        RightMargin = ConstantSource.a(13);
        TopMargin = ConstantSource.a(13);
        // ContentWidth subtracts LeftMargin, TopMargin and RightMargin from PanelWidth, so those
        // three must be assigned first. For example, a 300-wide panel with margins of 20, 10 and
        // 10 leaves 260.
        ContentWidth = PanelWidth - (LeftMargin + TopMargin + RightMargin);
        // ContentHeight takes a whole number of rows plus one RowPadding off the panel height. For
        // example, a height of 400 with three rows of 10 and a padding of 10 leaves 360.
        ContentHeight = PanelHeight - (ConstantSource.a(15) * RowHeight + RowPadding);
        IconWidth = ConstantSource.a(14);
        IconHeight = ConstantSource.a(13);
        ButtonWidth = ConstantSource.a(42);
        ButtonHeight = ConstantSource.a(43);
        ThumbWidth = ConstantSource.a(42);
        ThumbHeight = ConstantSource.a(43);
        ArrowWidth = ConstantSource.a(44);
        ArrowHeight = ConstantSource.a(43);
        SeparatorWidth = ConstantSource.a(45);
    }

    /// <summary>
    /// Mixes each channel linearly toward white by amount and truncates the result to an integer: 0
    /// keeps the color, 1 gives white, and 0.5 turns a red of 100 into 127.5 + 50 = 177. The amount
    /// is not clamped, and the input alpha is replaced by the fixed alpha that Palette uses.
    /// </summary>
    internal static Eto.Drawing.Color Lighten(Eto.Drawing.Color color, double amount)
    {
        Eto.Drawing.Color white = Eto.Drawing.Colors.White;
        return Eto.Drawing.Color.FromArgb(
            (int)(amount * white.Rb + (1.0 - amount) * color.Rb),
            (int)(amount * white.Gb + (1.0 - amount) * color.Gb),
            (int)(amount * white.Bb + (1.0 - amount) * color.Bb),
            ConstantSource.a(10));
    }

    /// <summary>
    /// Uses the same linear mix as Lighten but moves toward other. An amount of 0 keeps color's
    /// channels, 1 gives other's, and 0.25 taken from 0 toward 200 gives 50. The result carries the
    /// fixed Palette alpha, not the alpha of either input.
    /// </summary>
    internal static Eto.Drawing.Color BlendColors(Eto.Drawing.Color color, Eto.Drawing.Color other, double amount)
    {
        return Eto.Drawing.Color.FromArgb(
            (int)(amount * other.Rb + (1.0 - amount) * color.Rb),
            (int)(amount * other.Gb + (1.0 - amount) * color.Gb),
            (int)(amount * other.Bb + (1.0 - amount) * color.Bb),
            ConstantSource.a(10));
    }

    /// <summary>
    /// Copies the byte channels unchanged, alpha included; System.Drawing's FromArgb takes alpha
    /// first, unlike Eto's.
    /// </summary>
    internal static System.Drawing.Color ToSystemColor(Eto.Drawing.Color color)
    {
        int alpha = color.Ab;
        int red = color.Rb;
        int green = color.Gb;
        int blue = color.Bb;
        return System.Drawing.Color.FromArgb(alpha, red, green, blue);
    }

    /// <summary>
    /// Reverses ToSystemColor; Eto's FromArgb takes alpha last, so the argument order here must not
    /// be swapped with the one above.
    /// </summary>
    internal static Eto.Drawing.Color ToEtoColor(System.Drawing.Color color)
    {
        int alpha = color.A;
        int red = color.R;
        int green = color.G;
        int blue = color.B;
        return Eto.Drawing.Color.FromArgb(red, green, blue, alpha);
    }
}
