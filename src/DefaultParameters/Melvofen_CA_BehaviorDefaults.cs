/*
 * Carries default agent behavior ranges. The mass and height ranges are picked from a units
 * string, and the awareness and randomness ranges are fixed by their initializers. Callers pass
 * the units string to the constructor, and the matching branch fills the two unit-dependent
 * fields.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.CustomObjectClasses;
using Rhino;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_BehaviorDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _MassDomain;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _HeightDomain;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _Awareness = new Interval(33, 35);
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _Randomness = new Interval(0, 27);

        /// <summary>
        /// Matching is exact and case-sensitive: "m" takes the first branch, while "M", "cm" or
        /// null match none, so _MassDomain and _HeightDomain keep the default Interval value.
        /// </summary>
        public Melvofen_CA_BehaviorDefaults(string units)
        {
            if (units == "m")
            {
                _MassDomain = new Interval(23, 24);
                _HeightDomain = new Interval(36, 37);
            }
            else if (units == "ft")
            {
                _MassDomain = new Interval(23, 24);
                _HeightDomain = new Interval(12, 3);
            }
            else if (units == "mm")
            {
                _MassDomain = new Interval(38, 39);
                _HeightDomain = new Interval(40, 41);
            }
            else if (units == "in")
            {
                _MassDomain = new Interval(38, 39);
                _HeightDomain = new Interval(42, 43);
            }
        }

        public override string ToString() { return "Agent BehaviorDefaults"; }
    }
}
