/*
 * Builds the network sociability defaults. _AgeDomain is set by a field initializer and is the
 * same for every unit string. _PersonalSpaceDomain is picked by the constructor, either from three
 * constant unit names in a switch or from one further name given by StringLookup.j. A string
 * matching none of them leaves _PersonalSpaceDomain as a default Interval with both ends zero.
 */
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_SociabilityDefaults
    {
        // SOCIABILITY DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _AgeDomain = new Interval(ConstantSource.d(78), ConstantSource.d(77));

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _PersonalSpaceDomain;

        public Melvofen_Network_SociabilityDefaults(string units)
        {

            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _PersonalSpaceDomain = new Interval(ConstantSource.d(79), ConstantSource.d(60));
                    return;

                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _PersonalSpaceDomain = new Interval(ConstantSource.d(3), ConstantSource.d(10));
                    return;

                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _PersonalSpaceDomain = new Interval(ConstantSource.d(80), ConstantSource.d(81));
                    return;
            }

            // This check follows the switch because a call result cannot be a case label, and it
            // runs only when no case returned.
            if (units == StringLookup.j("", 62507))
            {
                _PersonalSpaceDomain = new Interval(ConstantSource.d(82), ConstantSource.d(83));
            }
        }

        public override string ToString()
        {
            return "";
        }
    }
}
