/*
 * Carries default settings for the agent grid. Month, time of day, a noise range, a per-cell
 * capacity and a character instance come from initializers, while the grid size is chosen from the
 * units string given to the constructor.
 */
using BellaNex.CustomObjectClasses;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_CA_MilieuDefaults
    {
        [ExposedParameter(ExposedParameterKind.Default)] internal double _GridSize;
        [ExposedParameter(ExposedParameterKind.Default)] internal int _Month = 7;
        [ExposedParameter(ExposedParameterKind.Default)] internal int _TimeOfDay = 2;
        [ExposedParameter(ExposedParameterKind.Default)] internal Interval _NoiseDomain = new Interval(30, 38);
        [ExposedParameter(ExposedParameterKind.Default)] internal int _GridCellCapacity = 32;
        /// <summary>
        /// Each instance creates its own Melvofen_Character, so two default sets never share one
        /// character object.
        /// </summary>
        [ExposedParameter(ExposedParameterKind.Default)] internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        /// <summary>
        /// A units string that matches none of the four branches leaves _GridSize at 0.
        /// </summary>
        public Melvofen_CA_MilieuDefaults(string units)
        {
            if (units == "m")
            {
                _GridSize = 43;
            }
            else if (units == "ft")
            {
                _GridSize = 141;
            }
            else if (units == "mm")
            {
                _GridSize = 44;
            }
            else if (units == "in")
            {
                _GridSize = 28;
            }
        }

        public override string ToString() { return "Agent milieu"; }
    }
}
