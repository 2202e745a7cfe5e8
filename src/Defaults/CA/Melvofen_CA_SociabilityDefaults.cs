/*
 * Supplies the default age domain and personal space range, both fixed by field initializers, so
 * every instance starts with the same values.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_SociabilityDefaults
    {
        //----  PROPERTIES  ----
        [FieldKey(PersistMode2.Default2)]
        internal Interval _AgeDomain = new Interval(ConstantSource.d(78), ConstantSource.d(77));

        [FieldKey(PersistMode2.Default2)]
        internal int _PersonalSpaceRange = ConstantSource.a(45);

        public Melvofen_CA_SociabilityDefaults(string units)
        {

        }
        public override string ToString()
        {
            return "CASociability Default";
        }
    }
}
