using System.Drawing;

internal class Palette3
{
	internal static readonly Color BaseGray = Color.FromArgb(ConstantSource.a(10), ConstantSource.a(44), ConstantSource.a(44), ConstantSource.a(44));

	internal static readonly Color ShadedGray = LightenColor(BaseGray, ConstantSource.d(5));

	internal static readonly Color BlendedGray = MixColors(BaseGray, Color.Black, ConstantSource.d(5));

	internal static Brush BaseBrush => new SolidBrush(BaseGray);

	internal static Brush ShadedBrush => new SolidBrush(ShadedGray);

	internal static Color BlendedColor => BlendedGray;

	internal static Color BaseColor => BaseGray;

	internal static Color DarkGrayColor => Color.DarkGray;

	internal static Brush BlackBrush => Brushes.Black;

	internal static Brush WhiteBrush => Brushes.White;

	internal static Brush DimBrush => new SolidBrush(LightenColor(BaseGray, ConstantSource.d(5)));

	internal static Brush BlendedBrush => new SolidBrush(MixColors(BaseGray, Color.Black, ConstantSource.d(6)));

	internal static Color HighlightColor => LightenColor(BaseGray, ConstantSource.d(7));

	internal static Color LightenColor(Color A_0, double A_1)
	{
		Color white = Color.White;
		white = Color.FromArgb(ConstantSource.a(10), (int)(A_1 * (double)(int)white.R + (ConstantSource.d(0) - A_1) * (double)(int)A_0.R), (int)(A_1 * (double)(int)white.G + (ConstantSource.d(0) - A_1) * (double)(int)A_0.G), (int)(A_1 * (double)(int)white.B + (ConstantSource.d(0) - A_1) * (double)(int)A_0.B));
		return white;
	}

	internal static Color MixColors(Color A_0, Color A_1, double A_2)
	{
		return Color.FromArgb(ConstantSource.a(10), (int)(A_2 * (double)(int)A_1.R + (ConstantSource.d(0) - A_2) * (double)(int)A_0.R), (int)(A_2 * (double)(int)A_1.G + (ConstantSource.d(0) - A_2) * (double)(int)A_0.G), (int)(A_2 * (double)(int)A_1.B + (ConstantSource.d(0) - A_2) * (double)(int)A_0.B));
	}
}
