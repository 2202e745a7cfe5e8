/*
 * Holds a path curve with an agent count and a display colour, all set once by the constructor and
 * exposed as internal fields.
 */
using Rhino.Geometry;
using System.Drawing;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Network_Curve
    {
        internal Curve PathCurve;
        internal int AgentCount;
        internal Color DisplayColor;
        public Melvofen_Network_Curve(Curve curve, int agentCount, Color color)
        {
            this.PathCurve = curve;
            this.DisplayColor = color;
            AgentCount = agentCount;
        }
    }
}
