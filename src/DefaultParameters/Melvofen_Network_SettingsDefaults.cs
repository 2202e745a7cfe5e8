/*
 * Carries default simulation settings for network nodes. Delay, tolerance, interaction-time and
 * display-range values are fixed, and a curve discretization value is chosen from the units
 * string. The parameterless constructor leaves _Display_CurveDiscretization at 0, so callers that
 * need a unit-based value use the string overload.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_SettingsDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal int _NewAgentsDelayTime = 32;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _SociabilityTolerance = 33;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _InteractionTime = new Interval(5, 9);
        /// <summary>
        /// Unlike the surrounding fields, these two bounds carry no ExposedParameter attribute.
        /// </summary>
        internal int lowerBound = 32;
        internal int upperBound = 35;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _Display_MinMaxRange = new Interval(5,14);
        [ExposedParameter(ExposedParameterKind.Default)] internal double _Display_CurveDiscretization;

        public Melvofen_Network_SettingsDefaults() { }

        /// <summary>
        /// A units string other than the four exact matches also leaves the value at 0.
        /// </summary>
        public Melvofen_Network_SettingsDefaults(string units)
        {
            if (units == "m")
            {
                _Display_CurveDiscretization = 0.05;
            }

            else if (units == "ft")
            {
                _Display_CurveDiscretization = 0.8;
            }

            else if (units == "mm")
            {
                _Display_CurveDiscretization = 50;
            }

            else if (units == "in")
            {
                _Display_CurveDiscretization = 2;
            }
        }

        public override string ToString() { return "Node simulation settings"; }
    }
}
