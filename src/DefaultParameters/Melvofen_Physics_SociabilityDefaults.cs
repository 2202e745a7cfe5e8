/*
 * Provides default sociability ranges. The age range is fixed at 20 to 30, and the personal space
 * range is chosen by the units string.
 */
using Grasshopper.Kernel;
using BellaNex.Constructors.Physics;
using Rhino.Geometry;

namespace BellaNex.DefaultParameters
{
    public class Melvofen_Physics_SociabilityDefaults
    {
        [NickName("PSD")] internal Interval _PersonalSpaceDomain;
        [NickName("AD")] internal Interval _AgeDomain = new Interval(20, 30);
        /// <summary>
        /// Matching is exact; an unmatched or null units string leaves _PersonalSpaceDomain as the
        /// default Interval, 0 to 0.
        /// </summary>
        public Melvofen_Physics_SociabilityDefaults(string units)
        {
            if (units == "m")
            {
                // The casts keep 1/2 and 3/4 fractional, giving 0.5 to 0.75 rather than 0 to 0.
                _PersonalSpaceDomain = new Interval((double)1 / 2, (double)3 / 4);
                return;
            }
            if (units == "ft")
            {
                _PersonalSpaceDomain = new Interval(1.6, 2);
                return;
            }

            if (units == "in")
            {
                _PersonalSpaceDomain = new Interval(20, 24);
                return;
            }

            if (units == "mi")
            {
                _PersonalSpaceDomain = new Interval((double)1 / 3000, (double)1 / 2400);
                return;
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
