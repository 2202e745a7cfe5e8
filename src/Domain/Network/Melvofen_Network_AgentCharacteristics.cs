using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Grasshopper;
using Grasshopper.Kernel.Data;
using BellaNex.Infrastructure.Serialization;
using Rhino.Geometry;

namespace BellaNex.Domain.Network
{
    /// <summary>
    /// Represents pedestrian behavioral profile with target sequence.
    /// Agent descriptor generated from an agent type.
    /// Uses a DataTree structure to hold path points.
    /// </summary>
    public class Melvofen_Network_AgentCharacteristics
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _AgentType;

        [FieldKey(PersistMode2.Default2)]
        internal Tuple<int, int> _ID;

        [FieldKey(PersistMode2.Default2)]
        internal Guid _Guid;

        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_Program _Gate;

        [FieldKey(PersistMode2.Default2)]
        internal double _Sociability;

        [FieldKey(PersistMode2.Default2)]
        internal int _Age;

        [FieldKey(PersistMode2.Default2)]
        internal double _PersonalSpace;

        [FieldKey(PersistMode2.Default2)]
        internal double _BaseVelocity;

        [FieldKey(PersistMode2.Default2)]
        internal double _Awareness;

        /// <summary>
        /// Ordered list of spatial destinations defining journey path.
        /// Agents traverse targets sequentially after leaving the gate.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_Program> _Targets = new List<Melvofen_Network_Program>();

        /// <summary>
        /// Seed alone recreates Random from the start of its sequence, as Clone does.
        /// </summary>
        internal int Seed;
        internal Random Random;

        /// <summary>Journey length taken from the agent type.</summary>
        internal int JourneyLength;

        internal DataTree<Point3d> PathPoints = new DataTree<Point3d>();
        /// <summary>
        /// Margin also scales the step length in SamplePathPoints.
        /// </summary>
        internal double Margin = 0.0;
        internal double Offset = 0.0;

        /// <summary>
        /// Leaves Random, _Gate and _ID null; Clone fills them, but the Select, Build and Sample
        /// methods need Random set.
        /// </summary>
        public Melvofen_Network_AgentCharacteristics()
        {
        }

        /// <summary>
        /// Generates complete agent profile from network type constraints.
        /// Derives a seed per agent, samples attributes from type-specific ranges,
        /// and constructs target path through available gates.
        /// </summary>
        /// <param name="agentType">Network agent type defining behavioral ranges and available gates</param>
        /// <param name="globalSeed">Global seed for deterministic generation</param>
        /// <param name="i">Row index in agent grid</param>
        /// <param name="j">Column index in agent grid</param>
        public Melvofen_Network_AgentCharacteristics(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j) : this(agentType, default(Position2D), globalSeed, i, j)
        {
        }

        /// <summary>
        /// Order matters: Random is seeded first, then the gate pick, the target shuffle and the
        /// five samples each draw from it in turn. Reordering these calls changes every value
        /// produced for the same seed.
        /// </summary>
        internal Melvofen_Network_AgentCharacteristics(Melvofen_Network_AgentType agentType, Position2D position, int globalSeed, int row, int column)
        {
            // Store agent type and identifiers from grid indices
            _AgentType = agentType._Name;
            _ID = new Tuple<int, int>(row, column);
            _Guid = CreateDeterministicGuid(agentType._Name, globalSeed, row, column);
            // JourneyLength must be set before BuildTargets, which reads it.
            JourneyLength = agentType._JourneyLength;

            // Store sub-structure parameters for visualization
            Margin = position.X;
            Offset = position.Y;

            // Generate seed for deterministic attribute sampling
            Seed = ComputeSeed(globalSeed, row, column);
            Random = new Random(Seed);

            // Select gate and construct journey path
            _Gate = SelectGate(agentType);
            _Targets = BuildTargets(agentType, _Gate);

            // Sample behavioral attributes from type-specific ranges
            _Sociability = SampleSociability(agentType);
            _Age = SampleAge(agentType);
            _PersonalSpace = SamplePersonalSpace(agentType);
            _BaseVelocity = SampleBaseVelocity(agentType);
            _Awareness = SampleAwareness(agentType);
        }

        private int ComputeSeed(int globalSeed, int row, int column)
        {
            int seed;
            // + and * bind tighter than ^, so this is (globalSeed + row * 31) ^ (column + 88003).
            // With globalSeed 0, cell (0, 0) gives 88003 and cell (1, 25) gives 31 ^ 88028 = 88003
            // too, so distinct cells can share a seed. Outside a checked context large sums wrap
            // around.
            seed = globalSeed + row * 31 ^ column + 88003;
            return seed;
        }

        /// <summary>
        /// The same name, seed, row and column always give the same Guid, so reruns with the same
        /// global seed reproduce agent identities. The Guid is the hash's first 16 bytes with two
        /// bytes partly overwritten.
        /// </summary>
        private Guid CreateDeterministicGuid(string agentName, int globalSeed, int row, int column)
        {
            string identity;
            byte[] hash, guidBytes;
            // Construct canonical string representation of agent identity
            identity = $"{agentName}-{globalSeed}-{row}-{column}";

            // Hash canonical string to produce deterministic GUID
            hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(identity));

            // Extract first 16 bytes for GUID and mask version bits
            guidBytes = new byte[16];
            Array.Copy(hash, guidBytes, guidBytes.Length);
            guidBytes[6] = (byte)((guidBytes[6] & 0x0F) | 0x50); // Version 5
            guidBytes[8] = (byte)((guidBytes[8] & 0x3F) | 0x80); // RFC 4122 variant
            return new Guid(guidBytes);
        }

        /// <summary>
        /// Selects gate program using seeded random selection.
        /// </summary>
        /// <param name="agentType">Network type defining available gate programs</param>
        /// <returns>Selected gate program</returns>
        private Melvofen_Network_Program SelectGate(Melvofen_Network_AgentType agentType)
        {
            Melvofen_Network_Program selected, result;
            // Next's upper bound is exclusive, so every gate can be picked; an empty _Gates makes
            // Next return 0 and the index throw ArgumentOutOfRangeException.
            selected = agentType._Gates[Random.Next(0, agentType._Gates.Count)];
            result = selected;
            return result;
        }

        /// <summary>
        /// Builds the ordered list of targets from a shuffled copy of the type's targets,
        /// skipping targets at the gate's location.
        /// </summary>
        /// <param name="agentType">Network type defining available target programs</param>
        /// <param name="gate">Gate the agent departs from</param>
        /// <returns>Selected target programs</returns>
        private List<Melvofen_Network_Program> BuildTargets(Melvofen_Network_AgentType agentType, Melvofen_Network_Program gate)
        {
            List<Melvofen_Network_Program> selected, candidates;
            bool check;
            int targetCount, selectionAttempts;

            selected = new List<Melvofen_Network_Program>();
            // Copying keeps the shuffle from reordering agentType._Targets.
            candidates = new List<Melvofen_Network_Program>(agentType._Targets);

            // Shuffle gates for diverse path generation
            GeometryHelpers.Shuffle(candidates, Random);

            // Determine journey destination count
            // Subtract 1 when the gate is one of the candidates and all of them are needed
            if (candidates.Contains(gate) && candidates.Count == JourneyLength)
            {
                // Example: 4 candidates, one of them the gate, with JourneyLength 4 give 3
                // targets, since the gate's location is skipped below. Contains uses the program
                // type's default equality.
                targetCount = JourneyLength - 1;
            }
            else
            {
                targetCount = JourneyLength;
            }

            // Candidates are read in shuffled order; every program at the gate's location is
            // skipped, not only the gate itself. A targetCount of 0 or less gives an empty list.
            selectionAttempts = 0;

            // Select waypoints until target count reached or candidates exhausted
            while (selected.Count < targetCount)
            {
                try
                {
                    Melvofen_Network_Program candidate;
                    candidate = candidates[selectionAttempts];

                    // Accept gate if different from current origin
                    check = candidate._Location != gate._Location;

                    if (check)
                    {
                        selected.Add(candidate);
                    }

                    selectionAttempts++;
                }
                catch
                {
                    // Reading past the last candidate throws and ends the loop here, so the result
                    // may hold fewer than targetCount entries. Any other exception in the body,
                    // such as from a null candidate, also ends it with the targets picked so far.
                    break;
                }
            }

            return selected;
        }

        /// <summary>
        /// Samples pedestrian age uniformly within type range.
        /// </summary>
        /// <returns>Age in years</returns>
        private int SampleAge(Melvofen_Network_AgentType agentType)
        {
            int age;
            // Floor truncates the sample to whole years, e.g. 34.9 gives 34.
            age = (int)Math.Floor(DataHandling.SampleIntervalWith(agentType._SociabilityDefaults._AgeDomain, Random));
            return age;
        }

        /// <summary>
        /// Samples social motivation uniformly within type range.
        /// </summary>
        /// <returns>Sociability value</returns>
        private double SampleSociability(Melvofen_Network_AgentType agentType)
        {
            double sociability;
            sociability = DataHandling.SampleIntervalWith(agentType._Sociability, Random);
            return sociability;
        }

        /// <summary>
        /// Samples movement speed uniformly within type range.
        /// </summary>
        /// <returns>Base velocity</returns>
        private double SampleBaseVelocity(Melvofen_Network_AgentType agentType)
        {
            double velocity;
            velocity = DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._BaseVelocityDomain, Random);
            return velocity;
        }

        /// <summary>
        /// Samples personal space requirement uniformly within type range.
        /// </summary>
        /// <returns>Personal space value</returns>
        private double SamplePersonalSpace(Melvofen_Network_AgentType agentType)
        {
            double personalSpace;
            personalSpace = DataHandling.SampleIntervalWith(agentType._SociabilityDefaults._PersonalSpaceDomain, Random);
            return personalSpace;
        }

        /// <summary>
        /// Samples awareness within type range, rounded to one decimal.
        /// </summary>
        /// <returns>Awareness value</returns>
        private double SampleAwareness(Melvofen_Network_AgentType agentType)
        {
            double awareness;
            // Rounding to one decimal sends halves to even and can move the value up to 0.05 past
            // either end of the domain.
            awareness = Math.Round(DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._Awareness, Random), 1);
            return awareness;
        }

        /// <summary>
        /// Creates a copy with its own gate, targets and path points.
        /// </summary>
        internal Melvofen_Network_AgentCharacteristics Clone()
        {
            Melvofen_Network_AgentCharacteristics copy;
            // The gate is cloned and wrapped in a new program; a null _Gate throws here.
            copy = new Melvofen_Network_AgentCharacteristics
            {
                _AgentType = this._AgentType,
                _ID = this._ID,
                _Guid = this._Guid,
                _Gate = new Melvofen_Network_Program(this._Gate.Clone()),
                _Targets = new List<Melvofen_Network_Program>(),
                JourneyLength = JourneyLength,
                _Age = this._Age,
                _Sociability = this._Sociability,
                _BaseVelocity = this._BaseVelocity,
                _PersonalSpace = this._PersonalSpace,
                PathPoints = new DataTree<Point3d>(),
                Seed = Seed,
                Random = new Random(Seed),
                _Awareness = _Awareness,
                Margin = Margin,
                Offset = Offset
            };
            // Branches are re-added under {i} from their index, so original paths of any other
            // value or depth are not kept; points within a branch keep their order.
            for (int i = 0; i < PathPoints.BranchCount; i++)
            {
                for (int j = 0; j < PathPoints.Branch(i).Count; j++)
                {
                    copy.PathPoints.Add(new Point3d(PathPoints.Branch(i)[j]), new GH_Path(i));
                }
            }
            // Targets are cloned one by one in order; a null entry throws.
            foreach (Melvofen_Network_Program target in _Targets)
            {
                copy._Targets.Add(target.Clone());
            }
            return copy;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
