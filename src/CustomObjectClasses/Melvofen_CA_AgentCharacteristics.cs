/*
 * Samples one agent's fixed traits from its agent type. A per-agent Random, seeded from the global
 * seed and the agent's two indices, drives in a fixed order the choice of a gate, a shuffled
 * journey of targets, and values drawn from the type's intervals for sociability, age, mass,
 * height, awareness and randomness. Gate and targets are matched to their nearest ground-mesh face
 * as they are picked. CloneCharacteristics copies the traits and starts a new Random from the
 * stored seed. Melvofen_CA_AgentHistory holds the counters and lists an agent accumulates while
 * the simulation runs.
 */
using System.Collections.Generic;
using System;
using Rhino.Geometry;
using BellaNex.DefaultParameters;
using Rhino;
using Grasshopper.Kernel.Geometry.SpatialTrees;
using BellaNex.Constructors.Network;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_CA_AgentCharacteristics
    {
        internal string _AgentType;
        /// <summary>
        /// Holds the two indices i and j given to the constructor; the same two values also feed
        /// the seed.
        /// </summary>
        internal Tuple<int, int> _ID;
        internal Guid _Guid;
        internal Melvofen_CA_Program _Gate;
        internal List<Melvofen_CA_Program> _Targets;
        internal double _Sociability;
        internal double _Age;
        internal double _Mass;
        internal double _Height;
        internal int _PersonalSpace;
        internal double _Awareness;
        internal double _Randomness;

        /// <summary>
        /// Kept so a Random with the same sequence can be rebuilt later, as CloneCharacteristics
        /// does.
        /// </summary>
        internal int _Seed;
        internal Random _Rnd;
        /// <summary>
        /// Mirrors the type's journey length; _Targets can end up holding fewer entries than this.
        /// </summary>
        internal int _Length;

        public Melvofen_CA_AgentCharacteristics() { }
        public Melvofen_CA_AgentCharacteristics(Melvofen_CA_AgentType agentType, Mesh groundMesh, int globalSeed, int i, int j)
        {
            _AgentType = agentType._Name;
            _ID = new Tuple<int, int>(i, j);
            _Guid = Guid.NewGuid();
            _Length = agentType._JourneyLength;
            // The seed must be set and _Rnd created before any Set call. The calls below must also
            // stay in this order, because each one draws from _Rnd in turn; reordering them
            // changes every sampled trait for the same seed.
            _Seed = GenerateSeed(globalSeed, i, j);
            _Rnd = new Random(_Seed);
            _Gate = SetGate(agentType, groundMesh);
            _Targets = SetTargetList(agentType, _Gate, groundMesh);
            _Sociability = SetSociability(agentType);
            _Age = SetAge(agentType);
            _Mass = SetMass(agentType);
            _Height = SetHeight(agentType);
            // Personal space is copied from the type unchanged and uses no random draw.
            _PersonalSpace = agentType._SociabilityDefaults._PersonalSpaceRange;
            _Awareness = SetAwareness(agentType);
            _Randomness = SetRandomness(agentType);
        }
        #region initializers

        /// <summary>
        /// Mixes the global seed with the agent indices. For example, a=5, b=2, c=3 gives (5 + 18)
        /// ^ (3 + 21397) = 23 ^ 21400 = 21391. In the default unchecked context, large inputs wrap
        /// around instead of throwing.
        /// </summary>
        private int GenerateSeed(int a, int b, int c)
        {
            int seed = (a + b * 9) ^ (c + 21397);
            return seed;
        }

        private Melvofen_CA_Program SetGate(Melvofen_CA_AgentType agentType, Mesh groundMesh)
        {
            // Next(0, Count) picks one gate uniformly. With an empty _Gates list, Next(0, 0)
            // returns 0 and the indexer then throws.
            Melvofen_CA_Program randomGate = agentType._Gates[_Rnd.Next(0, agentType._Gates.Count)];
            Rhino.Geometry.Point3d _location = randomGate._Location;
            // A maximum distance of 0.0 puts no limit on the search, so the nearest face is found
            // wherever the gate lies.
            int _face = groundMesh.ClosestMeshPoint(_location, 0.0).FaceIndex;
            Melvofen_CA_Program finalGate = randomGate;
            finalGate._Face = _face;
            return finalGate;
        }
        private List<Melvofen_CA_Program> SetTargetList(Melvofen_CA_AgentType agentType, Melvofen_CA_Program gate, Mesh groundMesh)
        {
            List<Melvofen_CA_Program> final = new List<Melvofen_CA_Program>();
            // The type's list is copied before shuffling so the type keeps its own order.
            List<Melvofen_CA_Program> targets = new List<Melvofen_CA_Program>(agentType._Targets);

            ListExtensions.Shuffle<Melvofen_CA_Program>(targets, _Rnd);
            int length;
            // When the gate is one of exactly _JourneyLength targets, it is skipped below by the
            // location check, so only _JourneyLength - 1 targets can be collected. Otherwise up to
            // _JourneyLength are taken.
            if (targets.Contains(gate) && targets.Count == agentType._JourneyLength) { length = agentType._JourneyLength - 1;} 
            else { length = agentType._JourneyLength;}

            for (int i = 0; i < targets.Count; i++)
            {
                if (final.Count < length)
                {
                    // Any exception during the location or face lookup ends the scan, and the
                    // targets gathered so far are returned.
                    try
                    {
                        // Example: with 5 shuffled targets, a journey length of 3 and the gate not
                        // among them, the first three targets whose location differs from the
                        // gate's are kept with their nearest face. Any target sharing the gate's
                        // exact point is skipped.
                        Rhino.Geometry.Point3d point = targets[i]._Location;
                        int face = groundMesh.ClosestMeshPoint(point, 0.0).FaceIndex;
                        if (point != gate._Location)
                        {
                            Melvofen_CA_Program finalTarget = targets[i];
                            finalTarget._Face = face;
                            final.Add(finalTarget);                         
                        } 
                    }
                    catch
                    {
                        break;
                    }
                    

                }
            }

            return final;
        }

        private int SetAge(Melvofen_CA_AgentType agentType)
        {
            int returned;

            // ParameterAt maps the draw in [0, 1) linearly onto the interval; for example, [20,
            // 60] with 0.375 gives 35. Math.Floor then makes the age a whole number.
            int final = (int)Math.Floor(agentType._SociabilityDefaults._AgeDomain.ParameterAt(_Rnd.NextDouble()));
            returned = final;

            return returned;
        }

        private double SetSociability(Melvofen_CA_AgentType agentType)
        {
            double populate;
            double final;

            // Uses the same interval mapping as age, but without flooring, so the value keeps its
            // fraction.
            populate = agentType._Sociability.ParameterAt(_Rnd.NextDouble());
            final = populate;

            return final;
        }

        private double SetMass(Melvofen_CA_AgentType agentType)
        {
            double populate = agentType._BehaviorDefaults._MassDomain.ParameterAt(_Rnd.NextDouble());
            double final = populate;

            return final;
        }

        private double SetHeight(Melvofen_CA_AgentType agentType)
        {
            double populate;
            double final;

            populate = agentType._BehaviorDefaults._HeightDomain.ParameterAt(_Rnd.NextDouble());
            final = populate;

            return final;
        }
        private double SetAwareness(Melvofen_CA_AgentType agentType)
        {
            double populate;
            double final;

            // Rounded to one decimal, so a sampled 0.46 becomes 0.5.
            populate = Math.Round(agentType._BehaviorDefaults._Awareness.ParameterAt(_Rnd.NextDouble()),1);
            final = populate;

            return final;
        }

        private double SetRandomness(Melvofen_CA_AgentType agentType)
        {
            double populate;
            double final;

            populate = agentType._BehaviorDefaults._Randomness.ParameterAt(_Rnd.NextDouble());
            final = populate;

            return final;
        }
        #endregion

        /// <summary>
        /// Builds a new object carrying every trait. _Targets becomes a new list with the same
        /// entries, so removing targets on the clone leaves the source list intact. _Rnd restarts
        /// from _Seed instead of continuing the source's sequence.
        /// </summary>
        internal Melvofen_CA_AgentCharacteristics CloneCharacteristics()
        {
            Melvofen_CA_AgentCharacteristics clone = new Melvofen_CA_AgentCharacteristics()
            {
                _ID = _ID,
                _Guid = _Guid,
                _Gate = _Gate,
                _Targets = new List<Melvofen_CA_Program>(_Targets),
                _Sociability = _Sociability,
                _Age = _Age,
                _Mass = _Mass,
                _Height = _Height,
                _PersonalSpace = _PersonalSpace,
                _AgentType = _AgentType,
                _Seed = _Seed,
                _Rnd = new Random(_Seed),
                _Length = _Length,
                _Awareness = _Awareness,
                _Randomness = _Randomness
            };
            return clone;
        }

        public override string ToString()
        {
            return "";
        }
    }
    /// <summary>
    /// Per-agent record filled during a run; its counters start at zero and its lists start empty.
    /// </summary>
    public class Melvofen_CA_AgentHistory
    {
        internal int _StartIteration = 0;
        internal int _ActiveTime = 0;

        internal int _SocialInteractions = 0;
        internal int _TimeSocializing = 0;
        /// <summary>
        /// AddNewAgents pads this list and _Footpath with one entry per iteration that passed
        /// before the agent's release.
        /// </summary>
        internal List<string> _SocializationData = new List<string>();

        internal List<Melvofen_CA_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_CA_AgentInstance>();
        internal List<Rhino.Geometry.Point3d> _Footpath = new List<Rhino.Geometry.Point3d>();

        public Melvofen_CA_AgentHistory() { }

        internal Melvofen_CA_AgentHistory Clone()
        {
            return null;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
