/*
 * Holds the seven influence weights used as CA weighting defaults, each set by a field
 * initializer. Both constructors are empty, so the parameterless and units overloads run the same
 * initializers and the units string is ignored.
 */
using System;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
#pragma warning disable CS0169 // Field is never used
    public class Melvofen_CA_WeightingsDefaults
    {
        // WEIGHTING PARAMETERS DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Double _AgeInfluence = ConstantSource.d(3);

        [CategoryTag(PersistMode.Always)]
        internal Double _MassInfluence = ConstantSource.d(43);

        [CategoryTag(PersistMode.Always)]
        internal Double _HeightInfluence = ConstantSource.d(26);

        [CategoryTag(PersistMode.Always)]
        internal Double _TimeMonthInfluence = ConstantSource.d(27);

        /// <summary>
        /// _RandomNoiseInfluence and _DestinationInfluence appear only in this class; the CA
        /// simulation defaults carry the other five weights.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal Double _RandomNoiseInfluence = ConstantSource.d(2);

        [CategoryTag(PersistMode.Always)]
        internal Double _DestinationInfluence = ConstantSource.d(19);

        [CategoryTag(PersistMode.Always)]
        internal Double _MovementHistoryInfluence = ConstantSource.d(18);

        public Melvofen_CA_WeightingsDefaults() { }
        public Melvofen_CA_WeightingsDefaults(string units) { }
        public override string ToString()
        {
            return "";
        }
    }
}
