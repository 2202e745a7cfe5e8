/*
 * Builds one agent's attributes from an agent type by drawing, in a fixed order, from a Random
 * seeded with a global seed and the agent's two indices, so the same seed, type and mesh give the
 * same agent. The constructor picks a gate first, then targets whose location differs from the
 * gate's, then samples sociability, age, mass, height, awareness and randomness from the type's
 * intervals. Each chosen gate or target gets its Rank set to the face index of its closest point
 * on the ground mesh. Clone copies the values and rebuilds Random from the stored Seed.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_AgentCharacteristics
    {
        [PersistAttribute(PersistTarget.Always)]
        internal string _AgentType;

        [PersistAttribute(PersistTarget.Always)]
        internal Tuple<int, int> _ID;

        [PersistAttribute(PersistTarget.Always)]
        internal Guid _Guid;

        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_CA_Program _Gate;

        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_CA_Program> _Targets;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Sociability;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Age;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Mass;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Height;

        [PersistAttribute(PersistTarget.Always)]
        internal int _PersonalSpace;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Awareness;

        [PersistAttribute(PersistTarget.Always)]
        internal double _Randomness;

        /// <summary>
        /// Stored so Clone can build a fresh Random from it; the clone's sequence restarts at the
        /// first draw instead of continuing this instance's state.
        /// </summary>
        internal int Seed;

        /// <summary>
        /// Every Define step draws from this one generator, so reordering the calls in the
        /// constructor changes the values an agent gets for the same seed.
        /// </summary>
        internal Random Random;

        internal int JourneyLength;

        /// <summary>
        /// Used by Clone, which fills every field through an object initializer.
        /// </summary>
        public Melvofen_CA_AgentCharacteristics() { }

        public Melvofen_CA_AgentCharacteristics(Melvofen_CA_AgentType agentType, Mesh groundMesh, int globalSeed, int i, int j)
        {
            _AgentType = agentType._Name;
            _ID = new Tuple<int, int>(i, j);
            _Guid = Guid.NewGuid();
            // DefineTargets reads agentType._JourneyLength directly rather than this copy.
            JourneyLength = agentType._JourneyLength;
            Seed = GenerateSeed(globalSeed, i, j);
            // Must be created before any Define call, since they all draw from it.
            Random = new System.Random(Seed);
            _Gate = DefineGate(agentType, groundMesh);
            // Runs after DefineGate because target selection needs the chosen gate.
            _Targets = DefineTargets(agentType, _Gate, groundMesh);
            _Sociability = DefineSociability(agentType);
            _Age = DefineAge(agentType);
            _Mass = DefineMass(agentType);
            _Height = DefineHeight(agentType);
            // Copied straight from the type's defaults, not sampled like the other attributes.
            _PersonalSpace = agentType._SociabilityDefaults._PersonalSpaceRange;
            _Awareness = DefineAwareness(agentType);
            _Randomness = DefineRandomness(agentType);

            return;
        }

        private int GenerateSeed(int globalSeed, int i, int j)
        {
            int result = 0;
            result = (globalSeed + (i * ValueHelper.a(119))) ^ (j + ValueHelper.a(120));
            return result;
        }

        private Melvofen_CA_Program DefineGate(Melvofen_CA_AgentType agentType, Mesh groundMesh)
        {
            Melvofen_CA_Program tempGate = null;
            var gateLocation = new Point3d();
            int faceIndex = 0;

            // The upper bound of Random.Next is exclusive, so any index from 0 to Count-1 can come
            // up; an empty _Gates list makes this call throw.
            tempGate = agentType._Gates[Random.Next(0, agentType._Gates.Count)];

            {
                gateLocation = tempGate._Location;
                // ClosestMeshPoint returns null when no mesh point lies within the distance limit,
                // and reading FaceIndex would then throw.
                faceIndex = groundMesh.ClosestMeshPoint(gateLocation, ValueHelper.d(8)).FaceIndex;
                tempGate.Rank = faceIndex;
            }

            return tempGate;
        }

        private List<Melvofen_CA_Program> DefineTargets(Melvofen_CA_AgentType agentType, Melvofen_CA_Program gate, Mesh groundMesh)
        {
            var targets = new List<Melvofen_CA_Program>();
            List<Melvofen_CA_Program> tempAssessTargetList;
            {
                // Works on a copy so shuffling leaves the type's own target order unchanged.
                tempAssessTargetList = new List<Melvofen_CA_Program>(agentType._Targets);
            }
            CurveOperations.Shuffle(tempAssessTargetList, Random);

            int counter;
            // When the gate is among the candidates and there are exactly JourneyLength of them,
            // one will be skipped, so one fewer is wanted: JourneyLength 3 with candidates A, B
            // and the gate gives counter 2.
            if (tempAssessTargetList.Contains(gate) && tempAssessTargetList.Count == agentType._JourneyLength)
                counter = agentType._JourneyLength - 1;
            else
                counter = agentType._JourneyLength;

            int i = 0;
            // Walks the shuffled list in order and can stop with fewer than counter targets if the
            // candidates run out.
            while (targets.Count < counter)
            {
                try
                {
                    var tempCurrentTargetLocation = tempAssessTargetList[i]._Location;
                    Melvofen_CA_Program tempCurrentTargetProg = null;
                    // Computed for every entry inspected, including ones skipped below.
                    var tempTargetFaceIndex = groundMesh.ClosestMeshPoint(tempCurrentTargetLocation, ValueHelper.d(8)).FaceIndex;

                    // Point3d inequality compares coordinates exactly, so only a target at the
                    // gate's exact location is skipped.
                    bool tempLocationCheck = (tempCurrentTargetLocation != gate._Location);
                    bool tempPermissionCheck;
                    if (tempLocationCheck)
                        tempPermissionCheck = true;
                    else
                        tempPermissionCheck = false;
                    if (tempPermissionCheck)
                    {
                        tempCurrentTargetProg = tempAssessTargetList[i];
                        tempCurrentTargetProg.Rank = tempTargetFaceIndex;
                        targets.Add(tempCurrentTargetProg);
                    }
                    i++;
                }
                catch
                {
                    // Indexing past the end of the list throws and ends the loop here, as does any
                    // other exception in the body.
                    break;
                }
            }

            return targets;
        }

        private int DefineAge(Melvofen_CA_AgentType agentType)
        {
            int result = 0;
            // ParameterAt maps a draw in [0, 1) onto the interval, then the result is floored: on
            // 20 to 60 a draw of 0.37 gives 34.8 and an age of 34.
            var randomAge = (int)Math.Floor(agentType._SociabilityDefaults._AgeDomain.ParameterAt(Random.NextDouble()));
            result = randomAge;
            return result;
        }

        private double DefineSociability(Melvofen_CA_AgentType agentType)
        {
            double result = 0.0;
            var randomSociability = agentType._Sociability.ParameterAt(Random.NextDouble());
            result = randomSociability;
            return result;
        }

        private double DefineMass(Melvofen_CA_AgentType agentType)
        {
            double result = 0.0;
            var randomMass = agentType._BehaviorDefaults._MassDomain.ParameterAt(Random.NextDouble());
            result = randomMass;
            return result;
        }

        private double DefineHeight(Melvofen_CA_AgentType agentType)
        {
            double result = 0.0;
            var randomHeight = agentType._BehaviorDefaults._HeightDomain.ParameterAt(Random.NextDouble());
            result = randomHeight;
            return result;
        }

        private double DefineAwareness(Melvofen_CA_AgentType agentType)
        {
            double result = 0.0;
            // Rounded to one decimal, so a sampled 0.47 becomes 0.5.
            var randomAwareness = System.Math.Round(agentType._BehaviorDefaults._Awareness.ParameterAt(Random.NextDouble()), 1);
            result = randomAwareness;
            return result;
        }

        private double DefineRandomness(Melvofen_CA_AgentType agentType)
        {
            double result = 0.0;
            var randomRandomness = agentType._BehaviorDefaults._Randomness.ParameterAt(Random.NextDouble());
            result = randomRandomness;
            return result;
        }

        internal Melvofen_CA_AgentCharacteristics Clone()
        {
            // Values are copied across; the new _Targets list holds the same elements as this one,
            // so only the list itself is separate.
            Melvofen_CA_AgentCharacteristics result = new Melvofen_CA_AgentCharacteristics()
            {
                _ID = this._ID,
                _Guid = this._Guid,
                _Gate = this._Gate,
                _Targets = new List<Melvofen_CA_Program>(this._Targets),
                _Sociability = this._Sociability,
                _Age = this._Age,
                _Mass = this._Mass,
                _Height = this._Height,
                _PersonalSpace = this._PersonalSpace,
                _AgentType = this._AgentType,
                Seed = this.Seed,
                Random = new System.Random(this.Seed),
                JourneyLength = this.JourneyLength,
                _Awareness = this._Awareness,
                _Randomness = this._Randomness,
            };
            return result;
        }

        public override string ToString()
        {
            return "Agent ";
        }

    }
}
