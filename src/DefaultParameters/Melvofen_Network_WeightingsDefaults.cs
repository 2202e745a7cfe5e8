/*
 * Holds default network weighting values. The three influence weights are copied from ParamsBuffer
 * when an instance is created, and the program sociability radius is picked from a units string. A
 * null or unrecognised units string, or the parameterless constructor, leaves the radius at 0.
 */
using Grasshopper.Kernel;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Network_WeightingsDefaults
    {
        [NickName("AI")] internal double _AgeInfluence = ParamsBuffer.ageInfluence;
        [NickName("TMI")] internal double _TimeMonthInfluence = ParamsBuffer.timeMonthInfluence;
        [NickName("PRI")] internal double _ProgramSociabilityInfluence = ParamsBuffer.programSociabilityInfluence;

        [NickName("PSR")] internal double _ProgramSociabilityRadius;

        public Melvofen_Network_WeightingsDefaults()
        {
        }

        /// <summary>
        /// Units are matched by exact, case-sensitive comparison, so for example "M" matches no
        /// branch and the radius stays 0.
        /// </summary>
        public Melvofen_Network_WeightingsDefaults(string units)
        {
            if (units == "m")
            {
                _ProgramSociabilityRadius = 10;
                return;
            }
            if (units == "ft")
            {
                _ProgramSociabilityRadius = 34;
                return;
            }
            if (units == "in")
            {
                _ProgramSociabilityRadius = 406;
                return;
            }
            if (units == "mi")
            {
                _ProgramSociabilityRadius = (double)1.0 / 6000;
                return;
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
