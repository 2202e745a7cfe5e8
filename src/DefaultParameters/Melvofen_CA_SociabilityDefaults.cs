/*
 * Carries fixed sociability defaults for agents, an age range and a personal-space value, and
 * labels itself through ToString.
 */
using BellaNex.CustomObjectClasses;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_SociabilityDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _AgeDomain = new Interval(27, 28);
        [ExposedParameter(ExposedParameterKind.Default)] internal int _PersonalSpaceRange = 6;

        public Melvofen_CA_SociabilityDefaults(string units) { }

        public override string ToString() { return "Agent sociability"; }
    }
}
