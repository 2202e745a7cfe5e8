/*
 * Carries fixed milieu defaults for network nodes: month, time of day and noise range. It has no
 * unit-dependent field, so its constructor takes no arguments.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_MilieuDefaults
    {
       [ExposedParameter(ExposedParameterKind.Default)] internal int _Month = 7;
       [ExposedParameter(ExposedParameterKind.Default)] internal int _TimeOfDay = 44;
       [ExposedParameter(ExposedParameterKind.Default)] internal Interval _NoiseDomain = new Interval(30, 38);

       public Melvofen_Network_MilieuDefaults() { }

       public override string ToString() { return "Node milieu"; }
    }
}
