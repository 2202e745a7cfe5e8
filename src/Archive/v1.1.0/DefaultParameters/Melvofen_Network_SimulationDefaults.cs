/*
 * Builds the network simulation defaults, merging the social behavior and display settings with
 * weighting values and population sizing. Field initializers fix the social fields, ScaleRange,
 * three influence weights, Capacity and Iterations. The constructor sets
 * _Display_CurveDiscretization, _ProgramSociabilityRadius and Population together from the unit
 * string. The discretization indices for each unit name match those in the network settings
 * defaults. A string matching none of the names leaves all three at 0.
 */
using Rhino.Geometry;
using System;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_Network_SimulationDefaults
    {
        // SOCIAL BEHAVIOR DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Int32 _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal Double _SociabilityTolerance = ConstantSource.d(18);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        // DISPLAY DEFAULTS
        internal Rhino.Geometry.Interval ScaleRange = new Interval(ConstantSource.d(8), ConstantSource.d(79));

        [CategoryTag(PersistMode.Always)]
        internal double _Display_CurveDiscretization;

        // WEIGHTING PARAMETERS DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Double _AgeInfluence = ConstantSource.d(3);

        [CategoryTag(PersistMode.Always)]
        internal Double _TimeMonthInfluence = ConstantSource.d(27);

        [CategoryTag(PersistMode.Always)]
        internal Double _ProgramSociabilityInfluence = ConstantSource.d(26);

        [CategoryTag(PersistMode.Always)]
        internal Double _ProgramSociabilityRadius;

        /// <summary>
        /// Capacity and Iterations use the same indices as MaxAgents and TickCount in the settings
        /// defaults; Population, unlike them, is set only in the constructor.
        /// </summary>
        internal int Capacity = ConstantSource.a(13);

        internal int Population;

        internal int Iterations = ConstantSource.a(86);

        public Melvofen_Network_SimulationDefaults(string units)
        {
            // Each branch assigns all three unit-dependent fields before returning, so they are
            // set as a group or not at all.
            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _Display_CurveDiscretization = ConstantSource.d(45);
                    _ProgramSociabilityRadius = ConstantSource.d(55);
                    Population = ConstantSource.a(128);
                    return;

                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _Display_CurveDiscretization = ConstantSource.d(24);
                    _ProgramSociabilityRadius = ConstantSource.d(56);
                    Population = ConstantSource.a(15);
                    return;

                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _Display_CurveDiscretization = ConstantSource.d(87);
                    _ProgramSociabilityRadius = ConstantSource.d(57);
                    Population = ConstantSource.a(66);
                    return;
            }

            // Reached only when no case matched; this name needs an if because a method result
            // cannot serve as a case label.
            if (units == StringLookup.j("", 62877))
            {
                _Display_CurveDiscretization = ConstantSource.d(29);
                _ProgramSociabilityRadius = ConstantSource.d(58);
                Population = ConstantSource.a(16);
            }
        }

        public override string ToString()
        {
            return "";
        }
    }
}
