/*
 * Holds the sociability defaults for the CA variant: an age interval and an integer personal space
 * range, both from field initializers. The constructor ignores units, so neither value varies by
 * unit system.
 */
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
#pragma warning disable CS0169 // Field is never used
    public class Melvofen_CA_SociabilityDefaults
    {
        // SOCIABILITY DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _AgeDomain = new Interval(ConstantSource.d(78), ConstantSource.d(77));

        /// <summary>
        /// An int here, whereas the network variant uses an interval that depends on the unit
        /// string.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal int _PersonalSpaceRange = ConstantSource.a(45);

        public Melvofen_CA_SociabilityDefaults(string units)
        {

        }

        public override string ToString()
        {
            return "";
        }
    }
}
