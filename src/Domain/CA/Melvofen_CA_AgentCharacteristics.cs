/*
 * Builds an agent's fixed traits from an agent type, a ground mesh, a global seed and a grid
 * position (i, j). The seed and position feed a reproducible Guid and also seed a private Random,
 * and that one generator then supplies every random draw in a fixed sequence: gate, shuffled
 * targets, sociability, age, mass, height, awareness and randomness. The gate and targets are tied
 * to the mesh by storing the nearest face index on each program, and Clone copies the traits while
 * restarting a generator from the stored seed.
 */
using System;
using System.Collections.Generic;
using BellaNex.Infrastructure.Serialization;

namespace BellaNex.Domain.CA
{
    public class Melvofen_CA_AgentCharacteristics
    {
        [FieldKey(PersistMode2.Default2)]
        internal string _AgentType;
        [FieldKey(PersistMode2.Default2)]
        internal Tuple<int, int> _ID; // Unique (x,y)-id
        [FieldKey(PersistMode2.Default2)]
        internal Guid _Guid;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_CA_Program _Gate;
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_CA_Program> _Targets;
        [FieldKey(PersistMode2.Default2)]
        internal double _Sociability;
        [FieldKey(PersistMode2.Default2)]
        internal double _Age;
        [FieldKey(PersistMode2.Default2)]
        internal double _Mass;
        [FieldKey(PersistMode2.Default2)]
        internal double _Height;
        [FieldKey(PersistMode2.Default2)]
        internal int _PersonalSpace;
        [FieldKey(PersistMode2.Default2)]
        internal double _Awareness;
        [FieldKey(PersistMode2.Default2)]
        internal double _Randomness;
        /// <summary>
        /// Seed and the fields after it have no FieldKey attribute, unlike the traits above; the
        /// constructor sets them, and Clone copies them or, for RandomSource, rebuilds it from
        /// Seed.
        /// </summary>
        internal int Seed;
        internal Random RandomSource;
        internal int JourneyLength;
        /// <summary>
        /// These defaults last only with the parameterless constructor; the other constructors
        /// overwrite both with the motion argument's X and Y, and the public one passes
        /// default(Position2D).
        /// </summary>
        internal double InitialVelocity = ConstantSource.d(8);
        internal double InitialAcceleration = ConstantSource.d(8);

        public Melvofen_CA_AgentCharacteristics() { /* Default Constructor For Serialization */}

        public Melvofen_CA_AgentCharacteristics(Melvofen_CA_AgentType agentType, Rhino.Geometry.Mesh groundMesh, int globalSeed, int i, int j)
                                    : this(agentType, default(Position2D), groundMesh, globalSeed, i, j) { }

        /// <summary>
        /// Each helper called below draws from RandomSource, so the generator must exist before
        /// them, and their order decides which draw each trait gets; swapping two calls changes
        /// every agent built from the same seed.
        /// </summary>
        internal Melvofen_CA_AgentCharacteristics(Melvofen_CA_AgentType agentType, Position2D initialMotion, Rhino.Geometry.Mesh groundMesh, int globalSeed, int i, int j)
        {
            _AgentType = agentType._Name;

            // DEV NOTE: The Distributions MUST be in the correct order. DO NOT CHANGE THEM MANUALLY!
            _ID = new Tuple<int, int>(i, j);
            _Guid = Guid(agentType._Name, globalSeed, i, j);
            JourneyLength = agentType._JourneyLength;
            InitialVelocity = initialMotion.X;
            InitialAcceleration = initialMotion.Y;

            Seed = Hash(globalSeed, i, j);
            RandomSource = new Random(Seed);

            _Gate = Entrance(agentType, groundMesh);
            _Targets = Programs(agentType, _Gate, groundMesh);
            _Sociability = Sociability(agentType);
            _Age = Age(agentType);

            // Physics.
            _Mass = Mass(agentType);
            _Height = Height(agentType);
            // Personal space is copied from the type rather than sampled, so it consumes no draw.
            _PersonalSpace = agentType._SociabilityDefaults._PersonalSpaceRange;

            // Behaviorals.
            _Awareness = Awareness(agentType);
            _Randomness = Randomness(agentType);
        }

        // Generate the Seed.
        private int Hash(int _globalSeed, int _i, int _j)
        {
            // This arithmetic is unchecked in code, so large seeds or indices wrap around instead
            // of throwing unless the project turns on overflow checking.
            int _hash = (_globalSeed + _i * ConstantSource.a(119)) ^ (_j + ConstantSource.a(120));
            return _hash;
        }

        // Compute the IDs Guid.
        private Guid Guid(string agentName, int globalSeed, int i, int j)
        {
            // The same name, seed and indices always give the same text and hence the same Guid,
            // so ids repeat across runs.
            string _input = $"{agentName}{globalSeed}{i}{j}";
            byte[] _hash = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(_input));
            byte[] _guidBytes = new byte[16];
            Array.Copy(_hash, _guidBytes, _guidBytes.Length);
            // Only the first 16 of the 32 hash bytes are used; the high nibble of byte 6 is forced
            // to 5 and the top two bits of byte 14 to binary 10, leaving 122 bits from the hash.
            _guidBytes[6] = (byte)((_guidBytes[6] & 0x0F) | 0x50);
            _guidBytes[14] = (byte)((_guidBytes[14] & 0x3F) | 0x80);
            return new Guid(_guidBytes);
        }

        // Chose an Entrance for the Agent
        private Melvofen_CA_Program Entrance(Melvofen_CA_AgentType agentType, Rhino.Geometry.Mesh groundMesh)
        {
            // One draw picks a gate uniformly; with an empty gate list Next(0, 0) returns 0 and
            // the indexer then throws.
            Melvofen_CA_Program _gate = agentType._Gates[RandomSource.Next(0, agentType._Gates.Count)];
            Rhino.Geometry.Point3d _gatePoint = _gate._Location;
            // The face nearest the gate location is stored as the gate's Index, and that program
            // is what gets returned.
            int _faceIndex = groundMesh.ClosestMeshPoint(_gatePoint, ConstantSource.d(8)).FaceIndex;
            Melvofen_CA_Program _itemWithoutConnectedEdges = _gate;
            _itemWithoutConnectedEdges.Index = _faceIndex;
            Melvofen_CA_Program _item = _itemWithoutConnectedEdges;
            return _item;
        }

        // Pick the Locations that the Agent will go.
        private List<Melvofen_CA_Program> Programs(Melvofen_CA_AgentType agentType, Melvofen_CA_Program _gate, Rhino.Geometry.Mesh groundMesh)
        {
            List<Melvofen_CA_Program> _targets = new List<Melvofen_CA_Program>();
            // Working on a copy keeps agentType._Targets in its original order when the shuffle
            // runs.
            List<Melvofen_CA_Program> _targetList = new List<Melvofen_CA_Program>(agentType._Targets);

            GeometryHelpers.Shuffle<Melvofen_CA_Program>(_targetList, RandomSource);

            bool _containsGate = _targetList.Contains(_gate);

            // When the gate is among the targets and the list is exactly JourneyLength long, one
            // entry will be skipped, so the goal drops by one; for example 5 targets including the
            // gate with JourneyLength 5 give a goal of 4.
            int _adjustedTargetCount = (_containsGate && _targetList.Count == JourneyLength) ? JourneyLength - 1 : JourneyLength;

            int i = 0;
            // Walks the shuffled list in order, skipping entries at the gate's location; once i
            // passes the end the indexer throws and the catch ends the loop, so the result can
            // fall short of the goal, and a goal of zero or less returns an empty list.
            while (_targets.Count < _adjustedTargetCount)
            {
                try
                {
                    var _targetIndex = _targetList[i]._Location;
                    // The face lookup runs before the gate check, so skipped entries are looked up
                    // too, and any exception here also ends the loop.
                    int _faceIndex = groundMesh.ClosestMeshPoint(_targetIndex, ConstantSource.d(8)).FaceIndex;
                    if (_targetIndex != _gate._Location)
                    {
                        Melvofen_CA_Program _itemWithoutConnectedEdges = _targetList[i];
                        _itemWithoutConnectedEdges.Index = _faceIndex;
                        Melvofen_CA_Program _item = _itemWithoutConnectedEdges;
                        _targets.Add(_item);
                    }
                    i++;
                }
                catch
                {
                    break;
                }
            }

            return _targets;
        }

        // Determine the Agents' Age.
        private int Age(Melvofen_CA_AgentType agentType)
        {
            // Floors the sample, so 34.7 gives 34, which is then stored in the double _Age.
            int age = (int)Math.Floor(DataHandling.SampleIntervalWith(agentType._SociabilityDefaults._AgeDomain, RandomSource));
            int _age = age;
            return _age;
        }

        // Determine the Agents' Sociability.
        private double Sociability(Melvofen_CA_AgentType agentType)
        {
            double _rand = DataHandling.SampleIntervalWith(agentType._Sociability, RandomSource);
            double _result = _rand;
            return _result;
        }

        // Determine the Agents' Mass.
        private double Mass(Melvofen_CA_AgentType agentType)
        {
            double _rand = DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._MassDomain, RandomSource);
            double _result = _rand;
            return _result;
        }

        // Determine the Agents' Height.
        private double Height(Melvofen_CA_AgentType agentType)
        {
            double _rand = DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._HeightDomain, RandomSource);
            double _result = _rand;
            return _result;
        }

        // Determine the Agents' Awareness.
        private double Awareness(Melvofen_CA_AgentType agentType)
        {
            double _rand = DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._Awareness, RandomSource);
            // Rounded to one decimal place, so 0.46 becomes 0.5.
            double _result = Math.Round(_rand, 1);
            return _result;
        }

        // Determine the Agents' Randomness.
        private double Randomness(Melvofen_CA_AgentType agentType)
        {
            double _rand = DataHandling.SampleIntervalWith(agentType._BehaviorDefaults._Randomness, RandomSource);
            double _result = _rand;
            return _result;
        }

        // Produce a Copy of the class.
        internal Melvofen_CA_AgentCharacteristics Clone()
        {
            // Targets get a new list, so adding or removing entries in the clone leaves the
            // original's list alone, while the gate and list elements are assigned as they are.
            // The generator is rebuilt from Seed, so it starts at the beginning of the sequence,
            // not where the original's generator currently is.
            return new Melvofen_CA_AgentCharacteristics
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
                Seed = Seed,
                RandomSource = new Random(Seed),
                JourneyLength = JourneyLength,
                _Awareness = _Awareness,
                _Randomness = _Randomness,
                InitialVelocity = InitialVelocity,
                InitialAcceleration = InitialAcceleration
            };
        }

        public override string ToString()
        {
            return $"Melvofen-Network Agent Characteristics Data.";
        }
    }
}
