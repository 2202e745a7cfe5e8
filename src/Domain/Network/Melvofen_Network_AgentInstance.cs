/*
 * Builds network agents from agent types, walks them tick by tick along precomputed path branches,
 * and pairs nearby agents for socializing. Generation computes one weighted path leg per target,
 * sampled into branch k of the agent's PathPoints. Agents whose path is incomplete are dropped,
 * and the rest are grouped by gate location. During simulation, UpdateStatus, HasNextStep, Advance
 * and NextPosition share the state counters Step (current branch), Delay (index within that
 * branch) and Cycle (remaining dwell ticks). TrySocializeWith, reached either from a plain list or
 * through the spatial grid's NeighbourFilter, marks both partners as socializing and records the
 * pairing in both histories.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel.Data;

using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Algorithms;
using BellaNex.Defaults.Network;

namespace BellaNex.Domain.Network
{
    /// <summary>
    /// One simulated walker, made of its fixed characteristics (ID, gate, targets, path branches,
    /// random source), its changing state (location, status, counters, frame), its history and an
    /// optional character geometry that follows it.
    /// </summary>
    public class Melvofen_Network_AgentInstance
    {
        //======| Private Attributes |================================
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_AgentCharacteristics _Characteristics = new Melvofen_Network_AgentCharacteristics();
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_AgentState _State = new Melvofen_Network_AgentState();
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_AgentHistory _History = new Melvofen_Network_AgentHistory();

        /// <summary>
        /// Stays an empty character unless the agent type enables appearance, in which case the
        /// constructor swaps in a per-agent duplicate.
        /// </summary>
        internal Melvofen_Character Character = new Melvofen_Character();

        //======| Constructors |======================================
        public Melvofen_Network_AgentInstance() { }

        /// <summary>
        /// Uses the default center and forwards the type index i and agent index j, which feed the
        /// characteristics along with the seed.
        /// </summary>
        public Melvofen_Network_AgentInstance(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j) :
            this(agentType, center: default, globalSeed, i, j)
        {

        }

        /// <summary>
        /// The characteristics are created first because the state starts at the gate location they
        /// choose.
        /// </summary>
        internal Melvofen_Network_AgentInstance(Melvofen_Network_AgentType _AgentType, Position2D center, int _GlobalSeed, int i, int j)
        {
            bool _Appearance = _AgentType._BehaviorDefaults._AgentCharacter.IsEnabled;

            _Characteristics = new Melvofen_Network_AgentCharacteristics(_AgentType, center, _GlobalSeed, i, j);

            _State = new Melvofen_Network_AgentState(_Characteristics._Gate._Location);

            if (_Appearance == true)
            {
                // The geometry is duplicated so that aligning one agent's character never moves
                // another's, and the state frame starts at the character's own plane so later
                // PlaneToPlane transforms have the right source.
                Character = _AgentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();
                _State.Frame = Character._Plane;
            }
        }

        //======| Generation |========================================

        /// <summary>
        /// Generates the agents of every agent type and their paths along the path network: one branch per target,
        /// from the gate to the first target and on from target to target, sampled at the agent's step length.
        /// Agents are grouped by the location of their gate.
        /// </summary>
        /// <param name="agentTypes">The agent types</param>
        /// <param name="positions">The ruleset adjustment of each agent type</param>
        /// <param name="pathNetwork">The path network the agents walk on</param>
        /// <param name="globalSeed">The simulation seed</param>
        /// <param name="isCancelled">Returns true when the generation is to stop</param>
        internal static AgentBuffer GenerateNetworkAgents(List<Melvofen_Network_AgentType> agentTypes, IReadOnlyList<Position2D> positions, Melvofen_PathNetwork pathNetwork, int globalSeed, Func<bool> isCancelled)
        {
            AgentBuffer buffer = new AgentBuffer();

            for (int i = 0; i < agentTypes.Count; i++)
            {
                Melvofen_Network_AgentType agentType = agentTypes[i];

                // A type with no gates or no targets can't produce a path, so it only adds a label
                // and gets no tag line.
                if (agentType._Gates == null || agentType._Gates.Count == 0 || agentType._Targets == null || agentType._Targets.Count == 0)
                {
                    buffer.Labels.Add($"Agent type '{agentType._Name}' has no gates or no targets; no agents generated.");
                    continue;
                }

                int generated = 0;

                for (int j = 0; j < agentType._Count; j++)
                {
                    // On cancellation, the partial buffer is returned with Flagged set; agents
                    // finished so far are kept, and the current type gets no tag.
                    if (isCancelled())
                    {
                        buffer.Flagged = true;
                        return buffer;
                    }

                    // positions is indexed by the type index i, so it needs at least one entry per
                    // agent type.
                    Melvofen_Network_AgentInstance agent = new Melvofen_Network_AgentInstance(agentType, positions[i], globalSeed, i, j);
                    Point3d from = agent._Characteristics._Gate._Location;

                    for (int k = 0; k < agent._Characteristics._Targets.Count; k++)
                    {
                        Point3d to = agent._Characteristics._Targets[k]._Location;
                        // Each leg is searched separately and starts where the previous leg's
                        // target ended.
                        List<Point3d> path = pathNetwork.FindWeightedPath(from, to);

                        if (path.Count == 0)
                        {
                            buffer.Labels.Add($"Agent {agent._Characteristics._ID}: no path from {from} to {to}.");
                            // A missing leg stops the search, leaving fewer branches than targets,
                            // and the check below then drops the agent.
                            break;
                        }

                        // Branch k holds the sampled points of leg k, which lets Step index
                        // branches and targets alike.
                        agent._Characteristics.PathPoints.AddRange(Melvofen_Network_Environment.SamplePathPoints(agent, path), new GH_Path(k));
                        from = to;
                    }

                    // Dropped agents aren't counted, so with 10 requested and 2 failing legs the
                    // tag reads "8 of 10".
                    if (agent._Characteristics.PathPoints.BranchCount != agent._Characteristics._Targets.Count)
                    {
                        continue;
                    }

                    // Grouping uses the exact gate point as the key, so agents share a list only
                    // when their gate coordinates are equal.
                    Point3d key = agent._Characteristics._Gate._Location;

                    if (!buffer.AgentsByPoint.ContainsKey(key))
                    {
                        buffer.AgentsByPoint[key] = new List<Melvofen_Network_AgentInstance>();
                    }

                    buffer.AgentsByPoint[key].Add(agent);
                    buffer.Agents.Add(agent);
                    generated += 1;
                }

                buffer.Tags.Add($"Agent type '{agentType._Name}': {generated} of {agentType._Count} agents generated.");
            }

            return buffer;
        }

        //======| Instance Methods |===================================

        internal bool HasNextBranch()
        {
            // An out-of-range Step, including the value Advance leaves after the last branch,
            // counts as finished; otherwise the agent is finished only on the last branch at its
            // last point with no dwell left, e.g. 3 branches, Step 2, a 5-point branch, Delay 4
            // and Cycle 0.
            if (_State.Step < 0 || _State.Step >= _Characteristics.PathPoints.BranchCount) return true;

            return (_State.Delay >= _Characteristics.PathPoints.Branch(_State.Step).Count - 1
                    && _State.Cycle == 0
                    && _State.Step == _Characteristics.PathPoints.BranchCount - 1) ? true : false;
        }

        internal void Interact(SpatialHashGrid<Melvofen_Network_AgentInstance> _SpatialGrid, List<Melvofen_Network_AgentInstance> _CurrentAgents)
        {
            // Hands the grid this agent, its personal-space radius and the caller's list for the
            // nearby search.
            _SpatialGrid.CollectNearby(
                    this,
                    _Characteristics._PersonalSpace,
                    _CurrentAgents);
        }

        internal bool ShouldInteract(
            List<Melvofen_Network_AgentInstance> _AgentsList,
            Melvofen_Network_Environment _DistractionMilieu,
            Melvofen_Network_SimulationDefaults _Defaults,
            HashSet<Melvofen_Network_AgentInstance> agentsProcessed
            )
        {
            // Environmental sociability is eased by time of day, month and noise, weighted by the
            // time/month influence setting.
            double sociability = CurveMath.ComputeEased(_DistractionMilieu._Sociability,
                                                        _DistractionMilieu._MilieuDefaults._TimeOfDay,
                                                        _DistractionMilieu._MilieuDefaults._Month,
                                                        _DistractionMilieu._NoiseLevel,
                                                        _Defaults._TimeMonthInfluence);

            double age_Influence = _Defaults._AgeInfluence;
            // The resulting value becomes the age tolerance, the largest age difference
            // TrySocializeWith accepts.
            double age_Factor = EasingMapper.Map(age_Influence, 0, 8, 34, 29, EasingMapper.Linear);

            return FindPartner(_AgentsList, _Defaults, sociability, age_Factor, agentsProcessed);
        }

        /// <summary>
        /// Tests the candidates in list order and stops at the first successful pairing, so one
        /// call pairs at most once; because each test draws from this agent's Random, the order
        /// affects which partner is chosen.
        /// </summary>
        internal bool FindPartner(List<Melvofen_Network_AgentInstance> _CurrentAgents, Melvofen_Network_SimulationDefaults _Defaults, double _Sociability, double age_Factor, HashSet<Melvofen_Network_AgentInstance> agentsProcessed)
        {
            Tuple<int, int> _AgentID = _Characteristics._ID;
            Random _Random = _Characteristics.Random;
            double _Sociabil_Agent = _Characteristics._Sociability, _Age = _Characteristics._Age;
            double _Sociabil_Eased = CurveMath.Identity(_Sociabil_Agent);

            for (int i = 0; i < _CurrentAgents.Count; i++)
            {
                Melvofen_Network_AgentInstance outer = _CurrentAgents[i];

                bool _Final_SocializationCheck = TrySocializeWith(outer, _Defaults, _Sociability, age_Factor, _AgentID, _Random, _Age, _Sociabil_Eased, agentsProcessed);

                if (_Final_SocializationCheck == true)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Runs the same tests as FindPartner, but the candidates come from the spatial grid within
        /// the personal space instead of from a list.
        /// </summary>
        internal bool TryFindPartner(
            SpatialHashGrid<Melvofen_Network_AgentInstance> _SpatialGrid,
            Melvofen_Network_SimulationDefaults _Defaults,
            double _Sociability,
            double age_Factor,
            HashSet<Melvofen_Network_AgentInstance> agentsProcessed
            )
        {
            // first init the starting values for the nested functions
            Tuple<int, int> _AgentID = _Characteristics._ID;
            Random _Random = _Characteristics.Random;

            double _Sociabil_Agent = _Characteristics._Sociability;
            double age_Start = _Characteristics._Age;
            double _Sociabil_Eased = CurveMath.Identity(_Sociabil_Agent);

            // Packing the arguments into a struct passed by ref lets the grid call back into
            // TrySocializeWith per neighbour.
            NeighbourFilter filter = new NeighbourFilter(this, _Defaults, _Sociability, age_Factor, _AgentID, _Random, age_Start, _Sociabil_Eased, agentsProcessed);

            // the spatial grid runs the filter on every agent within the personal space
            bool _ContmSearch = _SpatialGrid.ContainsWithin(this, _Characteristics._PersonalSpace, ref filter);

            return _ContmSearch;
        }

        private bool TrySocializeWith(
            Melvofen_Network_AgentInstance _OutAgent,
            Melvofen_Network_SimulationDefaults _Defaults,
            double _EnvSociability,
            double _AgeTolerance,
            Tuple<int, int> _AgentID,
            Random _Randomizer,
            double _Age,
            double _Sociability,
            HashSet<Melvofen_Network_AgentInstance> agentsProcessed
            )
        {
            // Lets us skip initialized agents	
            if (_OutAgent._Characteristics._ID == _AgentID) return false;

            //if agent had been assigned then lets skip it
            if (agentsProcessed.Contains(_OutAgent)) return false;

            // Skip if agent is busy with grouping
            if (( _OutAgent._State._CurrentStatus == AgentStatus._Grouping ))
                return false;


            // Skip agents that were already interacted with
            if (_History._PreviouslyInteractedAgents.Contains(_OutAgent))
            {
                // Previously interacted partners are skipped, and because Check_Compatibility
                // records both sides, a pair never meets twice.
                return false;
            }

            // Skip if the age difference exceeds the tolerance
            if (Math.Abs(_Age - _OutAgent._Characteristics._Age) > _AgeTolerance) return false;
            {

                // The sociability difference must be strictly below the tolerance, e.g. 0.6 and
                // 0.45 differ by 0.15, which passes a tolerance of 0.2.
                double _W_OutAgent = _OutAgent._Characteristics._Sociability;
                double _W_Tolerance = Math.Abs(_Sociability - _W_OutAgent);
                bool _W_FinalCheck = _W_Tolerance < _Defaults._SociabilityTolerance;

                if (_W_FinalCheck == false) return false;
                // The two agents' offsets are averaged so the chance is symmetric between the
                // pair.
                double _AvgDraw = (_Characteristics.Offset + _OutAgent._Characteristics.Offset) / 2.0;
                double _FinalSocialCheck = ResponseCalculator.ClampWeight(_EnvSociability, _AvgDraw);
                // The random draw comes last, so cheap checks reject most candidates before any
                // random number is consumed.
                bool _Final_SocialCheck = _Randomizer.NextDouble() < _FinalSocialCheck;

                if (!_Final_SocialCheck) return false;

                // Succeeding here changes both agents' status, history and Phase.
                Check_Compatibility(_OutAgent, _Defaults);

                return true;
            }
        }

        /// <summary>
        /// True once Delay has reached the branch's last index, e.g. Delay 4 on a 5-point branch;
        /// an invalid Step or missing branch throws instead of returning.
        /// </summary>
        internal bool HasNextStep()
        {
            if (_State.Step < 0 || _State.Step >= _Characteristics.PathPoints.BranchCount)
                throw new ArgumentOutOfRangeException($"{_State.Step} {_Characteristics.PathPoints.BranchCount} {_Characteristics._ID}");

            List<Point3d> branch = _Characteristics.PathPoints.Branch(_State.Step);

            if (branch == null)
                throw new NullReferenceException($"{_State.Step} {_Characteristics._ID}");

            return (_State.Delay < branch.Count - 1) ? false : true;
        }

        internal void Advance(int tick, int tickCount)
        {
            // Bounds are checked against the target count; after generation it equals the branch
            // count because agents with incomplete paths are dropped.
            if (_State.Step < 0 || _State.Step >= _Characteristics._Targets.Count)
                throw new ArgumentOutOfRangeException($"{_State.Step} {_Characteristics._Targets.Count} {_Characteristics._ID}");

            Melvofen_Network_Program target = _Characteristics._Targets[_State.Step];

            // Random.Next excludes its upper bound, so Min 3 and Max 6 give 3 to 5 ticks; equal
            // bounds give Min, and Min above Max throws.
            int dwellTime = _Characteristics.Random.Next((int)target._AttributesDefaults._DwellTime.Min, (int)target._AttributesDefaults._DwellTime.Max);
            _State.Cycle = dwellTime;

            // After the last branch, Step equals BranchCount, which HasNextBranch reads as
            // finished and UpdateStatus guards against.
            _State.Step += 1;
            // Resetting Delay to 0 makes the next NextPosition return index 1 of the new branch.
            _State.Delay = 0;
            _State._CurrentStatus = AgentStatus._Dwelling;
        }

        /// <summary>
        /// Starts a new agent walking, counts down its dwell time at a target and, at the end of a branch,
        /// moves it on to its next target.
        /// </summary>
        internal void UpdateStatus(int seed, int iteration)
        {
            // A starting agent switches to AgentStatus.C and may advance in the same call.
            if (_State._CurrentStatus == AgentStatus.Starting)
            {
                _State._CurrentStatus = AgentStatus.C;
            }
            else if (_State._CurrentStatus == AgentStatus._Dwelling)
            {
                // One call per tick counts dwell down, so Cycle 2 holds the agent for two calls
                // and releases it on the third.
                if (_State.Cycle > 0)
                {
                    _State.Cycle -= 1;
                    return;
                }
                _State._CurrentStatus = AgentStatus.C;
            }

            // The Step bound check runs before HasNextStep, which would otherwise throw once Step
            // has passed the last branch; any other status, such as socializing, does nothing
            // here.
            if (_State._CurrentStatus == AgentStatus.C && _State.Step < _Characteristics.PathPoints.BranchCount && HasNextStep())
            {
                Advance(seed, iteration);
            }
        }

        /// <summary>
        /// Callers need HasNextStep to be false first, because stepping past the branch's end
        /// throws.
        /// </summary>
        internal Point3d NextPosition()
        {
            if (_State.Step < 0 || _State.Step >= _Characteristics.PathPoints.BranchCount)
                throw new ArgumentOutOfRangeException($"{_State.Step} {_Characteristics.PathPoints.BranchCount} {_Characteristics._ID}");

            List<Point3d> branch = _Characteristics.PathPoints.Branch(_State.Step);

            if (branch == null)
                throw new NullReferenceException($"{_State.Step} {_Characteristics._ID}");

            if (!(_State.Delay + 1 < branch.Count))
                throw new ArgumentOutOfRangeException($"{_State.Delay} {branch.Count} {_Characteristics._ID}");

            // Delay is incremented before indexing, so the branch's first point is never returned
            // by this method.
            _State.Delay += 1;
            return branch[_State.Delay];
        }

        internal Melvofen_Network_AgentInstance Clone()
        {
            // The clone gets copied characteristics and state but a fresh, empty history from the
            // field initializer.
            Melvofen_Network_AgentInstance clone = new Melvofen_Network_AgentInstance()
            {
                _Characteristics = _Characteristics.Clone(),
                _State = _State.Clone()
            };

            // The frame is copied only alongside duplicated geometry, keeping frame and geometry
            // consistent for AlignToPlane.
            if (Character.IsEnabled)
            {
                clone.Character = Character.DuplicateCharacter();
                clone._State.Frame = _State.Frame;
            }

            return clone;
        }

        internal void RecordHistory()
        {
            // One call per tick advances active time and appends the current location and display
            // text of the status.
            _History._ActiveTime += 1;
            _History._Footpath.Add(_State._CurrentLocation);
            _History._SocializationData.Add(StateTextExtensions.ToDisplayText(_State._CurrentStatus));
        }

        // simplified below code to utilize a struct instead to pass in and reduce the loading.
        private struct NeighbourFilter : IAgentPredicate<Melvofen_Network_AgentInstance>
        {
            // fields representing all references
            private readonly Melvofen_Network_AgentInstance _Agent;
            private readonly Melvofen_Network_SimulationDefaults _Defaults;
            private readonly double _EnvSociability;
            private readonly double _AgeTolerance;
            private readonly Tuple<int, int> _AgentID;
            private readonly Random _Randomizer;
            private readonly double _Age;
            private readonly double _Sociability;
            private readonly HashSet<Melvofen_Network_AgentInstance> _AgentsProcessed;

            /// <summary>
            /// Captures everything TrySocializeWith needs, so the grid can test each neighbour
            /// through a single Process call.
            /// </summary>
            internal NeighbourFilter(
                Melvofen_Network_AgentInstance agent,
                Melvofen_Network_SimulationDefaults defaults,
                double envSociability, double ageTolerance,
                Tuple<int, int> agentId,
                Random randomizer,
                double age,
                double sociability,
                HashSet<Melvofen_Network_AgentInstance> agentsProcessed)
            {
                _Sociability = sociability; _AgentsProcessed = agentsProcessed; _Age = age; _Randomizer = randomizer; _AgentID = agentId; _AgeTolerance = ageTolerance; _EnvSociability = envSociability;
                _Defaults = defaults; _Agent = agent;
            }

            // exposed method through the Interface used to process all agents that are not prior
            public bool Process(Melvofen_Network_AgentInstance Out_Agent)
            {
                // The result for each neighbour is the same pairing test used by FindPartner, run
                // on behalf of the stored agent.
                return _Agent.TrySocializeWith(
                    Out_Agent,
                    _Defaults,
                    _EnvSociability,
                    _AgeTolerance,
                    _AgentID,
                    _Randomizer,
                    _Age,
                    _Sociability,
                    _AgentsProcessed);
            }
        }


        //====| Util Functions |================
        //Util
        private void Check_Compatibility(Melvofen_Network_AgentInstance socialize_Agent, Melvofen_Network_SimulationDefaults defaults)
        {
            // initialize the socialization variables
            _History._PreviouslyInteractedAgents.Add(socialize_Agent);
            // Both histories are updated so that neither agent can choose the other again.
            socialize_Agent._History._PreviouslyInteractedAgents.Add(this);

            _State._CurrentStatus = AgentStatus._Socializing;
            socialize_Agent._State._CurrentStatus = AgentStatus._Socializing;

            // keep track of how many times an agent is socializing
            _History._SocialInteractions += 1;
            // Both counters rise, so one pairing counts once for each agent.
            socialize_Agent._History._SocialInteractions += 1;


            // Amount of Random Dwell Time for Socialization, defined by User Input

            int socializationTime = _Characteristics.Random.Next((int)defaults._InteractionTime.Min, (int)defaults._InteractionTime.Max);
            // Both partners get the same socialization time, drawn from this agent's Random with
            // an exclusive upper bound.
            _State.Phase = socializationTime;
            socialize_Agent._State.Phase = socializationTime;
        }

        internal void AlignToPlane()
        {
            if (!Character.IsEnabled) return;

            // The frame's Y axis serves as heading; with no character, or a zero heading, nothing
            // is transformed.
            Vector3d direction = _State.Frame.YAxis;
            if (direction.IsZero) return;

            // For heading (0,1,0), the cross product with Z gives side (1,0,0), and the new
            // plane's normal points up; a vertical heading gives a zero side and is skipped.
            Vector3d side = Vector3d.CrossProduct(direction, Vector3d.ZAxis);
            if (side.IsZero) return;

            Plane target = new Plane(_State._CurrentLocation, side, direction);
            // Geometry moves from the stored frame to an upright frame at the current location.
            Transform xform = Transform.PlaneToPlane(_State.Frame, target);

            foreach (GeometryBase geometry in Character._Geometry)
            {
                geometry.Transform(xform);
            }

            // Storing the new frame makes the next call transform from the current pose rather
            // than reapply an earlier move.
            _State.Frame = target;
        }

        //======| OVERRIDES |========================
        public override string ToString()
        {
            return $"Melvofen Agent Characteristics";
        }

        /// <summary>
        /// Result of generation: grouped and flat agent lists, Labels for skipped types and missing
        /// paths, Tags with per-type counts, and Flagged set when cancelled.
        /// </summary>
        internal class AgentBuffer
        {
            internal Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> AgentsByPoint { get; set; } = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>();
            internal List<Melvofen_Network_AgentInstance> Agents { get; set; } = new List<Melvofen_Network_AgentInstance>();
            internal List<string> Labels { get; set; } = new List<string>();
            internal List<string> Tags { get; set; } = new List<string>();
            internal bool Flagged { get; set; }
        }
    }
}
