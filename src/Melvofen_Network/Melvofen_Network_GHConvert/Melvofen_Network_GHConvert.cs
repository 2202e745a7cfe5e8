using Grasshopper.Kernel.Types;

using Rhino.Geometry;

internal partial class GooConverter
{
	internal static string ToText(GH_String a) => a.Value;

	internal static double ToDouble(GH_String a, out bool b)
	{
		string input = ToText(a);
		b = double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value);

		return value;
	}

	internal static Interval ToInterval(GH_String a, out bool b)
	{
		string input = ToText(a);
		b = GhValueReader.TryParseInterval(input, out Interval A);

		return A;
	}

	internal static int ToInt(GH_String a, out bool b)
	{
		string input = ToText(a);
		b = int.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out int value);

		return value;
	}

	internal static double NumberToDouble(GH_Number a) => a.Value;

	internal static int NumberToInt(GH_Number a) => (int)a.Value;

	internal static int IntegerToInt(GH_Integer a) => a.Value;

	internal static Interval IntervalToInterval(GH_Interval a) => a.Value;

	internal static GeometryBase BrepToGeometry(GH_Brep a) => a.Value;

	internal static GeometryBase MeshToGeometry(GH_Mesh a) => a.Value;
}
