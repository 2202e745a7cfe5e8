/*
 * Keeps default values for the new-agent delay, sociability tolerance, interaction time, slot
 * count and queue limit. All of them are set by field initializers, so both constructors yield the
 * same values.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_SettingsDefaults
    {
        //----  PROPERTIES  ----
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = ConstantSource.a(13);

        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = ConstantSource.d(18);

        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        /// <summary>
        /// _SlotCount and _QueueLimit carry no FieldKey attribute, unlike the fields above.
        /// </summary>
        internal int _SlotCount = ConstantSource.a(13);
        internal int _QueueLimit = ConstantSource.a(86);

        public Melvofen_CA_SettingsDefaults()
        {

        }
        public Melvofen_CA_SettingsDefaults(string units)
        {

        }
        public override string ToString()
        {
            return "CASettings Default";
        }
    }
}
