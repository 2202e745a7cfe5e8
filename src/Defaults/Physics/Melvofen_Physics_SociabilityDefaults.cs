/*
 * Holds sociability defaults: a personal space range chosen by the unit name and an age range
 * fixed at 0 to 85. Both fields are marked with FieldKey using PersistMode2.Default2.
 */
using BellaNex.Components.Physics;
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_SociabilityDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal Interval _PersonalSpaceDomain;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _AgeDomain = new Interval(0, 85);

        /// <summary>
        /// An unmatched or differently cased unit leaves the personal space range at the default
        /// Interval value, with both ends zero.
        /// </summary>
        public Melvofen_Physics_SociabilityDefaults(string units)
        {
            if (units == "meter")
            {
                _PersonalSpaceDomain = new Interval(0.5, 1.2);
            }
            else if (units == "foot")
            {
                // The foot range is rounded rather than converted exactly: 0.5 to 1.2 meters is
                // about 1.6 to 3.9 feet.
                _PersonalSpaceDomain = new Interval(2, 4);
            }
            else if(units == "centimeter")
            {
                _PersonalSpaceDomain = new Interval(50, 120);
            }
            else if(units == "inch")
            {
                _PersonalSpaceDomain = new Interval(20, 48);
            }

        }

        public override string ToString()
        {
            return "Melvofen Physics Agent Sociability Defaults";
        }
    }
}
