/*
 * Gives default physics settings. The interaction time range is fixed at 5 to 9, and timing and
 * tolerance values are copied from ParamsBuffer at construction. Path offset, target tolerance and
 * maximum trajectory length follow the units string, and the parameterless constructor leaves
 * those three at 0.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_SettingsDefaults
    {
        [NickName("IT")] internal Interval _InteractionTime = new Interval(5, 9);

        [NickName("PO")] internal double _PathOffset;
        [NickName("NAD")] internal int _NewAgentsDelayTime = ParamsBuffer.newAgentsDelayTime;
        [NickName("TOL")] internal double _TargetTolerance;
        [NickName("WT")] internal int _IterationWaitTime = ParamsBuffer.iterationWaitTime;
        [NickName("ST")] internal double _SociabilityTolerance = ParamsBuffer.sociabilityTolerance;
        internal int _TrajectoryMaxLength;
        /// <summary>
        /// Starts from the same ParamsBuffer value as the age influence weight, just as
        /// _BaseDelayTime below starts from the same value as _NewAgentsDelayTime.
        /// </summary>
        internal double _BaseWeight = ParamsBuffer.ageInfluence;
        internal int _BaseDelayTime = ParamsBuffer.newAgentsDelayTime;

        public Melvofen_Physics_SettingsDefaults()
        {

        }
        /// <summary>
        /// Exact string matching; an unmatched units value leaves the three unit-dependent fields
        /// at 0.
        /// </summary>
        public Melvofen_Physics_SettingsDefaults(string units)
        {
            if (units == "m")
            {
                // The casts force floating division; integer 2 / 3 and 1 / 2 would both give 0.
                _PathOffset = (double)2 / 3;
                _TargetTolerance = (double)1 / 2;
                _TrajectoryMaxLength = 500;
                return;
            }
            if (units == "ft")
            {
                _PathOffset = 2;
                _TargetTolerance = 1.6;
                _TrajectoryMaxLength = 1600;
                return;
            }
            if (units == "in")
            {
                _PathOffset = 24;
                _TargetTolerance = 20;
                _TrajectoryMaxLength = 20000;
                return;
            }
            if (units == "mi")
            {
                _PathOffset = (double)1 / 2400;
                _TargetTolerance = (double)1 / 3000;
                _TrajectoryMaxLength = 1;
                return;
            }
        }
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
