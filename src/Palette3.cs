/*
 * Builds a gray palette from one base color, deriving shades by blending each channel toward white
 * or black and exposing them as colors and brushes. Each channel is amount times the target plus
 * ConstantSource.d(0) minus amount times the source, truncated to int.
 */
using System.Drawing;

internal class Palette3
{
	internal static readonly Color BaseGray = Color.FromArgb(ConstantSource.a(10), ConstantSource.a(44), ConstantSource.a(44), ConstantSource.a(44));

	/// <summary>
	/// Static fields initialize in textual order, so BaseGray must stay above the fields derived
	/// from it.
	/// </summary>
	internal static readonly Color ShadedGray = LightenColor(BaseGray, ConstantSource.d(5));

	internal static readonly Color BlendedGray = MixColors(BaseGray, Color.Black, ConstantSource.d(5));

	/// <summary>
	/// Each access allocates a new SolidBrush that the caller owns.
	/// </summary>
	internal static Brush BaseBrush => new SolidBrush(BaseGray);

	internal static Brush ShadedBrush => new SolidBrush(ShadedGray);

	internal static Color BlendedColor => BlendedGray;

	internal static Color BaseColor => BaseGray;

	internal static Color DarkGrayColor => Color.DarkGray;

	/// <summary>
	/// Returns the shared system brush, not a new one.
	/// </summary>
	internal static Brush BlackBrush => Brushes.Black;

	internal static Brush WhiteBrush => Brushes.White;

	internal static Brush DimBrush => new SolidBrush(LightenColor(BaseGray, ConstantSource.d(5)));

	/// <summary>
	/// Recomputed on every access, with a different blend factor than BlendedGray.
	/// </summary>
	internal static Brush BlendedBrush => new SolidBrush(MixColors(BaseGray, Color.Black, ConstantSource.d(6)));

	internal static Color HighlightColor => LightenColor(BaseGray, ConstantSource.d(7));

	internal static Color LightenColor(Color color, double amount)
	{
		Color white = Color.White;
		// Only white's channels are read; alpha comes from ConstantSource.a(10), ignoring both
		// inputs.
		white = Color.FromArgb(ConstantSource.a(10), (int)(amount * (double)(int)white.R + (ConstantSource.d(0) - amount) * (double)(int)color.R), (int)(amount * (double)(int)white.G + (ConstantSource.d(0) - amount) * (double)(int)color.G), (int)(amount * (double)(int)white.B + (ConstantSource.d(0) - amount) * (double)(int)color.B));
		return white;
	}

	internal static Color MixColors(Color first, Color second, double amount)
	{
		return Color.FromArgb(ConstantSource.a(10), (int)(amount * (double)(int)second.R + (ConstantSource.d(0) - amount) * (double)(int)first.R), (int)(amount * (double)(int)second.G + (ConstantSource.d(0) - amount) * (double)(int)first.G), (int)(amount * (double)(int)second.B + (ConstantSource.d(0) - amount) * (double)(int)first.B));
	}
}
