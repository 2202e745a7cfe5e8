/*
 * Carries default behavior values for network nodes. A base velocity range is picked from the
 * units string given to the constructor, and a fixed awareness range and a new character instance
 * are created for each object.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.CustomObjectClasses;
using Rhino;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_BehaviorDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _BaseVelocityDomain;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _Awareness = new Interval(33, 35);
        [ExposedParameter(ExposedParameterKind.Default)] internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        /// <summary>
        /// Units are matched by exact, case-sensitive comparison: "ft" selects the second branch,
        /// while "feet" or null selects none and leaves _BaseVelocityDomain at the default Interval
        /// value.
        /// </summary>
        public Melvofen_Network_BehaviorDefaults(string units)
        {
            if (units == "m")
            {
                _BaseVelocityDomain = new Interval(2, 5);
            }
            else if (units == "ft")
            {
                _BaseVelocityDomain = new Interval(58, 80);
            }
            else if (units == "mm")
            {
                _BaseVelocityDomain = new Interval(50, 51);
            }
            else if (units == "in")
            {
                _BaseVelocityDomain = new Interval(52, 53);
            }
        }

        public override string ToString() { return "Node BehaviorDefaults"; }
    }
}
