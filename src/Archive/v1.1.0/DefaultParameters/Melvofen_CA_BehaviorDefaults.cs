/*
 * Builds the behavior defaults for the CA variant, choosing mass and height ranges by unit system.
 * _Awareness and _Randomness come from field initializers, which run before the constructor body,
 * so they are the same for every unit string. The constructor first matches units against three
 * constant unit names in a switch, then against one further name given by StringLookup.j. A string
 * matching none of them leaves _MassDomain and _HeightDomain as default Interval values with both
 * ends zero.
 */
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_CA_BehaviorDefaults
    {
        // SOCIABILITY DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _Awareness = new Interval(ConstantSource.d(18), ConstantSource.d(59));

        // RANDOMNESS DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _Randomness = new Interval(ConstantSource.d(8), ConstantSource.d(1));

        // SIZE DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _MassDomain;

        // HEIGHT DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _HeightDomain;

        public Melvofen_CA_BehaviorDefaults(string units)
        {

            // Each matching case assigns both domains and returns, so the check after the switch
            // runs only when none of the three constants matched.
            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
                    _HeightDomain = new Interval(ConstantSource.d(60), ConstantSource.d(61));
                    return;
                
                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _MassDomain = new Interval(ConstantSource.d(36), ConstantSource.d(37));
                    _HeightDomain = new Interval(ConstantSource.d(10), ConstantSource.d(19));
                    return;
                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                    _HeightDomain = new Interval(ConstantSource.d(67), ConstantSource.d(68));
                    return;

            }

            // This is an if rather than a case because a method result is not a compile-time
            // constant and cannot be a case label.
            if (units == StringLookup.j("", 62588))
            {
                _MassDomain = new Interval(ConstantSource.d(65), ConstantSource.d(66));
                _HeightDomain = new Interval(ConstantSource.d(71), ConstantSource.d(72));
            }

        }

        public override string ToString()
        {
            return "";
        }
    }
}
