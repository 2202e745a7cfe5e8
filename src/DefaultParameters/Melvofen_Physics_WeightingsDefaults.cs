/*
 * Holds default physics weightings. Six influence weights, including random noise, are copied from
 * ParamsBuffer when an instance is created. The program sociability radius comes from a units
 * string, using the same per-unit values as the network weighting defaults.
 */
using Grasshopper.Kernel;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_WeightingsDefaults
    {
        [NickName("AI")] internal double _AgeInfluence = ParamsBuffer.ageInfluence;
        [NickName("MI")] internal double _MassInfluence = ParamsBuffer.massInfluence;
        [NickName("HI")] internal double _HeightInfluence = ParamsBuffer.heightInfluence;
        [NickName("TMI")] internal double _TimeMonthInfluence = ParamsBuffer.timeMonthInfluence;
        [NickName("RNI")] internal double _RandomNoiseInfluence = ParamsBuffer.randomNoiseInfluence;
        [NickName("PRI")] internal double _ProgramSociabilityInfluence = ParamsBuffer.programSociabilityInfluence;

        [NickName("PSR")] internal double _ProgramSociabilityRadius;

        /// <summary>
        /// Leaves _ProgramSociabilityRadius at 0, as does any units string the other constructor
        /// does not match.
        /// </summary>
        public Melvofen_Physics_WeightingsDefaults()
        {
        }

        public Melvofen_Physics_WeightingsDefaults(string units)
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
                // Gives a radius of about 0.000167.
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
