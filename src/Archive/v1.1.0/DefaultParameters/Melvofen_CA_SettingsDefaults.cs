/*
 * Holds the settings defaults for the CA variant, all set by field initializers. Both constructors
 * leave the fields as initialized, so the units argument has no effect.
 */
using Rhino.Geometry;
using System;

namespace BellaNex.Archive.v1._1._0.DefaultParameters
{
    public class Melvofen_CA_SettingsDefaults
    {
        // SOCIAL BEHAVIOR DEFAULTS
        [CategoryTag(PersistMode.Always)]
        internal Int32 _NewAgentsDelayTime = ConstantSource.a(13);

        [CategoryTag(PersistMode.Always)]
        internal Double _SociabilityTolerance = ConstantSource.d(18);

        [CategoryTag(PersistMode.Always)]
        internal Rhino.Geometry.Interval _InteractionTime = new Interval(ConstantSource.d(20), ConstantSource.d(24));

        /// <summary>
        /// MaxAgents and TickCount lack the CategoryTag attribute that the underscored fields
        /// carry.
        /// </summary>
        internal int MaxAgents = ConstantSource.a(13);

        internal int TickCount = ConstantSource.a(86);

        public Melvofen_CA_SettingsDefaults() { }
        public Melvofen_CA_SettingsDefaults(string units) { }
        public override string ToString()
        {
            return "";
        }
    }
}
