/*
 * Carries sociability defaults for network nodes: a fixed age range, and a personal-space range
 * chosen from the units string passed to the constructor.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_SociabilityDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _AgeDomain = new Interval(27, 28);
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _PersonalSpaceDomain;

        /// <summary>
        /// Comparison is exact and case-sensitive, so "in" yields the range 36.9 to 37.03, while
        /// "IN" or any other string leaves _PersonalSpaceDomain at the default Interval value.
        /// </summary>
        public Melvofen_Network_SociabilityDefaults(string units)
        {
            if (units == "m")
            {
                _PersonalSpaceDomain = new Interval(9, 13);
            }
            else if (units == "ft")
            {
                _PersonalSpaceDomain = new Interval(30, 35);
            }
            else if (units == "mm")
            {
                _PersonalSpaceDomain = new Interval(1006, 1077);
            }
            else if (units == "in")
            {
                _PersonalSpaceDomain = new Interval(36.9, 37.03);
            }
        }

        public override string ToString() { return "Node sociability"; }
    }
}
