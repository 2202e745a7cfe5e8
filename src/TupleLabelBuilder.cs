/*
 * Builds a multi-line text label from a name, index pair, nickname, point, two values and a count.
 */
using System;

internal static class TupleLabelBuilder
{
    internal static string BuildLabel(string name, System.Tuple<int, int> indices, string nickName, Rhino.Geometry.Point3d point, double firstValue, double secondValue, int count)
    {
        // A null pair leaves the parentheses empty; (3, 7) gives "Param_Point(3, 7)".
        string indexText = indices != null ? $"{indices.Item1}, {indices.Item2}" : "";
        // Each line ends in CRLF, null strings print as empty, and each coordinate and value gets
        // three decimals, so 1.5 prints as "1.500".
        return $"{name ?? ""}\r\n    Param_Point({indexText})\r\n    NickName = {nickName ?? ""},\r\n    Description = {point.X:0.000}, {point.Y:0.000}, {point.Z:0.000},\r\n    {firstValue:0.000}, {secondValue:0.000},\r\n    {count}";
    }
}
