/*
 * Supplies default environment values. Month and time of day are copied from ParamsBuffer at
 * construction, the noise range is fixed at 0.7 to 1.2, and the grid size depends on the units
 * string.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_MilieuDefaults
    {
        [NickName("G")] internal double _GridSize;
        [NickName("M")] internal int _Month = ParamsBuffer.month;
        [NickName("T")] internal int _TimeOfDay = ParamsBuffer.timeOfDay;
        [NickName("ND")] internal Interval _NoiseDomain = new Interval(0.7, 1.2);

        /// <summary>
        /// Grid size stays 0 when the units string matches none of the four cases, for instance
        /// null or "km".
        /// </summary>
        public Melvofen_Physics_MilieuDefaults(string units)
        {
            if (units == "m")
            {
                _GridSize = (double)1 / 14;
                return;
            }
            if (units == "ft")
            {
                _GridSize = 0.4;
                return;
            }
            if (units == "in")
            {
                _GridSize = 5;
                return;
            }
            if (units == "mi")
            {
                _GridSize = (double)1 / 70000;
                return;
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
