/*
 * Carries fixed defaults for agent simulation settings: a delay, a tolerance, an interaction-time
 * range and two integer bounds.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_SettingsDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal int _NewAgentsDelayTime = 32;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _SociabilityTolerance = 33;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _InteractionTime = new Interval(5, 9);
        /// <summary>
        /// Unlike the fields above, these bounds carry no ExposedParameter attribute.
        /// </summary>
        internal int lowerBound = 32;
        internal int upperBound = 35;

        public Melvofen_CA_SettingsDefaults() { }

        public Melvofen_CA_SettingsDefaults(string units) { }

        public override string ToString() { return "Agent simulation settings"; }
    }
}
