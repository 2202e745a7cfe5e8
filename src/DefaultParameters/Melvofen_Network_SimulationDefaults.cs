/*
 * Carries default input values for the node simulation. Delay, tolerance, interaction-time,
 * weight, bound and display-range values are fixed, and three unit-dependent numbers are set by
 * the constructor. Each units branch sets _ProgramSociabilityRadius, _Display_CurveDiscretization
 * and unitFactor together, so one string always takes all three from the same branch.
 */
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_SimulationDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal int _NewAgentsDelayTime = 32;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _SociabilityTolerance = 33;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _InteractionTime = new Interval(5, 9);
        [ExposedParameter(ExposedParameterKind.Default)] internal double _AgeInfluence = 7;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _TimeMonthInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _ProgramSociabilityInfluence = 11;
        /// <summary>
        /// lowerBound, upperBound, displayRange and unitFactor lack the ExposedParameter attribute;
        /// displayRange starts equal to _Display_MinMaxRange in Melvofen_Network_SettingsDefaults.
        /// </summary>
        internal int lowerBound = 32;
        internal int upperBound = 35;
        internal Interval displayRange = new Interval(5, 14);
        [ExposedParameter(ExposedParameterKind.Default)] internal double _Display_CurveDiscretization;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _ProgramSociabilityRadius;
        internal int unitFactor;

        /// <summary>
        /// For "mm" the branch gives radius 22, discretization 50 and unitFactor 19. An unmatched
        /// or null string leaves both doubles at 0.0 and unitFactor at 0.
        /// </summary>
        public Melvofen_Network_SimulationDefaults(string units)
        {
            if (units == "m")
            {
                _ProgramSociabilityRadius = 0.55;
                _Display_CurveDiscretization = 0.05;
                unitFactor = 29;
            }

            else if (units == "ft")
            {
                _ProgramSociabilityRadius = 1.76;
                _Display_CurveDiscretization = 0.8;
                unitFactor = 13;
            }

            else if (units == "mm")
            {
                _ProgramSociabilityRadius = 22;
                _Display_CurveDiscretization = 50;
                unitFactor = 19;
            }

            else if (units == "in")
            {
                _ProgramSociabilityRadius = 45;
                _Display_CurveDiscretization = 2;
                unitFactor = 20;
            }
        }

        public override string ToString() { return "Node simulation UI input defaults"; }
    }
}
