/*
 * Builds environment defaults for the CA variant. Month, time of day, the noise range, grid cell
 * capacity and an agent character are set by field initializers, while _GridSize depends on the
 * unit string passed to the constructor. Three constant unit names are matched in the switch, and
 * one more is compared afterwards through StringLookup.j. A string matching none of them leaves
 * _GridSize at 0.
 */
using Rhino.Geometry;
using System;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_CA_MilieuDefaults
    {
        // ENVIRONMENT DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal int _Month = ConstantSource.a(16);

        [CategoryTag(PersistMode.Always)]
        internal int _TimeOfDay = ConstantSource.a(14);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _NoiseDomain = new Interval(ConstantSource.d(51), ConstantSource.d(75));

        [CategoryTag(PersistMode.Always)]
        internal int _GridCellCapacity = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Character _AgentCharacter = new Melvofen_Character();
        [CategoryTag(PersistMode.Always)]
        internal Double _GridSize;

        public Melvofen_CA_MilieuDefaults(string units)
        {

            switch (units)
            {
                case DefineDefaults.Base_UnitSystem.Rhinoceros_Default:

                    _GridSize = ConstantSource.d(62);
                    return;

                case DefineDefaults.Base_UnitSystem.Grasshopper_Default:

                    _GridSize = ConstantSource.d(34);
                    return;

                case DefineDefaults.Base_UnitSystem.Other_Default:

                    _GridSize = ConstantSource.d(37);
                    return;

            }

            // Reached only when no case returned; this name is checked separately because a method
            // result cannot be a case label.
            if (units == StringLookup.j("", 61349))
            {
                _GridSize = ConstantSource.d(24);
            }

        }

        public override string ToString()
        {
            return "";
        }
    }
}
