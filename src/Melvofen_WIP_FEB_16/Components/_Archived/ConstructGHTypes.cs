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

    internal static int ParseInt(GH_String goo, out bool success)
    {
        string inpt_str = goo.Value;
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
