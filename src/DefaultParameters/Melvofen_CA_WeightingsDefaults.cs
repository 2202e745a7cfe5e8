/*
 * Carries seven fixed influence weights for agents, all set by initializers, and labels itself
 * through ToString; neither constructor changes these values.
 */
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_WeightingsDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal double _AgeInfluence = 7;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _MassInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _HeightInfluence = 10;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _TimeMonthInfluence = 10;
        /// <summary>
        /// _RandomNoiseInfluence and _DestinationInfluence appear only here, while
        /// Melvofen_CA_SimulationDefaults repeats the other five weights with the same starting
        /// values.
        /// </summary>
        [ExposedParameter(ExposedParameterKind.Default)] internal double _RandomNoiseInfluence = 8;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _DestinationInfluence = 9;
        [ExposedParameter(ExposedParameterKind.Default)] internal double _MovementHistoryInfluence = 25;

        public Melvofen_CA_WeightingsDefaults() { }

        public Melvofen_CA_WeightingsDefaults(string units) { }

        public override string ToString() { return "Agent weightings"; }
    }
}
