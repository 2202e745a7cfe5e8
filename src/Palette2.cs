using System.Drawing;

/// <summary>
/// Shared colours and brushes. Each brush property that uses new SolidBrush allocates a fresh brush
/// on every read, and the caller owns it. BlackBrush and WhiteBrush return the shared system
/// brushes, which must not be disposed.
/// </summary>
internal class Palette2
{
    /// <summary>
    /// <para>Base background gray.
    /// </para> 
    /// </summary>
    internal static readonly Color BaseGray = Color.FromArgb(ConstantSource.a(10), ConstantSource.a(44), ConstantSource.a(44), ConstantSource.a(44));

    /// <summary>
    /// <para>Base background gray tinted towards white.
    /// </para> 
    /// </summary>
    internal static readonly Color ShadedGray = BlendWithWhite(BaseGray, ConstantSource.d(5));

    /// <summary>
    /// <para>Base background gray blended towards black.
    /// </para> 
    /// </summary>
    internal static readonly Color BlendedDark = Blend(BaseGray, Color.Black, ConstantSource.d(5));

    #region Brushes

    /// <summary>
    /// <para>Brush of the base background gray.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush BaseBrush => new SolidBrush(BaseGray);

    /// <summary>
    /// <para>Brush of the tinted background gray.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush ShadedBrush => new SolidBrush(ShadedGray);

    /// <summary>
    /// <para>Background color blended towards black.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Color BlendedColor => BlendedDark;

    /// <summary>
    /// <para>Base background color.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Color BaseColor => BaseGray;

    /// <summary>
    /// <para>Dark gray color.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Color DarkGrayTone => System.Drawing.Color.DarkGray;

    /// <summary>
    /// <para>Black brush.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush BlackBrush => System.Drawing.Brushes.Black;

    /// <summary>
    /// <para>White brush.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush WhiteBrush => System.Drawing.Brushes.White;

    /// <summary>
    /// <para>Brush of the background gray tinted towards white.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush HighlightBrush => new SolidBrush(BlendWithWhite(BaseGray, ConstantSource.d(5)));

    /// <summary>
    /// <para>Brush of the background gray blended towards black.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Brush BlendedBrush => new SolidBrush(Blend(BaseGray, System.Drawing.Color.Black, ConstantSource.d(6)));

    /// <summary>
    /// <para>Lighter background color.
    /// </para> 
    /// </summary>
    internal static System.Drawing.Color LighterColor => BlendWithWhite(BaseGray, ConstantSource.d(7));

    #endregion

    /// <summary>
    /// <para>Tints a color towards white.
    /// </para> 
    /// </summary>
    /// <param name="color">
    /// <para/>
    /// </param>
    /// <param name="amount">
    /// <para/>
    /// </param>
    internal static System.Drawing.Color BlendWithWhite(System.Drawing.Color color, double amount)
    {
        // Per-channel linear mix: amount times white plus (ConstantSource.d(0) minus amount) times
        // the input. Alpha is the fixed ConstantSource.a(10), not the input's alpha. The int cast
        // truncates toward zero, and FromArgb throws ArgumentException if any channel leaves
        // 0..255.
        Color white = Color.White;
        return Color.FromArgb(ConstantSource.a(10), (int)(amount * white.R + (ConstantSource.d(0) - amount) * color.R), (int)(amount * white.G + (ConstantSource.d(0) - amount) * color.G), (int)(amount * white.B + (ConstantSource.d(0) - amount) * color.B));
    }

    /// <summary>
    /// <para>Blends two colors.
    /// </para> 
    /// </summary>
    /// <param name="first">
    /// <para/>
    /// </param>
    /// <param name="second">
    /// <para/>
    /// </param>
    /// <param name="amount">
    /// <para/>
    /// </param>
    internal static System.Drawing.Color Blend(System.Drawing.Color first, System.Drawing.Color second, double amount)
    {
        // Same per-channel mix as BlendWithWhite, with second in place of white. The same
        // truncation and 0..255 rule apply.
        return Color.FromArgb(ConstantSource.a(10), (int)(amount * second.R + (ConstantSource.d(0) - amount) * first.R), (int)(amount * second.G + (ConstantSource.d(0) - amount) * first.G), (int)(amount * second.B + (ConstantSource.d(0) - amount) * first.B));
    }
}
