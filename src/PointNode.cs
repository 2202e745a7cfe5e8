/*
 * Holds a Rhino point with level and order values, linkable to neighbouring nodes in both
 * directions.
 */
using Rhino.Geometry;

internal class PointNode
{
    internal Point3d Position;
    internal PointNode Previous;
    internal PointNode Next;
    internal int Order;
    internal int Level;

    /// <summary>
    /// Previous and Next stay null until set from outside the constructor.
    /// </summary>
    internal PointNode(Point3d position, int level, int order)
    {
        this.Level = level;
        this.Order = order;
        this.Position = position;
    }
}
