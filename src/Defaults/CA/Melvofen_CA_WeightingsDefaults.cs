/*
 * Provides default weights for seven influences, all fixed by field initializers, so both
 * constructors produce identical instances. Five of them (age, mass, height, time/month and
 * movement history) use the same ConstantSource indices as the matching fields in the simulation
 * defaults.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_WeightingsDefaults
    {
        //----  PROPERTIES  ----
        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = ConstantSource.d(3);
        [FieldKey(PersistMode2.Default2)]
        internal double _MassInfluence = ConstantSource.d(43);
        [FieldKey(PersistMode2.Default2)]
        internal double _HeightInfluence = ConstantSource.d(26);
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = ConstantSource.d(27);
        [FieldKey(PersistMode2.Default2)]
        internal double _RandomNoiseInfluence = ConstantSource.d(2);
        [FieldKey(PersistMode2.Default2)]
        internal double _DestinationInfluence = ConstantSource.d(19);
        /// <summary>
        /// Uses index 18, the same index as the sociability tolerance in the settings and
        /// simulation defaults.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _MovementHistoryInfluence = ConstantSource.d(18);

        public Melvofen_CA_WeightingsDefaults()
        {

        }
        public Melvofen_CA_WeightingsDefaults(string units)
        {

        }
        public override string ToString()
        {
            return "CAWeightings Default";
        }
    }
}
