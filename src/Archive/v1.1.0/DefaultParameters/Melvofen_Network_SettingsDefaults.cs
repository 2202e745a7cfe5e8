/*
 * Builds the settings defaults for the network variant. The social behavior values and
 * _Display_MinMaxRange come from field initializers, while _Display_CurveDiscretization depends on
 * the unit string. The parameterless constructor leaves _Display_CurveDiscretization at 0. The
 * units constructor does the same when the string matches neither the three constant unit names
 * nor the name given by StringLookup.j.
 */
using Rhino.Geometry;
using System;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_SettingsDefaults
    {
        // SOCIAL BEHAVIOR DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Int32 _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal Double _SociabilityTolerance = ConstantSource.d(18);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        // DISPLAY DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _Display_MinMaxRange = new Interval(ConstantSource.d(8), ConstantSource.d(79));

        [CategoryTag(PersistMode.Always)]
        internal double _Display_CurveDiscretization;

        /// <summary>
        /// MaxAgents and TickCount carry no CategoryTag attribute, unlike the underscored fields.
        /// </summary>
        internal int MaxAgents = ConstantSource.a(13);

        internal int TickCount = ConstantSource.a(86);

        public Melvofen_Network_SettingsDefaults() { }

        public Melvofen_Network_SettingsDefaults(string units)
        {

            // Each case returns right after assigning, which keeps the trailing comparison from
            // running once a constant name has matched.
            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _Display_CurveDiscretization = ConstantSource.d(45);
                    return;

                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _Display_CurveDiscretization = ConstantSource.d(24);
                    return;

                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _Display_CurveDiscretization = ConstantSource.d(87);
                    return;
            }

            // Not a case label because a method result is not a compile-time constant.
            if (units == StringLookup.j("", 62334))
            {
                _Display_CurveDiscretization = ConstantSource.d(29);
            }
        }

        public override string ToString()
        {
            return "";
        }
    }
}
