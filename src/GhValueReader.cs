/*
 * Unwraps Grasshopper goo values into plain numbers, text, intervals and geometry. The Parse
 * methods read text with the invariant culture, so a period is always the decimal point, and they
 * report failure through the out flag while returning the type's default value. The Read methods,
 * NumberConstants and ReadMesh just take the wrapped Value, and the last two hand back their Brep
 * or Mesh as GeometryBase.
 */
using System.Linq;

using G = Grasshopper;
using GH = Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

internal partial class GhValueReader
{
    internal static string ReadText(GH_String goo)
    {
        return goo.Value;
    }

    internal static double ParseDouble(GH_String goo, out bool success)
    {
        string inpt_str = goo.Value;
        // NumberStyles.Any also allows surrounding whitespace, signs, exponents and thousands
        // separators; on failure output is 0.
        bool cast_successfull = double.TryParse(
            inpt_str,
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture,
            out double output);

        success = cast_successfull;
        return output;
    }

    internal static Interval ParseInterval(GH_String goo, out bool success)
    {
        string inpt_str = goo.Value;
        bool cast_successfull = TryParseInterval(inpt_str, out Interval output);

        success = cast_successfull;
        return output;
    }

    // Reads an interval as Grasshopper writes it ("0 To 10"), or as two numbers joined by a comma.
    internal static bool TryParseInterval(string text, out Interval interval)
    {
        interval = default(Interval);
        if (string.IsNullOrWhiteSpace(text)) return false;
        // The "to" separator must have whitespace on both sides and ignores case, while a comma
        // may have optional spaces: "0 To 10" and "2.5, 7" both split into two parts.
        string[] parts = System.Text.RegularExpressions.Regex.Split(text.Trim(), @"\s+[Tt][Oo]\s+|\s*,\s*");
        // A single number or "1 to 2 to 3" fails here.
        if (parts.Length != 2) return false;
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Any, culture, out double t0)) return false;
        if (!double.TryParse(parts[1], System.Globalization.NumberStyles.Any, culture, out double t1)) return false;
        // Bounds keep their given order, so "10 To 0" gives a decreasing interval.
        interval = new Interval(t0, t1);
        return true;
    }

    internal static int ParseInt(GH_String goo, out bool success)
    {
        string inpt_str = goo.Value;
        // NumberStyles.Integer rejects decimals such as "2.5".
        bool cast_successfull = int.TryParse(
            inpt_str,
            System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture,
            out int output);

        success = cast_successfull;
        return output;
    }

    internal static double ReadDouble(GH_Number goo)
    {
        return goo.Value;
    }

    internal static int ReadNumberAsInt(GH_Number goo)
    {
        double temp = goo.Value;
        // The cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
        int output = (int)temp;
        return output;
    }

    internal static int ReadInteger(GH_Integer goo)
    {
        return goo.Value;
    }

    internal static Interval ReadInterval(GH_Interval goo)
    {
        return goo.Value;
    }

    internal static GeometryBase NumberConstants(GH_Brep goo)
    {
        Brep temp = goo.Value;
        GeometryBase output = temp;
        return output;
    }

    internal static GeometryBase ReadMesh(GH_Mesh goo)
    {
        Mesh temp = goo.Value;
        GeometryBase output = temp;
        return output;
    }
}
