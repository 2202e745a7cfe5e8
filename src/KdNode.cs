/*
 * Binary tree node holding a point, the axis index it splits on, its depth, and two child links.
 */
using Rhino.Geometry;

internal class KdNode
{
    internal Point3d Location;
    internal KdNode Left;
    internal KdNode Right;
    internal int Depth;
    internal int Axis;

    internal KdNode(Point3d location, int axis, int depth)
    {
        this.Location = location;
        this.Axis = axis;
        this.Depth = depth;
    }
}
