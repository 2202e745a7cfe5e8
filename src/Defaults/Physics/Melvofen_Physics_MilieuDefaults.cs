/*
 * Holds environment defaults: month 6, time of day 2, a noise range of 0 to 1, and a grid size
 * chosen by the unit name passed to the constructor. Every field is marked with FieldKey using
 * PersistMode2.Default2.
 */
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_MilieuDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal int _Month = 6;
        [FieldKey(PersistMode2.Default2)]
        internal int _TimeOfDay = 2;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _NoiseDomain = new Interval(0, 1.0);
        [FieldKey(PersistMode2.Default2)]
        internal double _GridSize = 0;

        /// <summary>
        /// Only the grid size depends on the unit. An exact match is required, so any other string,
        /// including null, leaves it at 0.
        /// </summary>
        public Melvofen_Physics_MilieuDefaults(string units)
        {
            if (units == "foot")
            {
                _GridSize = 11;
            }
            else if (units == "meter")
            {
                _GridSize = 13;
            }
            else if (units == "centimeter")
            {
                _GridSize = 25;
            }
            else if (units == "inch")
            {
                _GridSize = 7;
            }

        }


        public override string ToString()
        {
            return "MelvofenAgentMilieuParameters";
        }

    }
}
