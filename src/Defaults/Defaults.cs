/*
 * Bundles three default sets (network weightings, physics milieu and environment collision) into
 * one object. Each field gets its own fresh instance when the object is built, so two instances
 * never share a default set.
 */
using Grasshopper.Kernel.Types;
using BellaNex.Defaults.Environment;
using BellaNex.Defaults.Get;
using BellaNex.Defaults.Network;
using BellaNex.Defaults.Physics;
using BellaNex.Defaults.Rulesets;
using System.Data.SqlTypes;
using System.Security.Permissions;

namespace BellaNex.Defaults
{
    public class Melvofen_MilieuDefaults
    {
        public Melvofen_Network_WeightingsDefaults _WeightingsDefaults = new Melvofen_Network_WeightingsDefaults();
        public Melvofen_Physics_MilieuDefaults _PhysicsDefaults = new Melvofen_Physics_MilieuDefaults();
        public Melvofen_Environment_CollisionDefaults _CollisionDefaults = new Melvofen_Environment_CollisionDefaults();

        public Melvofen_MilieuDefaults() { }
    }
}
