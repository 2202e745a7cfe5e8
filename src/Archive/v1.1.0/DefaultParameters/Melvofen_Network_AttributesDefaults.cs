/*
 * Holds one default, a dwell time interval set by a field initializer. The only constructor takes
 * no units, so the value never varies by unit system.
 */
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_AttributesDefaults
    {
        // DWELL TIME DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _DwellTime = new Interval(ConstantSource.d(34), ConstantSource.d(24));

        public Melvofen_Network_AttributesDefaults() { }

        public override string ToString()
        {
            return "";
        }
    }
}
