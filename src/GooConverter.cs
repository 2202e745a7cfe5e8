/*
 * Converts Grasshopper goo wrappers into plain values. Text goo is parsed with invariant culture,
 * and an out flag reports whether parsing succeeded. Number, integer, interval, brep and mesh goo
 * simply unwrap their Value.
 */
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

internal partial class GooConverter
{
	internal static string ToText(GH_String goo) => goo.Value;

	internal static double ToDouble(GH_String goo, out bool parsed)
	{
		string input = ToText(goo);
		// When parsing fails, parsed is false and the returned value is 0.
		parsed = double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value);

		return value;
	}

	internal static Interval ToInterval(GH_String goo, out bool parsed)
	{
		string input = ToText(goo);
		parsed = GhValueReader.TryParseInterval(input, out Interval A);

		return A;
	}

	internal static int ToInt(GH_String goo, out bool parsed)
	{
		string input = ToText(goo);
		parsed = int.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out int value);

		return value;
	}

	internal static double NumberToDouble(GH_Number goo) => goo.Value;

	/// <summary>
	/// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
	/// </summary>
	internal static int NumberToInt(GH_Number goo) => (int)goo.Value;

	internal static int IntegerToInt(GH_Integer goo) => goo.Value;

	internal static Interval IntervalToInterval(GH_Interval goo) => goo.Value;

	internal static GeometryBase BrepToGeometry(GH_Brep goo) => goo.Value;

	internal static GeometryBase MeshToGeometry(GH_Mesh goo) => goo.Value;
}
