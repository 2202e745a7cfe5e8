/*
 * Builds the fixed traits of one simulated agent by drawing each value from intervals held on an
 * agent type, using a Random seeded from a global seed and the agent's two indices, so the same
 * seed and indices give the same drawn values (the Guid is still new each time). The constructor's
 * order matters: Seed and RandomSource come first, the gate is drawn before the target list
 * because target selection reads _Gate, and each later _Assign call takes the next value from the
 * same generator. Clone copies the gate, the targets and the trail points. A second class holds
 * counters and lists that record an agent's activity.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using Rhino.Geometry.Collections;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_AgentCharacteristics
    {
        // Properties
        [PersistAttribute(PersistTarget.InternalAccess)] internal string _AgentType;
        /// <summary>
        /// Holds the (i, j) pair passed to the constructor, the same pair that feeds the seed.
        /// </summary>
        [PersistAttribute(PersistTarget.InternalAccess)] internal Tuple<int, int> _ID;
        [PersistAttribute(PersistTarget.InternalAccess)] internal Guid _Guid;
        [PersistAttribute(PersistTarget.InternalAccess)] internal Melvofen_Physics_Program _Gate;
        [PersistAttribute(PersistTarget.InternalAccess)] internal List<Melvofen_Physics_Program> _Targets;

        // Base Properties
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Sociability;
        [PersistAttribute(PersistTarget.InternalAccess)] internal int _Age;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Mass;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Height;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Fitness;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _PersonalSpace;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _BaseVelocity;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Awareness;
        [PersistAttribute(PersistTarget.InternalAccess)] internal double _Randomness;

        // Internal Assignment Attributes
        internal int Seed;
        /// <summary>
        /// Every _Assign method draws from this generator in constructor order, so inserting,
        /// removing or reordering a call shifts which random value each later property receives.
        /// </summary>
        internal Random RandomSource;
        internal int JourneyLength;
        internal List<Point3d> TrailPoints = new List<Point3d>();

        // Constructors
        public Melvofen_Physics_AgentCharacteristics() { }
        /// <summary>
        /// Requires agentType._Gates to be non-empty: with zero gates Next(0, 0) returns 0 and
        /// indexing the empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public Melvofen_Physics_AgentCharacteristics(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j)
        {
            // Assign Characteristics
            _AgentType = agentType._Name;
            Seed = _AssignGlobalSeed(globalSeed, i, j);
            RandomSource = new Random(Seed);

            // Assign Parameters
            _Gate = _AssignGate(agentType);
            _ID = new Tuple<int, int>(i, j);
            _Guid = Guid.NewGuid();
            _Targets = _AssignTargetList(agentType, _Gate);

            // Assign Behavioral Properties
            _Sociability = _AssignSociability(agentType);
            _Age = _AssignAge(agentType);
            _Mass = _AssignMass(agentType);
            _Height = _AssignHeight(agentType);
            _Fitness = _AssignFitness(agentType);
            _PersonalSpace = _AssignPersonalSpace(agentType);
            _BaseVelocity = _AssignBaseVelocity(agentType);
            // Copied directly with no random draw, so it consumes nothing from RandomSource.
            JourneyLength = agentType._JourneyLength;
            _Awareness = _AssignAwareness(agentType);
            _Randomness = _AssignRandomness(agentType);
        }
        // Functions
        private int _AssignGlobalSeed(int a, int b, int c)
        {
            int remainder;

            // Example: a=10, b=2, c=3 gives (10 + 94) ^ (3 + 53) = 104 ^ 56 = 80. The arithmetic
            // is unchecked by default, so large inputs wrap, and the result may be negative, which
            // the Random constructor accepts.
            remainder = (a + b * 47) ^ (c + 53);

            return remainder;
        }
        private Melvofen_Physics_Program _AssignGate(Melvofen_Physics_AgentType a)
        {
            int remainder = default;
            Melvofen_Physics_Program output = default;

            // The upper bound of Next is exclusive, so the index always falls in 0 to Count - 1;
            // this is the first draw from RandomSource.
            remainder = RandomSource.Next(0, a._Gates.Count);
            output = a._Gates[remainder];

            return output;
        }
        private List<Melvofen_Physics_Program> _AssignTargetList(Melvofen_Physics_AgentType a, Melvofen_Physics_Program b)
        {
            List<Melvofen_Physics_Program> remainder = default, List_Destination = default;
            int m, i;

            // Shuffling a copy leaves the agent type's own target order untouched for the next
            // agent.
            List_Destination = new List<Melvofen_Physics_Program>(a._Targets);

            // Randomize the destination order
            CurveOperations.Shuffle(List_Destination, RandomSource);

            // Initialize base empty list
            remainder = new List<Melvofen_Physics_Program>();

            // If b is already a member of List_Destination
            if (List_Destination.Contains(b) && List_Destination.Count == a._JourneyLength)
            {
                // Trim processing footprint
                m = a._JourneyLength - 1;
            }
            else
            {
                // Assign gate as greater input.
                m = a._JourneyLength;
            }

            // m is the number of targets wanted: JourneyLength, or one less when the gate is
            // itself in the list and the list holds exactly JourneyLength entries. Example:
            // JourneyLength 4 with four targets, one of them the gate, gives m = 3, and the gate
            // is then skipped, leaving three. If m is zero or less the loop never runs and the
            // list is empty.
            i = 0;

            // Set an upper limit on cycles.
            while (remainder.Count < m)
            {
                // The loop ends when m targets are collected or when i passes the end of
                // List_Destination. The indexer then throws and the catch breaks out, so fewer
                // than m targets are returned when too few entries lie away from the gate.
                try
                {
                    // Assign Output Point in Terms of the Spatial Program
                    Point3d outputpoint = List_Destination[i]._Location;

                    // Ensure Targets Do Not Overlap
                    if (outputpoint != _Gate._Location)
                    {
                        // The test compares locations, not identity, so any target at the gate's
                        // position is skipped. The index still advances past it.
                        remainder.Add(List_Destination[i]);
                    }

                    i = i + 1;
                    continue;
                }
                catch
                {
                    break;
                }
            }

            // Assign value to list.
            return remainder;
        }
        private int _AssignAge(Melvofen_Physics_AgentType a)
        {
            int remainder = default;
            double Output = default;

            // Age Assignment
            Output = a._SociabilityDefaults._AgeDomain.ParameterAt(RandomSource.NextDouble());
            // ParameterAt interpolates linearly between the interval ends, and NextDouble lies in
            // [0, 1). Example: an age domain of 18 to 60 with a draw of 0.4 gives 34.8, which
            // Floor turns into 34.
            remainder = (int)Math.Floor(Output);

            return remainder;
        }
        private double _AssignSociability(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Sociability from Domains
            dummy = a._Sociability.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignMass(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Mass from Domains
            dummy = a._BehaviorDefaults._MassDomain.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignHeight(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Height from Domains
            dummy = a._BehaviorDefaults._HeightDomain.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignBaseVelocity(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Base Velocity from Domains
            dummy = a._BehaviorDefaults._BaseVelocityDomain.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignFitness(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Fitness from Domains
            dummy = a._BehaviorDefaults._FitnessDomain.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignPersonalSpace(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Personal Space from Domains
            dummy = a._SociabilityDefaults._PersonalSpaceDomain.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignAwareness(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Awareness from Domains
            dummy = a._BehaviorDefaults._Awareness.ParameterAt(RandomSource.NextDouble());
            // Keeps one decimal, so 0.46 becomes 0.5. Math.Round's default sends exact midpoints
            // to the even digit.
            dummy = Math.Round(dummy, 1);

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        private double _AssignRandomness(Melvofen_Physics_AgentType a)
        {
            // Declare Values
            double dummy = default, remainder = default;

            // Pull Randomness from Domains
            dummy = a._BehaviorDefaults._Randomness.ParameterAt(RandomSource.NextDouble());

            // Assign based on output.
            remainder = dummy;

            return remainder;
        }
        /// <summary>
        /// Requires _Gate and _Targets to be non-null, which the parameterless constructor does not
        /// ensure. The new RandomSource restarts from Seed instead of continuing the original's
        /// position, so a clone drawing further values repeats the sequence from the beginning.
        /// </summary>
        internal Melvofen_Physics_AgentCharacteristics Clone()
        {
            Melvofen_Physics_AgentCharacteristics remainder = new Melvofen_Physics_AgentCharacteristics()
            {
                _ID = _ID,
                _Guid = _Guid,
                _Gate = _Gate.Clone(),
                _Targets = new List<Melvofen_Physics_Program>(),
                TrailPoints = new List<Point3d>(),
                _Sociability = _Sociability,
                _Age = _Age,
                _Mass = _Mass,
                _Height = _Height,
                _Fitness = _Fitness,
                _PersonalSpace = _PersonalSpace,
                _BaseVelocity = _BaseVelocity,
                _AgentType = _AgentType,
                Seed = Seed,
                RandomSource = new Random(Seed),
                JourneyLength = JourneyLength,
                _Awareness = _Awareness,
                _Randomness = _Randomness
            };

            foreach (Melvofen_Physics_Program iteration in _Targets)
            {
                // Each target is cloned separately, so changing a program in the clone does not
                // touch the original's list entries.
                remainder._Targets.Add(iteration.Clone());
            }

            foreach (Point3d iteration in TrailPoints)
            {
                // Point3d is a struct, so the trail points are copied by value into the new list.
                remainder.TrailPoints.Add(new Point3d(iteration));
            }

            return remainder;
        }

        public override string ToString()
        {
            return $"";
        }
    }

    /// <summary>
    /// The counters start at zero and the lists start empty, so a new history has no recorded
    /// activity.
    /// </summary>
    public class Melvofen_Physics_AgentHistory
    {
        // Agent History List
        [PersistAttribute(PersistTarget.InternalAccess)] internal int _StartIteration = 0;
        [PersistAttribute(PersistTarget.InternalAccess)] internal int _ActiveTime = 0;
        [PersistAttribute(PersistTarget.InternalAccess)] internal int _SocialInteractions = 0;
        [PersistAttribute(PersistTarget.InternalAccess)] internal int _TimeSocializing = 0;
        [PersistAttribute(PersistTarget.InternalAccess)] internal List<String> _SocializationData = new List<String>();
        /// <summary>
        /// Stores references to other agent instances, not copies, so those agents' later state
        /// changes show through this list.
        /// </summary>
        [PersistAttribute(PersistTarget.InternalAccess)] internal List<Melvofen_Physics_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Physics_AgentInstance>();
        [PersistAttribute(PersistTarget.InternalAccess)] internal List<Point3d> _Footpath = new List<Point3d>();
        [PersistAttribute(PersistTarget.InternalAccess)] internal List<Vector3d> _VelocityData = new List<Vector3d>();

        // Constructors
        public Melvofen_Physics_AgentHistory() { }

        // Functions
        internal Melvofen_Physics_AgentHistory Discard()
        {
            // Returns null without touching any field. A caller that assigns the result drops its
            // reference to this history.
            return null;
        }
        public override string ToString()
        {
            return $"";
        }
    }
}
