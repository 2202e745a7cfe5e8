/*
 * Holds the simulation defaults for the CA variant. It combines the social behavior fields of the
 * CA settings defaults with the age, mass, height, month and movement history influences of the CA
 * weightings defaults, using the same ConstantSource.d and ConstantSource.a indices as those
 * classes. The constructor ignores units, so the values never vary by unit system.
 */
using Rhino.Geometry;
using System;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_CA_SimulationDefaults
    {
        // SOCIAL BEHAVIOR DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Int32 _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal Double _SociabilityTolerance = ConstantSource.d(18);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        // WEIGHTING PARAMETERS DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Double _AgeInfluence = ConstantSource.d(3);

        [CategoryTag(PersistMode.Always)]
        internal Double _MassInfluence = ConstantSource.d(43);

        [CategoryTag(PersistMode.Always)]
        internal Double _HeightInfluence = ConstantSource.d(26);

        [CategoryTag(PersistMode.Always)]
        internal Double _TimeMonthInfluence = ConstantSource.d(27);

        [CategoryTag(PersistMode.Always)]
        internal Double _MovementHistoryInfluence = ConstantSource.d(18);

        /// <summary>
        /// Unlike the underscored fields, MaxAgents and TickCount carry no CategoryTag attribute.
        /// </summary>
        internal int MaxAgents = ConstantSource.a(13);

        internal int TickCount = ConstantSource.a(86);

        public Melvofen_CA_SimulationDefaults(string units) { }
        public override string ToString()
        {
            return "";
        }
    }
}
