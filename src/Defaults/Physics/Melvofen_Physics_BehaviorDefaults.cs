/*
 * Holds default ranges for agent mass, height, base velocity, fitness, awareness and randomness,
 * plus a journey length and a character object. The constructor fills only mass, height and base
 * velocity, from the unit name. Mass stays 40 to 100 in every recognized unit, while height and
 * velocity are scaled to the unit. The other fields keep their initializers whatever the unit is.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_BehaviorDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal Interval _MassDomain;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _HeightDomain;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _BaseVelocityDomain;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _FitnessDomain = new Interval(0, 1);
        [FieldKey(PersistMode2.Default2)]
        internal Interval _Awareness = new Interval(1, -1);
        [FieldKey(PersistMode2.Default2)]
        internal int _JourneyLength = -1;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _Randomness = new Interval(0, 0.2);
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        /// <summary>
        /// An unrecognized or differently cased unit name leaves all three ranges at the default
        /// Interval struct value, which has both ends at zero.
        /// </summary>
        public Melvofen_Physics_BehaviorDefaults(string units)
        {
            if (units == "meter")
            {
                _MassDomain = new Interval(40, 100);
                _HeightDomain = new Interval(1.3, 2.0);
                _BaseVelocityDomain = new Interval(0.8, 1.1);
            }
            else if (units == "foot")
            {
                // In this branch height is set before mass, which has no effect because the
                // assignments are independent.
                _HeightDomain = new Interval(4.4, 6.5);
                _MassDomain = new Interval(40, 100);
                _BaseVelocityDomain = new Interval(2.6, 3.5);
            }
            else if (units == "centimeter")
            {
                _MassDomain = new Interval(40, 100);
                _HeightDomain = new Interval(130, 200);
                // These are the meter values times 100, so 0.8 to 1.1 becomes 80 to 110.
                _BaseVelocityDomain = new Interval(80, 110);
            }
            else if (units == "inch")
            {
                _MassDomain = new Interval(40, 100);
                _HeightDomain = new Interval(51, 79);
                _BaseVelocityDomain = new Interval(31, 43);
            }

        }

        public override string ToString()
        {
            return "Melvofen Physics Agent Behavior Defaults";
        }
    }

}
