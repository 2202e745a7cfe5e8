/*
 * Holds the network environment defaults (month, time of day and a noise interval), all from field
 * initializers. These match the CA milieu defaults, except that _TimeOfDay uses index 88 instead
 * of 14 and there are no grid fields.
 */
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_MilieuDefaults
    {
        // ENVIRONMENT DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal int _Month = ConstantSource.a(16);

        [CategoryTag(PersistMode.Always)]
        internal int _TimeOfDay = ConstantSource.a(88);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _NoiseDomain = new Interval(ConstantSource.d(51), ConstantSource.d(75));

        public Melvofen_Network_MilieuDefaults() { }

        public override string ToString()
        {
            return "";
        }
    }
}
