/*
 * Holds the starting environment values for a new defaults object: grid cell size, month, time of
 * day, noise domain, cell capacity and an agent character. Every field except _GridSize is set by
 * its initializer, and the constructor only picks _GridSize from the units string.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_MilieuDefaults
    {
        //----  PROPERTIES  ----
        [FieldKey(PersistMode2.Default2)]
        internal double _GridSize;

        [FieldKey(PersistMode2.Default2)]
        internal int _Month = ConstantSource.a(16);
        [FieldKey(PersistMode2.Default2)]
        internal int _TimeOfDay = ConstantSource.a(14);
        [FieldKey(PersistMode2.Default2)]
        internal Interval _NoiseDomain = new Interval(ConstantSource.d(51), ConstantSource.d(75));


        [FieldKey(PersistMode2.Default2)]
        internal int _GridCellCapacity = ConstantSource.a(13);

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        /// <summary>
        /// Matching is exact and case-sensitive, and at most one branch can match. A units value
        /// outside the four listed, including null, leaves _GridSize at the double default of 0.
        /// </summary>
        public Melvofen_CA_MilieuDefaults(string units)
        {
            // Default Grid Cell Size
            if(units == "foot")
                _GridSize = ConstantSource.d(62);
            if (units == "meter")
                _GridSize = ConstantSource.d(34);
            if (units == "ft mass")
                _GridSize = ConstantSource.d(37);
            if (units == "m mass")
                _GridSize = ConstantSource.d(24);
        }


        // Returns full display name in Grasshopper
        public override string ToString()
        {
            return "CASenv Default";
        }
    }
}
