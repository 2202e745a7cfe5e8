/*
 * Holds simulation defaults. It repeats the per-unit target tolerance, path offset and step limit
 * of the settings defaults class with the same values, and adds fixed influence weights and
 * warmup, recording and decay values. The interaction time range here is 10 to 20, while the
 * settings class uses 15 to 25. There is no parameterless constructor, so a unit string must
 * always be given.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.Components.Physics;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Defaults.Physics
{ 
    public class Melvofen_Physics_SimulationDefaults
    {
        
        [FieldKey(PersistMode2.Default2)]
        internal double _TargetTolerance = 0.0;
        [FieldKey(PersistMode2.Default2)]
        internal double _PathOffset = 0.0;
        /// <summary>
        /// It has no FieldKey attribute and no initializer, so an unmatched unit name leaves it at
        /// 0.
        /// </summary>
        internal int StepLimit;
        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = 0.6;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(10, 20);
        /// <summary>
        /// The six influence weights add up to 1.5 (0.15 + 0.4 + 0.25 + 0.15 + 0.4 + 0.15), not to
        /// 1.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal double _AgeInfluence = 0.15;
        [FieldKey(PersistMode2.Default2)]
        internal double _MassInfluence = 0.4;
        [FieldKey(PersistMode2.Default2)]
        internal double _HeightInfluence = 0.25;
        [FieldKey(PersistMode2.Default2)]
        internal double _TimeMonthInfluence = 0.15;
        [FieldKey(PersistMode2.Default2)]
        internal double _ProgramSociabilityInfluence = 0.4;
        [FieldKey(PersistMode2.Default2)]
        internal double _ExternalDataInfluence = 0.15;
        /// <summary>
        /// These three fields have no FieldKey attribute, unlike the tolerance and influence
        /// fields.
        /// </summary>
        internal int WarmupSteps = 10;
        internal int RecordInterval = 50;
        internal double DecayRate = 0.15;

        /// <summary>
        /// Unit matching is exact and case-sensitive. With any other string, tolerance and offset
        /// stay 0.0 and StepLimit stays 0.
        /// </summary>
        public Melvofen_Physics_SimulationDefaults(string units)
        {
            if (units == "meter")
            {
                _TargetTolerance = 0.5;
                _PathOffset = 0.35;
                StepLimit = 11;
            }
            else if (units == "foot")
            {
                // Matches the meter values times 3.3, the same as the foot branch of the settings
                // defaults class.
                _TargetTolerance = 1.65;
                _PathOffset = 1.155;
                StepLimit = 11;

            }
            else if(units == "centimeter")
            {
                _TargetTolerance = 50;
                _PathOffset = 35;
                StepLimit = 33;

            }
            else if(units == "inch")
            {
                _TargetTolerance = 20;
                _PathOffset = 12;
                StepLimit = 66;
            }

        }

        public override string ToString()
        {
            return "Melvofen Physics Simulation Data";
        }
    }
}
