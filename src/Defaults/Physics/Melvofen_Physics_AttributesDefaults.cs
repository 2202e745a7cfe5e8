/*
 * Holds default agent attribute values: a delay time fixed at 10 and a sociability radius picked
 * by the unit name given to the constructor. Both fields carry the FieldKey attribute with
 * PersistMode2.Default2.
 */
using Rhino.Geometry;
using BellaNex.Domain.Common;

namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_AttributesDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityRadius = 0.0;
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = 10;

        /// <summary>
        /// Leaves the radius at 0.0 and the delay at 10.
        /// </summary>
        public Melvofen_Physics_AttributesDefaults() { }
        /// <summary>
        /// Matching is exact and case-sensitive, so "Meter", null or any other string leaves the
        /// radius at 0.0.
        /// </summary>
        public Melvofen_Physics_AttributesDefaults(string units)
        {
            if (units == "meter")
                _ProgramSociabilityRadius = 0.85;
            else if (units == "foot")
                _ProgramSociabilityRadius = 8.85;
            else if (units == "centimeter") 
                _ProgramSociabilityRadius = 35.0;
            else if (units == "inch")
                _ProgramSociabilityRadius = 22.0;
        }

        public override string ToString()
        {
            return "Melvofen Physics Agent Attributes Defaults";
        }

    }
}
