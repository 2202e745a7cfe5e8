/*
 * Carries one fixed default for network nodes, a dwell-time range, and labels itself through
 * ToString.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_AttributesDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _DwellTime = new Interval(3, 6);

        public Melvofen_Network_AttributesDefaults() { }

        public override string ToString() { return "Node attributes"; }
    }
}
