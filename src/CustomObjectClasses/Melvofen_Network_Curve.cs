using System.Drawing;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Network_Curve
    {
        internal Curve _Curve;

        internal int _AgentCount;

        internal Color _Color;
        
        
        /// <summary>
        /// Initializes a new instance of the NetworkCurve class.
        /// </summary>
        /// <param name="curve">The curve associated with the NetworkCurve.</param>
        /// <param name="agentCount">The agent count associated with the NetworkCurve.</param>
        /// <param name="color">The color associated with the NetworkCurve.</param>
        /// <returns>
        /// A new instance of the NetworkCurve class.
        /// </returns>
        public Melvofen_Network_Curve(Curve curve, int agentCount, Color color)
        {
            _Curve = curve;
            _AgentCount = agentCount;
            _Color = color;
        }
    }
}
