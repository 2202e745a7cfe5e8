/*
 * Gathers default simulation values that overlap the settings and weightings defaults. Its
 * tolerance, interaction time and five influence fields use the same ConstantSource indices as
 * their namesakes there, but each is a separate literal, so changing an index in one class does
 * not change the others. All values come from field initializers.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.CA
{
    public class Melvofen_CA_SimulationDefaults
    {
        //----  PROPERTIES  ----
        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = ConstantSource.d(18);

        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = ConstantSource.d(3);
        [FieldKey(PersistMode2.Default2)]
        internal double _MassInfluence = ConstantSource.d(43);
        [FieldKey(PersistMode2.Default2)]
        internal double _HeightInfluence = ConstantSource.d(26);
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = ConstantSource.d(27);
        /// <summary>
        /// Shares index 18 with _SociabilityTolerance above.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _MovementHistoryInfluence = ConstantSource.d(18);
        [FieldKey(PersistMode2.Default2)]
        internal double _ExternalDataInfluence = ConstantSource.d(3);
        [FieldKey(PersistMode2.Default2)]
        internal double _ExitAwareness = ConstantSource.d(0);

        /// <summary>
        /// As in the settings defaults, these two fields have no FieldKey attribute.
        /// </summary>
        internal int _SlotCount = ConstantSource.a(13);
        internal int _QueueLimit = ConstantSource.a(86);

        public Melvofen_CA_SimulationDefaults(string units)
        {

        }
        public override string ToString()
        {
            return "CASimulation Default";
        }
    }
}
