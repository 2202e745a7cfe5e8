/*
 * Models one cellular-automata agent on a grid of indexed ground cells. ChooseNextLocation lets
 * BuildWeightedTargets and then GetInitialExit fill the agent's reusable weight buffer, then
 * normalises, scales and samples those weights to pick the next cell. TryInteract filters other
 * agents by identity, status, past partners, age gap and sociability, rolls the agent's random
 * source, and hands the first match to OperateOnInteractedAgents, which updates both agents the
 * same way. CreateAgents builds every agent of every type and groups them by starting gate cell.
 */
using System;
using System.Collections.Generic;

using BellaNex.Domain.Common;
using BellaNex.Defaults.CA;

using Rhino.Geometry;
using BellaNex.Infrastructure.Algorithms;

namespace BellaNex.Domain.CA {

    public partial class Melvofen_CA_AgentInstance
    {
        /// <summary>
        /// Characteristics, state and history all come from field initializers, so even the
        /// parameterless constructor yields non-null parts.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_CA_AgentCharacteristics _Characteristics = new Melvofen_CA_AgentCharacteristics();
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_CA_AgentState _State = new Melvofen_CA_AgentState();
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_CA_AgentHistory _History = new Melvofen_CA_AgentHistory();


        public Melvofen_CA_AgentInstance() { }


        /// <summary>
        /// Uses default(Position2D) as the id.
        /// </summary>
        public Melvofen_CA_AgentInstance(Melvofen_CA_AgentType agentType, Mesh groundMesh, int globalSeed, int i, int j) : this(agentType, default(Position2D), groundMesh, globalSeed, i, j) { }


        /// <summary>
        /// Melvofen_CA_AgentInstance, this method is used to construct a CA (Cellular Automata) agent logic.
        /// </summary>
        internal Melvofen_CA_AgentInstance(Melvofen_CA_AgentType agentType, Position2D id, Mesh groundMesh, int globalSeed, int i, int j)
        {
            // The state starts at the gate cell chosen by the characteristics, so the
            // characteristics must be built first.
            this._Characteristics = new Melvofen_CA_AgentCharacteristics(agentType, id, groundMesh, globalSeed, i, j);
            this._State = new Melvofen_CA_AgentState(this._Characteristics._Gate.Index);
        }


        /// <summary>
        /// Scratch buffers reused by each ChooseNextLocation call instead of allocating per step.
        /// Overlapping calls on the same agent would overwrite each other's data.
        /// </summary>
        private readonly List<int> _neighborhood = new List<int>();
        private readonly WeightedTargets _weightedTargets = new WeightedTargets();

        /// <summary>
        /// Algorithm that computes the next available location
        /// by a weighted random draw over the neighbouring cells of the agent.
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="agentSimParams"></param>
        /// <returns></returns>
        internal int ChooseNextLocation(
            Dictionary<int, GroundCellClass> environment,
            Melvofen_CA_SimulationDefaults agentSimParams)
        {
            var random = _Characteristics.RandomSource;
            var currentLocation = _State._CurrentLocation;
            var age = _Characteristics._Age;
            var mass = _Characteristics._Mass;
            var height = _Characteristics._Height;

            var neighborhood = _neighborhood;
            neighborhood.Clear();
            neighborhood.AddRange(environment[currentLocation].ProximityGroups.Keys);
            // The shuffle changes the order in which candidates are weighed and accumulated. It
            // also breaks ties in GetInitialExit, which keeps the first of equally near cells.
            GeometryHelpers.Shuffle(neighborhood, random);

            // When no neighbour qualifies, targets is empty, the extremes stay at double.MinValue
            // and double.MaxValue, and the positive sum below stays zero, so the agent keeps its
            // cell.
            var targets = BuildWeightedTargets(environment, neighborhood, agentSimParams, out double maxWeight, out double minWeight);
            // Scales the raw weight of the neighbour nearest the first target after min and max
            // were already taken. Returns that entry's position in targets, not a cell index, or
            // -1.
            var exitIndex = GetInitialExit(environment, targets, neighborhood, agentSimParams);
            var attributeWeight = CurveMath.CombineTriple(
                age,
                mass,
                height,
                agentSimParams._AgeInfluence,
                agentSimParams._MassInfluence,
                agentSimParams._HeightInfluence);

            // Every entry is multiplied by the same attribute factor, so age, mass and height
            // scale all candidates alike; only the exit step below changes their ratios.
            for (int i = 0; i < targets.Count; i++)
            {
                var normalized = GeometryHelpers.NormalizeClamped(targets.Weights[i], minWeight, maxWeight);
                targets.Weights[i] = normalized * attributeWeight;
            }

            if (exitIndex != -1)
                targets.Weights[exitIndex] = ResponseCalculator.ScaleByWeight(targets.Weights[exitIndex], _Characteristics.InitialVelocity);

            // Only positive weights take part in the draw.
            var sum = 0.0;
            for (int i = 0; i < targets.Count; i++)
            {
                var influence = targets.Weights[i];
                if (influence > 0.0)
                    sum += influence;
            }

            // With no positive weight, for example a fully blocked or full neighbourhood, the
            // agent stays on its current cell.
            if (sum <= 0.0)
            {
                return _State._CurrentLocation;
            }

            // Roulette draw: weights 0.2, 0 and 0.6 give a sum of 0.8. A draw of 0.5 passes 0.2,
            // skips the zero entry, reaches 0.8 at the third entry, and returns that entry's cell.
            var probs = random.NextDouble() * sum;
            var curProb = 0.0;
            for (int i = 0; i < targets.Count; i++)
            {
                var influence = targets.Weights[i];
                if (influence <= 0.0) continue;

                curProb += influence;

                if (probs <= curProb)
                {
                    return targets.Indices[i];
                }
            }

            return _State._CurrentLocation;
        }

        /// <summary>
        /// Pairs this agent with at most one other agent and returns true when a pair is made. It
        /// only reads modifiedAgents and does not add the pair to it.
        /// </summary>
        internal bool TryInteract(
            List<Melvofen_CA_AgentInstance> agents,
            Melvofen_CA_Environment env,
            Melvofen_CA_SimulationDefaults agentSimParams,
            HashSet<Melvofen_CA_AgentInstance> modifiedAgents)
        {
            var stateId = _Characteristics._ID;
            var age = _Characteristics._Age;

            // eventWeight depends only on the environment and settings, so it is the same for
            // every candidate in the loop.
            var eventWeight = CurveMath.ComputeEased(
                env._Sociability,
                env._MilieuDefaults._TimeOfDay,
                env._MilieuDefaults._Month,
                env._NoiseLevel,
                agentSimParams._TimeMonthInfluence
                );
            var sociability = _Characteristics._Sociability;
            var alpha = CurveMath.Identity(sociability);

            for (int i = 0; i < agents.Count; i++)
            {
                var resAgent = agents[i];
                // Agents are told apart by characteristic ID, not by reference.
                if (resAgent._Characteristics._ID == stateId) continue;
                // Skips agents already changed this step, agents not moving, and agents this one
                // has met before.
                if (modifiedAgents.Contains(resAgent) || resAgent._State._CurrentStatus != AgentStatus.Moving || _History._PreviouslyInteractedAgents.Contains(resAgent)) continue;

                // Additional Filter 
                if (Math.Abs(age - resAgent._Characteristics._Age) > EasingMapper.Map(agentSimParams._AgeInfluence, ConstantSource.d(0), ConstantSource.d(8), ConstantSource.d(34), ConstantSource.d(29), EasingMapper.Linear)) continue;


                // The gap must be strictly below the tolerance. With alpha 0.5 and a tolerance of
                // 0.2, a partner at 0.6 passes and one at 0.8 does not.
                var betha = resAgent._Characteristics._Sociability;
                var sociabilityDistance = Math.Abs(alpha - betha);
                bool shouldMatch = sociabilityDistance < agentSimParams._SociabilityTolerance;
                //Second Filter - Sociability Distance
                if (!shouldMatch) continue;

                // A quarter of the two agents' summed initial accelerations, combined with
                // eventWeight by ClampWeight, gives the chance that the final roll must stay
                // under.
                var alphaTimesWeights = (_Characteristics.InitialAcceleration + resAgent._Characteristics.InitialAcceleration) / 4;
                var roll = ResponseCalculator.ClampWeight(eventWeight, alphaTimesWeights);
                bool mark;

                //Third Filter, rolling dice, final chance.
                mark = _Characteristics.RandomSource.NextDouble() < roll;


                // The first candidate that passes every filter and the roll ends the search, so
                // later agents in the list are never tried.
                if (mark)
                {
                    this.OperateOnInteractedAgents(resAgent, agentSimParams);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The clone gets a newly constructed history from the field initializer and its own
        /// scratch buffers, not copies of this agent's.
        /// </summary>
        internal Melvofen_CA_AgentInstance Clone()
        {
            var ins = new Melvofen_CA_AgentInstance
            {
                _Characteristics = _Characteristics.Clone(),
                _State = _State.Clone()
            };

            return ins;
        }

        /// <summary>
        /// Adds one entry to each history list per call, so the footpath and the socialization text
        /// stay the same length.
        /// </summary>
        internal void RecordFootpath(Point3d point3D)
        {
            _History._Footpath.Add(point3D);
            _History._SocializationData.Add(StateTextExtensions.ToDisplayText(_State._CurrentStatus));
        }

        /// <summary>
        /// Creates the agents of every agent type, grouped by the ground cell of their gate.
        /// IsActive is set when the creation was cancelled.
        /// </summary>
        internal static AgentIndex CreateAgents(
            List<Melvofen_CA_AgentType> agentTypes,
            IReadOnlyList<Position2D> rulesets,
            Mesh groundMesh,
            int globalSeed,
            Func<bool> isCancelled)
        {
            // rulesets is read at the agent type's index, so it needs an entry for each type.
            // Types with counts 3 and 2 give five agents with (i, j) pairs (0,0), (0,1), (0,2),
            // (1,0) and (1,1). Cancellation is checked before each agent and returns the agents
            // made so far.
            var result = new AgentIndex();

            for (int i = 0; i < agentTypes.Count; i++)
            {
                for (int j = 0; j < agentTypes[i]._Count; j++)
                {
                    if (isCancelled())
                    {
                        result.IsActive = true;
                        return result;
                    }

                    var agent = new Melvofen_CA_AgentInstance(agentTypes[i], rulesets[i], groundMesh, globalSeed, i, j);
                    // The starting cell set by the state constructor is the group key.
                    var gate = agent._State._CurrentLocation;

                    if (!result.Groups.TryGetValue(gate, out var group))
                    {
                        group = new List<Melvofen_CA_AgentInstance>();
                        result.Groups.Add(gate, group);
                    }

                    group.Add(agent);
                    result.Members.Add(agent);
                }
            }

            return result;
        }

        /// <summary>
        /// Weighs the neighbouring cells the agent can step on: their sociability, the sociability seen ahead
        /// within its personal space, the progress they make towards its current target, less the
        /// movement history influence for recently visited cells.
        /// </summary>
        private WeightedTargets BuildWeightedTargets(
            Dictionary<int, GroundCellClass> environment,
            List<int> neighborhood,
            Melvofen_CA_SimulationDefaults agentSimParams,
            out double maxWeight,
            out double minWeight)
        {
            // Reuses the agent's buffer, so an earlier call's targets are discarded here.
            var targets = _weightedTargets;
            targets.Reset(neighborhood.Count);
            maxWeight = double.MinValue;
            minWeight = double.MaxValue;

            var current = environment[_State._CurrentLocation];
            // targetIndex is -1 without targets, and hasTarget is also false when that index is
            // not a key of environment.
            var targetIndex = _Characteristics._Targets != null && _Characteristics._Targets.Count > 0 ? _Characteristics._Targets[0].Index : -1;
            var hasTarget = environment.TryGetValue(targetIndex, out var target);
            var currentDistance = hasTarget ? current._Location.DistanceTo(target._Location) : 0.0;

            for (int i = 0; i < neighborhood.Count; i++)
            {
                var index = neighborhood[i];
                if (!environment.TryGetValue(index, out var cell) || !cell._Visitable) continue;
                // A blocked cell is still allowed when it is the target itself, while a cell
                // already at capacity is always skipped.
                if ((cell.IsBlocked && index != targetIndex) || cell.Agents.Count >= cell.Capacity) continue;

                var weight = cell.Sociability + current.GetVisitWeight(index, _Characteristics._PersonalSpace, environment, out _);

                var stepLength = current._Location.DistanceTo(cell._Location);
                // The ratio lies between -1 and 1, by the triangle inequality. With the current
                // cell 10 from the target, a step of 1 to a cell 9 away adds 1, and a sideways
                // step adds about 0. A zero-length step is skipped to avoid dividing by zero.
                if (hasTarget && stepLength > 0.0)
                    weight += (currentDistance - cell._Location.DistanceTo(target._Location)) / stepLength;

                // Recently visited gates are penalised to discourage back-and-forth moves.
                if (_State.VisitedGates.Contains(index))
                    weight -= agentSimParams._MovementHistoryInfluence;

                targets.Add(index, weight);
                maxWeight = Math.Max(maxWeight, weight);
                minWeight = Math.Min(minWeight, weight);
            }

            return targets;
        }

        private int GetInitialExit(
          Dictionary<int, GroundCellClass> environment,
          WeightedTargets targets,
          List<int> localNeighborhood,
          Melvofen_CA_SimulationDefaults agentSimParams)
        {
            // Returns -1 when there is no first target or it is not in environment.
            if (_Characteristics._Targets == null || _Characteristics._Targets.Count == 0 || !environment.TryGetValue(_Characteristics._Targets[0].Index, out var initialExit))
                return -1;

            Point3d exitLoc = initialExit._Location;
            double minDist = double.MaxValue;
            int minIndex = -1;
            // Searches the whole neighbourhood, including cells filtered out of targets, through
            // the indexer, so every neighbour key must exist in environment. Strict < keeps the
            // first of equally near cells.
            for (int i = 0; i < localNeighborhood.Count; i++)
            {
                var item = environment[localNeighborhood[i]];
                var loc = item._Location;
                double dist = exitLoc.DistanceTo(loc); // Using Rhino's method to calculate distance

                if (dist < minDist)
                {
                    minDist = dist;
                    minIndex = localNeighborhood[i];
                }
            }

            if (minIndex == -1)
                return -1;

            // If the nearest neighbour was filtered out, no entry gets the exit adjustment.
            var exitNeighIdx = targets.IndexOf(minIndex);
            if (exitNeighIdx == -1)
                return -1;
            // Maps awareness linearly from 0..1 onto 0..1, so an awareness of 0.25 quarters the
            // raw weight of the exit-side cell.
            targets.Weights[exitNeighIdx] *= EasingMapper.Map(agentSimParams._ExitAwareness, 0, 1, 0, 1, EasingMapper.Linear);
            return exitNeighIdx;
        }

        private void OperateOnInteractedAgents(Melvofen_CA_AgentInstance other, Melvofen_CA_SimulationDefaults agentSimParams)
        {
            _State._CurrentStatus = AgentStatus.Interacting;
            other._State._CurrentStatus = AgentStatus.Interacting;

            _History._SocialInteractions += 1;
            other._History._SocialInteractions += 1;

            // The bounds are cast to int, which truncates fractions. Both agents get the same
            // drawn duration in Tag.
            var interactionTime = _Characteristics.RandomSource.Next((int)agentSimParams._InteractionTime.Min, (int)agentSimParams._InteractionTime.Max);
            _State.Tag = interactionTime;
            other._State.Tag = interactionTime;

            // Each agent remembers the other, so TryInteract will not pair them again.
            _History._PreviouslyInteractedAgents.Add(other);
            other._History._PreviouslyInteractedAgents.Add(this);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Groups maps a gate cell index to the agents starting there; Members lists the same
        /// agents in creation order.
        /// </summary>
        internal class AgentIndex
        {
            internal Dictionary<int, List<Melvofen_CA_AgentInstance>> Groups { get; set; } = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
            internal List<Melvofen_CA_AgentInstance> Members { get; set; } = new List<Melvofen_CA_AgentInstance>();
            internal bool IsActive { get; set; }
        }

        /// <summary>
        /// Keeps cell indices and weights in parallel lists, where position i of one belongs with
        /// position i of the other.
        /// </summary>
        private class WeightedTargets
        {
            private readonly List<int> _indices;
            internal List<int> Indices { get => _indices; }

            private readonly List<double> _weights;
            internal List<double> Weights { get => _weights; }


            internal int Count { get => Indices.Count; }
            internal WeightedTargets()
            {
                _indices = new List<int>();
                _weights = new List<double>();
            }

            /// <summary>
            /// Capacity only grows, so a buffer sized for a large neighbourhood is kept for later
            /// calls.
            /// </summary>
            internal void Reset(int capacity)
            {
                Indices.Clear();
                Weights.Clear();

                if (Indices.Capacity < capacity)
                    Indices.Capacity = capacity;

                if (Weights.Capacity < capacity)
                    Weights.Capacity = capacity;
            }

            internal void Add(
                int index,
                double weight)
            {
                Indices.Add(index);
                Weights.Add(weight);
            }

            /// <summary>
            /// Linear search returning the position of a cell index in the list, or -1 when absent.
            /// </summary>
            internal int IndexOf(int index)
            {
                for (int i = 0; i < Indices.Count; i++)
                {
                    if (Indices[i] == index)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
    }
}
