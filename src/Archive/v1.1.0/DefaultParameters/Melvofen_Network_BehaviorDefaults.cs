/*
 * Builds the behavior defaults for the network variant. _Awareness and _AgentCharacter come from
 * field initializers and are the same for every unit string. _BaseVelocityDomain is chosen by the
 * constructor, either from three constant unit names in a switch or from one more name given by
 * StringLookup.j. A string matching none of them leaves it as a default Interval with both ends
 * zero.
 */
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_BehaviorDefaults
    {
        /// <summary>
        /// Only the constructor assigns this field.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _BaseVelocityDomain;

        // SOCIABILITY DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _Awareness = new Interval(ConstantSource.d(18), ConstantSource.d(59));

        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();

        public Melvofen_Network_BehaviorDefaults(string units)
        {

            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _BaseVelocityDomain = new Interval(ConstantSource.d(79), ConstantSource.d(62));
                    return;

                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _BaseVelocityDomain = new Interval(ConstantSource.d(3), ConstantSource.d(0));
                    return;
                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _BaseVelocityDomain = new Interval(ConstantSource.d(84), ConstantSource.d(85));
                    return;

            }

            // Checked after the switch because a method result cannot be a case label; each case
            // returns, so this runs only when none matched.
            if (units == StringLookup.j("", 59312))
            {
                _BaseVelocityDomain = new Interval(ConstantSource.d(86), ConstantSource.d(73));
            }

        }

        public override string ToString()
        {
            return "";
        }
    }
}
