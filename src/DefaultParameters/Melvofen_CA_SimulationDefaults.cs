/*
 * Carries fixed defaults for the agent simulation's input controls. It combines the three settings
 * values and two bounds of Melvofen_CA_SettingsDefaults with five influence weights of
 * Melvofen_CA_WeightingsDefaults, all at the same starting numbers.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_SimulationDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal int _NewAgentsDelayTime = 32;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _SociabilityTolerance = 33;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _InteractionTime = new Interval(5, 9);
        /// <summary>
        /// These weights are separate fields from those in Melvofen_CA_WeightingsDefaults, so
        /// editing a number in one class leaves the other unchanged.
        /// </summary>
        [ExposedParameter(ExposedParameterKind.Default)] internal double _AgeInfluence = 7;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _MassInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _HeightInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _TimeMonthInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _MovementHistoryInfluence = 25;
        internal int lowerBound = 32;
        internal int upperBound = 35;

        public Melvofen_CA_SimulationDefaults(string units) { }

        public override string ToString() { return "Agent simulation UI input defaults"; }
    }
}
