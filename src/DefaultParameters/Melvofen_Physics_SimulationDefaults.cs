/*
 * Gathers simulation defaults in one object. Influence weights, timing values and the sociability
 * tolerance are copied from ParamsBuffer at construction. Path offset, target tolerance,
 * trajectory length and program sociability radius are set per units string, with the same values
 * the settings and weightings defaults assign for the same units.
 */
using Grasshopper.Kernel;
using BellaNex.Constructors.Physics;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_SimulationDefaults
    {
        /// <summary>
        /// Unlike the settings defaults, which fix this range at 5 to 9, the interaction time here
        /// is read from ParamsBuffer.
        /// </summary>
        [NickName("IT")] internal Interval _InteractionTime = ParamsBuffer.interactionTime;
        [NickName("NAD")] internal int _NewAgentsDelayTime = ParamsBuffer.newAgentsDelayTime;
        [NickName("ST")] internal double _SociabilityTolerance = ParamsBuffer.sociabilityTolerance;
        [NickName("AI")] internal double _AgeInfluence = ParamsBuffer.ageInfluence;
        [NickName("MI")] internal double _MassInfluence = ParamsBuffer.massInfluence;
        [NickName("HI")] internal double _HeightInfluence = ParamsBuffer.heightInfluence;
        [NickName("TMI")] internal double _TimeMonthInfluence = ParamsBuffer.timeMonthInfluence;
        [NickName("PRI")] internal double _ProgramSociabilityInfluence = ParamsBuffer.programSociabilityInfluence;

        internal int _TrajectoryMaxLength; // PHY SETTINGS
        [NickName("PO")] internal double _PathOffset; // PHY SETTINGS
        [NickName("PSR")] internal double _ProgramSociabilityRadius;
        [NickName("TOL")] internal double _TargetTolerance; // PHY SETTINGS
        internal int _IterationWaitTime = ParamsBuffer.iterationWaitTime; // PHY SETTINGS
        /// <summary>
        /// Base delay time and base weight reuse the new-agent delay and age influence values from
        /// ParamsBuffer.
        /// </summary>
        internal int _BaseDelayTime = ParamsBuffer.newAgentsDelayTime;
        internal double _BaseWeight = ParamsBuffer.ageInfluence;

        /// <summary>
        /// Any units string outside the four cases, null included, leaves the four unit-dependent
        /// fields at 0.
        /// </summary>
        public Melvofen_Physics_SimulationDefaults(string units)
        {
            if (units == "m")
            {
                _PathOffset = (double)2 / 3;
                _TargetTolerance = (double)1 / 2;
                _TrajectoryMaxLength = 500;
                _ProgramSociabilityRadius = 10;
                return;
            }
            if (units == "ft")
            {
                _PathOffset = 2;
                _TargetTolerance = 1.6;
                _TrajectoryMaxLength = 1600;
                _ProgramSociabilityRadius = 34;
                return;
            }
            if (units == "in")
            {
                _PathOffset = 24;
                _TargetTolerance = 20;
                _TrajectoryMaxLength = 20000;
                _ProgramSociabilityRadius = 406;
                return;
            }
            if (units == "mi")
            {
                // The casts keep these divisions in floating point; in integers 1 / 2400 would be
                // 0.
                _PathOffset = (double)1 / 2400;
                _TargetTolerance = (double)1 / 3000;
                _TrajectoryMaxLength = 1;
                _ProgramSociabilityRadius = (double)1 / 6000;
                return;
            }
        }



        public override string ToString()
        {
            return string.Empty;
        }
    }
}
