/*
 * Builds the traits of one agent in a network simulation from an agent type. Every random choice
 * comes from a Random seeded by a global seed and the agent's two indices, so equal inputs give
 * equal agents. The constructor fixes the seed first, then picks a gate, then targets that avoid
 * the gate's location, then scalar traits each sampled from an Interval of the type. Clone copies
 * the gate, the targets and the path points, and reseeds a fresh Random from the stored seed. A
 * second class holds counters and lists about an agent's activity, all starting at zero or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using BellaNex.Defaults.Network;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Network_AgentCharacteristics
    {
        [Persist(PersistTarget.Always)]
        internal string _AgentType;
        [Persist(PersistTarget.Always)]
        internal Tuple<int, int> _ID;
        [Persist(PersistTarget.Always)]
        internal System.Guid _Guid;
        [Persist(PersistTarget.Always)]
        internal Melvofen_Network_Program _Gate;
        [Persist(PersistTarget.Always)]
        internal List<Melvofen_Network_Program> _Targets = new List<Melvofen_Network_Program>();
        [Persist(PersistTarget.Always)]
        internal double _Sociability;
        [Persist(PersistTarget.Always)]
        internal int _Age;
        [Persist(PersistTarget.Always)]
        internal double _PersonalSpace;
        [Persist(PersistTarget.Always)]
        internal double _BaseVelocity;
        [Persist(PersistTarget.Always)]
        internal double _Awareness;

        internal int Seed;
        internal Random Random;
        internal int JourneyLength;

        /// <summary>
        /// Left empty so Clone can fill fields through an object initializer without running any of
        /// the random picks.
        /// </summary>
        public Melvofen_Network_AgentCharacteristics() { }

        public Melvofen_Network_AgentCharacteristics(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j)
        {
            _AgentType = agentType._Name;
            _ID = new Tuple<int, int>(i, j);
            _Guid = System.Guid.NewGuid();
            // Seed and Random must be set before any Pick call. The picks below draw from one
            // Random in this order, so reordering them changes every trait for the same seed.
            Seed = ComputeSeed(globalSeed, i, j);
            Random = new Random(Seed);
            JourneyLength = agentType._JourneyLength;
            _Gate = PickGate(agentType);
            _Targets = PickTargets(agentType, _Gate);
            _Age = PickAge(agentType);
            _Sociability = PickSociability(agentType);
            _BaseVelocity = PickBaseVelocity(agentType);
            _PersonalSpace = PickPersonalSpace(agentType);
            _Awareness = PickAwareness(agentType);

        }

        private int ComputeSeed(int globalSeed, int i, int j)
        {
            int seed;

            // C# gives ^ lower precedence than + and *, so this evaluates as (globalSeed + i*12) ^
            // (j + 13); for globalSeed 5, i 1, j 2 that is 17 ^ 15 = 30.
            seed = globalSeed + i * 12 ^ j + 13;

            return seed;
        }

        private Melvofen_Network_Program PickGate(Melvofen_Network_AgentType agentType)
        {
            // With an empty _Gates list, Next(0, 0) returns 0 and the indexer then throws.
            Melvofen_Network_Program gate = agentType._Gates[Random.Next(0, agentType._Gates.Count)];

            return gate;
        }

        private List<Melvofen_Network_Program> PickTargets(Melvofen_Network_AgentType agentType, Melvofen_Network_Program gate)
        {
            List<Melvofen_Network_Program> targets = new List<Melvofen_Network_Program>();
            List<Melvofen_Network_Program> shuffled = new List<Melvofen_Network_Program>(agentType._Targets);
            CurveOperations.Shuffle(shuffled, Random);
            int targetsNeeded;

            // When the gate is among the type's targets and they number exactly JourneyLength, the
            // gate itself cannot be used, so one fewer target is needed; for example, 4 targets,
            // length 4 and the gate among them gives 3.
            if (shuffled.Contains(gate) && shuffled.Count == agentType._JourneyLength) { targetsNeeded = agentType._JourneyLength - 1; } else { targetsNeeded = agentType._JourneyLength; }

            // Walks the shuffled copy and skips any candidate at the gate's location. Reading past
            // the end throws, and the catch ends the loop, so the result can be shorter than
            // targetsNeeded.
            for (int i = 0; targets.Count < targetsNeeded; i++)
            {
                try
                {
                    Melvofen_Network_Program candidate = shuffled[i];
                    if (candidate._Location != gate._Location) { targets.Add(candidate); }
                }
                catch
                {
                    break;
                }
            }

            return targets;
        }

        private int PickAge(Melvofen_Network_AgentType agentType)
        {
            // Interval.ParameterAt maps the 0–1 draw linearly onto the domain, and Floor then
            // drops the fraction; a domain of 20–60 with a draw of 0.5 gives 40.
            double ageValue = agentType._SociabilityDefaults._AgeDomain.ParameterAt(Random.NextDouble());
            int age = (int)Math.Floor(ageValue);

            return age;
        }

        private double PickSociability(Melvofen_Network_AgentType agentType)
        {
            double value = agentType._Sociability.ParameterAt(Random.NextDouble());

            return value;
        }

        private double PickBaseVelocity(Melvofen_Network_AgentType agentType)
        {
            double value = agentType._BehaviorDefaults._BaseVelocityDomain.ParameterAt(Random.NextDouble());

            return value;
        }

        private double PickPersonalSpace(Melvofen_Network_AgentType agentType)
        {
            double value = agentType._SociabilityDefaults._PersonalSpaceDomain.ParameterAt(Random.NextDouble());

            return value;
        }

        private double PickAwareness(Melvofen_Network_AgentType agentType)
        {
            // Rounded to one decimal place, so a sampled 0.46 is stored as 0.5.
            double value = Math.Round(agentType._BehaviorDefaults._Awareness.ParameterAt(Random.NextDouble()), 1);

            return value;
        }

        internal Melvofen_Network_AgentCharacteristics Clone()
        {
            // The clone gets a new Random built from the stored Seed, so its sequence restarts
            // from the seed instead of continuing this instance's state; _ID is passed as the same
            // Tuple reference.
            Melvofen_Network_AgentCharacteristics clone = new Melvofen_Network_AgentCharacteristics
            {
                _AgentType = _AgentType,
                _ID = _ID,
                _Guid = _Guid,
                _Gate = new Melvofen_Network_Program(_Gate.Clone()),
                _Targets = new List<Melvofen_Network_Program>(),

                JourneyLength = JourneyLength,
                _Age = _Age,
                _Sociability = _Sociability,
                _BaseVelocity = _BaseVelocity,
                _PersonalSpace = _PersonalSpace,
                PathTree = new DataTree<Point3d>(),
                Seed = Seed,
                Random = new Random(Seed),
                _Awareness = _Awareness
            };

            // Copies each point into the clone under GH_Path(i), keyed by branch position, so
            // whatever paths the source branches had become single-index paths {0}, {1} and so on.
            for (int i = 0; i < PathTree.BranchCount; i++)
            {
                for (int j = 0; j < PathTree.Branch(i).Count; j++)
                {
                    clone.PathTree.Add(new Point3d(PathTree.Branch(i)[j]), new GH_Path(i));
                }
            }

            // Each target goes into the clone through its own Clone call rather than being added
            // by reference.
            foreach (Melvofen_Network_Program target in _Targets)
            {
                clone._Targets.Add(target.Clone());
            }
            return clone;
        }

        public override string ToString()
        {
            return TextLookup.j("", 61966);
        }

        /// <summary>
        /// Holds path points grouped in branches; it starts empty and Clone copies it point by
        /// point.
        /// </summary>
        internal DataTree<Point3d> PathTree = new DataTree<Point3d>();
    }

    /// <summary>
    /// Records an agent's activity over a run; counters start at zero and lists start empty, and no
    /// method in this class changes them.
    /// </summary>
    public class Melvofen_Network_AgentHistory
    {
        [Persist(PersistTarget.Always)]
        internal int _StartIteration = 0;

        [Persist(PersistTarget.Always)]
        internal int _ActiveTime = 0;

        [Persist(PersistTarget.Always)]
        internal int _SocialInteractions = 0;

        [Persist(PersistTarget.Always)]
        internal int _TimeSocializing = 0;

        [Persist(PersistTarget.Always)]
        internal List<string> _SocializationData = new List<string>();

        [Persist(PersistTarget.Always)]
        internal List<Melvofen_Network_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Network_AgentInstance>();

        [Persist(PersistTarget.Always)]
        internal List<Point3d> _Footpath = new List<Point3d>();

        public Melvofen_Network_AgentHistory() { }
        internal Melvofen_Network_AgentHistory Snapshot()
        {
            return null;
        }

        public override string ToString()
        {
            return TextLookup.j("", 61946);
        }
    }
}
