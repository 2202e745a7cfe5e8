/*
 * Default weightings for the physics model: six influence values come from field initializers, and
 * a sociability radius is chosen by a units string. The influences here, such as 43 for mass, are
 * on a different scale from the network weightings' 0.5, 0.3 and 0.25.
 */
namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_WeightingsDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = 3;
        [FieldKey(PersistMode2.Default2)]
        internal double _MassInfluence = 43;
        [FieldKey(PersistMode2.Default2)]
        internal double _HeightInfluence = 26;
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = 27;
        [FieldKey(PersistMode2.Default2)]
        internal double _RandomNoiseInfluence = 2;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityInfluence = 26;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityRadius;
        /// <summary>
        /// The parameterless constructor leaves _ProgramSociabilityRadius at 0.
        /// </summary>
        public Melvofen_Physics_WeightingsDefaults() { }
        /// <summary>
        /// Uses the same case-sensitive radius table as both network classes, so a change must be
        /// made in all three; an unmatched string leaves the radius 0.
        /// </summary>
        public Melvofen_Physics_WeightingsDefaults(string units)
        {
            if (units == "foot")
            {
                _ProgramSociabilityRadius = 5;
            }
            else if (units == "meter")
            {
                _ProgramSociabilityRadius = 1.25;
            }
            else if (units == "inch")
            {
                _ProgramSociabilityRadius = 61.4173228346;
            }
            else if (units == "millimeter")
            {
                _ProgramSociabilityRadius = 1570.3937007874;
            }
        }
        public override string ToString()
        {
            return $"UnitsDefaults";
        }
    }
}
