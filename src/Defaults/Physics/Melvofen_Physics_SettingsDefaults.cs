/*
 * Holds simulation settings. The constructor picks path offset, target tolerance and step limit
 * from the unit name, while delay, wait time, sociability tolerance, interaction time, speed
 * factor and retry count are fixed. StepLimit, SpeedFactor and RetryCount have no FieldKey
 * attribute, unlike the other fields.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BellaNex.Domain.CA;
using BellaNex.Domain.Common;
using BellaNex.Domain.Physics;
using Rhino.Geometry;

namespace BellaNex.Defaults.Physics
{
    public class Melvofen_Physics_SettingsDefaults
    {
        [FieldKey(PersistMode2.Default2)]
        internal double _PathOffset = 0.0;
        [FieldKey(PersistMode2.Default2)]
        internal double _TargetTolerance = 0.0;
        /// <summary>
        /// It has no initializer, so it stays 0 after the parameterless constructor or when the
        /// unit name is not matched.
        /// </summary>
        internal int StepLimit;
        [FieldKey(PersistMode2.Default2)]
        internal int _NewAgentsDelayTime = 10;
        [FieldKey(PersistMode2.Default2)]
        internal int _IterationWaitTime = 50;
        [FieldKey(PersistMode2.Default2)]
        internal double _SociabilityTolerance = 0.6;
        [FieldKey(PersistMode2.Default2)]
        internal Interval _InteractionTime = new Interval(15, 25);
        internal double SpeedFactor = 0.15;
        internal int RetryCount = 10;

        /// <summary>
        /// Leaves path offset, target tolerance and StepLimit at 0 and keeps the other
        /// initializers.
        /// </summary>
        public Melvofen_Physics_SettingsDefaults() { }
        public Melvofen_Physics_SettingsDefaults(string units)
        {
            if (units == "meter")
            {
                _PathOffset = 0.35;
                _TargetTolerance = 0.5;
                StepLimit = 11;
            }
            else if (units == "foot")
            {
                // These are the meter values times 3.3: 0.35 × 3.3 = 1.155 and 0.5 × 3.3 = 1.65.
                // StepLimit stays the same as for meters.
                _PathOffset = 1.155;
                _TargetTolerance = 1.65;
                StepLimit = 11;

            }
            else if(units == "centimeter")
            {
                _PathOffset = 35;
                _TargetTolerance = 50;
                // Unlike the offsets, the step limit does not follow a unit conversion: it is 33
                // here and 66 for inches, against 11 for meters and feet.
                StepLimit = 33;
            }
            else if(units == "inch")
            {
                _PathOffset = 12;
                _TargetTolerance = 20;
                StepLimit = 66;
            }

        }

        public override string ToString()
        {
            return "Melvofen Physics Simulation Data";
        }
    }
}
