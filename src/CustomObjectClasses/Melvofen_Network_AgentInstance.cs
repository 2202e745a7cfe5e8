#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using Rhino.Geometry;

using Newtonsoft.Json;

using BellaNex.DefaultParameters;
using BellaNex.Constructors.Network.TargetGen;
using BellaNex.Utilities;
using BellaNex.JSONData;
using System.Collections.Concurrent;
using BellaNex.Constructors.Network;

#endregion

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Represents an individual agent (pedestrian) instance within a network-based simulation environment.
    /// </summary>
    /// <remarks>A network agent progresses through a sequence of target locations within a simulated
    /// environment, making decisions based on its internal state and interactions with other agents and targets. Each
    /// agent maintains detailed characteristics, state, and behavioral history, which influence transitions and
    /// interactions. Agents may be duplicated for simulation purposes, and their embodiment in 3D space can be updated
    /// after movement. Typical workflows include initializing an agent, invoking movement logic to advance the agent,
    /// and using transition methods to record social and physical interactions.
    /// Especially when tracking interactions between agents, use the TryAgentTransition(List{Melvofen_Network_AgentInstance},
    /// Melvofen_Network_Environment, Melvofen_Network_SimulationDefaults) method.</remarks>
    public class Melvofen_Network_AgentInstance
    {
        #region Classes

        [JsonProperty]
        internal Melvofen_Network_AgentCharacteristics _Characteristics = new Melvofen_Network_AgentCharacteristics();

        [JsonProperty]
        internal Melvofen_Network_AgentState _State = new Melvofen_Network_AgentState();

        [JsonProperty]
        internal Melvofen_Network_AgentHistory _History = new Melvofen_Network_AgentHistory();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Melvofen_Network_AgentInstance"/> class.
        /// </summary>
        public Melvofen_Network_AgentInstance()
        {

        }

        /// <summary>
        /// Initializes a new instance of the Melvofen_Network_AgentInstance class with the specified agent type, seed
        /// and indices.
        /// </summary>
        /// <param name="agentType">The type definition that specifies the behavior and attributes for the agent instance. Cannot be null.</param>
        /// <param name="globalSeed">The global seed used to initialize the agent's stochastic properties.</param>
        /// <param name="i">The first index identifying the agent.</param>
        /// <param name="j">The second index identifying the agent.</param>
        public Melvofen_Network_AgentInstance(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j)
        {
            bool hasCharacter = agentType._BehaviorDefaults._AgentCharacter.a;

            this._Characteristics = new Melvofen_Network_AgentCharacteristics(agentType, globalSeed, i, j);
            this._State = new Melvofen_Network_AgentState(this._Characteristics._Gate._Location);

            if (hasCharacter)
            {
                this._Character = agentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();
                this._State.kx = this._Character._Plane;
            }
        }

        #endregion

        internal Melvofen_Character _Character = new Melvofen_Character();

        #region Methods

        /// <summary>  
        /// Determines whether the agent has completed its predefined targets and sub-targets.  
        /// </summary>  
        /// <remarks>The agent is considered finished when its branch index lies outside the target
        /// structure, or when it has reached the last node of the last branch and no dwell time remains.
        /// </remarks>  
        /// <returns><see langword="true"/> if the agent has completed its path; otherwise, <see langword="false"/>.</returns>  
        internal bool HasCompletedPath()
        {
            bool completed = false;

            if (this._State.b < 0 || this._State.b >= this._Characteristics.kv.BranchCount)
            {
                completed = true;
            }

            else if (this._State.c >= this._Characteristics.kv.Branch(this._State.b).Count - 1 && this._State.e == 0 && this._State.b == this._Characteristics.kv.BranchCount - 1)
            {
                completed = true;
            }

            return completed;
        }

        /// <summary>
        /// Retrieves the neighboring agents whose personal space overlaps with this agent's personal space.
        /// </summary>
        /// <remarks>This method performs a spatial query using the agent's personal space radius to
        /// identify nearby agents. The returned list is suitable for collision detection, neighbor-based behaviors, or
        /// spatial analysis within the environment.</remarks>
        /// <param name="grid">The collection of agents to search within for proximity to this agent. Cannot be null.</param>
        /// <returns>A list of agents from the provided collection whose personal space is within the search radius of this
        /// agent's personal space.</returns>
        internal List<Melvofen_Network_AgentInstance> GetNeighbours(FullTreeGrid<Melvofen_Network_AgentInstance> grid)
        {
            List<Melvofen_Network_AgentInstance> neighbourAgents = new List<Melvofen_Network_AgentInstance>();

            List<Melvofen_Network_AgentInstance> foundAgents = grid.c(this, this._Characteristics._PersonalSpace);

            neighbourAgents = foundAgents;

            return neighbourAgents;
        }

        /// <summary>  
        /// Determines whether the current agent successfully transitions to interact with another agent, updating
        /// interaction data if applicable.  
        /// </summary>  
        /// <remarks>This method evaluates age and sociability compatibility and a probability derived from the
        /// environment to determine if an agent interaction occurs. If a valid transition happens, both the current and
        /// the interacting agent's states *and* histories are updated.  </remarks>  
        /// <param name="agents">The list of agents available for potential interaction.</param>  
        /// <param name="environment">The network environment containing sociability and milieu data.</param>  
        /// <param name="defaults">The simulation defaults used for interaction thresholds.</param>  
        /// <returns><see langword="true"/> if the current agent successfully transitions to interact with another agent;  
        /// otherwise, <see langword="false"/>.</returns>  
        internal bool TryAgentTransition(List<Melvofen_Network_AgentInstance> agents, Melvofen_Network_Environment environment, Melvofen_Network_SimulationDefaults defaults)
        {
            Tuple<int, int> agentId = this._Characteristics._ID;
            Random random = this._Characteristics.kt;
            double interactionProbability = MathFun.a(environment._Sociability, environment._MilieuDefaults._TimeOfDay, environment._MilieuDefaults._Month, environment._NoiseLevel, defaults._TimeMonthInfluence);
            double sociability = this._Characteristics._Sociability;
            double age = this._Characteristics._Age;

            for (int j = 0; j < agents.Count; j++)
            {
                Melvofen_Network_AgentInstance other = agents[j];

                if ((object)other._Characteristics._ID == (object)agentId)
                {
                    continue;
                }

                if (this._History._PreviouslyInteractedAgents.Contains(other))
                {
                    continue;
                }

                double ageDifference = Math.Abs(age - other._Characteristics._Age);

                if (ageDifference > EasingMapper.Map(defaults._AgeInfluence, 0.0, 1.0, 0.0, 21.0, EasingMapper.Linear))
                {
                    continue;
                }

                double adjustedSociability = MathFun.b(sociability);
                double sociabilityDifference = Math.Abs(adjustedSociability - other._Characteristics._Sociability);
                bool isCompatible = sociabilityDifference < defaults._SociabilityTolerance;

                if (isCompatible && random.NextDouble() < interactionProbability)
                {
                    this.Interact(other, defaults);

                    return true;
                }
            }

            return false;
        }

        /// <summary>  
        /// Determines whether the agent has reached the end of its current branch.  
        /// </summary>  
        /// <returns><see langword="true"/> if the agent's node index is at or beyond the last node of its current branch;  
        /// otherwise, <see langword="false"/>.  </returns>
        internal bool TryCharacterTransition()
        {
            bool reachedEnd = false;

            if (this._State.c >= this._Characteristics.kv.Branch(this._State.b).Count - 1)
            {
                reachedEnd = true;
            }

            return reachedEnd;
        }

        /// <summary>  
        /// Advances the agent to its next target branch.  
        /// </summary>  
        /// <remarks>This method moves the agent to the next branch, resets the node index, draws a dwell
        /// time from the next target's range and resets the status to its default value.  </remarks>  
        /// <param name="branchIndex">The index of the branch.</param>  
        /// <param name="nodeIndex">The index of the node.</param>  
        internal void AdvanceToNextTarget(int branchIndex, int nodeIndex)
        {
            this._State.b++;
            this._State.c = 0;
            Melvofen_Network_Program target = this._Characteristics._Targets[this._State.b];
            int dwellTime = this._Characteristics.kt.Next((int)target._AttributesDefaults._DwellTime.Min, (int)target._AttributesDefaults._DwellTime.Max);
            this._State.e = dwellTime;
            this._State._CurrentStatus = string.Empty;
        }

        /// <summary>  
        /// Advances the agent to the next node of its current branch and returns that node's point.  
        /// </summary>  
        /// <remarks>This method validates the agent's branch and node state before moving to the next node
        /// and throws an exception if the state is invalid.  </remarks>  
        /// <returns>A <see cref="Point3d"/> representing the next node on the agent's current branch.  </returns>  
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the agent's branch or node state is out of bounds.</exception>  
        /// <exception cref="NullReferenceException">Thrown if the branch associated with the agent's current state is null.</exception>  
        internal Point3d ComputeCurrentPoint()
        {
            if (this._State.b < 0 || this._State.b >= this._Characteristics.kv.BranchCount)
            {
                throw new ArgumentOutOfRangeException($"Computing CurrentPt: branchCount = {this._Characteristics.kv.BranchCount}, branchIndex = {this._State.b}. Incoherence with agent:'{this._Characteristics._ID}'.");
            }

            List<Point3d> path = this._Characteristics.kv.Branch(this._State.b);

            if (path == null)
            {
                throw new NullReferenceException($"Computing CurrentPt: branch {this._State.b} is null. Something went wrong with agent:'{this._Characteristics._ID}'. ERRCODE: 000");
            }

            if (this._State.c + 1 >= path.Count)
            {
                throw new ArgumentOutOfRangeException($"Computing CurrentPt: {path.Count} pts in path, nodeIndex = {this._State.c}. Incoherence with agent:'{this._Characteristics._ID}'.");
            }

            this._State.c++;

            return path[this._State.c];
        }

        /// <summary>  
        /// Creates a copy of the current <see cref="Melvofen_Network_AgentInstance"/> object, including its characteristics and state,
        /// and, when the agent has a character, its character and orientation plane.  
        /// </summary>  
        /// <returns>A new <see cref="Melvofen_Network_AgentInstance"/> object that is a duplicate of the current instance.</returns>  
        internal Melvofen_Network_AgentInstance Duplicate()
        {
            bool hasCharacter = this._Character.a;

            Melvofen_Network_AgentInstance melvofen_Network_AgentInstance = new Melvofen_Network_AgentInstance
            {
                _Characteristics = this._Characteristics.i(),
                _State = this._State.a(),
            };

            if (hasCharacter)
            {
                melvofen_Network_AgentInstance._Character = this._Character.DuplicateCharacter();
                melvofen_Network_AgentInstance._State.kx = this._State.kx;
            }

            return melvofen_Network_AgentInstance;
        }

        /// <summary>  
        /// Logs the current status and location of the agent into its historical records.  
        /// </summary>  
        /// <remarks>This method updates the agent's historical footpath with its current location,  
        /// appends its current status to the socialization data log and increments its active time. It is intended
        /// to be called during calculation steps to track the agent's activity and movement over time.  </remarks>  
        internal void RecordHistory()
        {
            this._History._Footpath.Add(this._State._CurrentLocation);
            this._History._SocializationData.Add(this._State._CurrentStatus);
            this._History._ActiveTime++;
        }

        /// <summary>  
        /// Records a social interaction between this agent and another agent.  
        /// </summary>
        /// <remarks>Both agents remember each other, are marked as interacting, share a randomly drawn
        /// interaction time and have their interaction counters incremented.</remarks>  
        /// <param name="other">The agent this agent interacts with.</param>  
        /// <param name="defaults">The simulation defaults providing the interaction time range.</param>  
        private void Interact(Melvofen_Network_AgentInstance other, Melvofen_Network_SimulationDefaults defaults)
        {
            int interactionTime = this._Characteristics.kt.Next((int)defaults._InteractionTime.Min, (int)defaults._InteractionTime.Max);

            {
                this._History._PreviouslyInteractedAgents.Add(other);
                other._History._PreviouslyInteractedAgents.Add(this);
                this._State._CurrentStatus = "***";
                other._State._CurrentStatus = "***";
                this._State.d = interactionTime;
                other._State.d = interactionTime;
                this._History._SocialInteractions++;
                other._History._SocialInteractions++;
            }

        }

        /// <summary>
        /// Moves the agent's character geometry to its current location, keeping the orientation given by the
        /// Y axis of its current plane.
        /// </summary>
        /// <remarks>This method only applies when the agent has a character. If the plane's Y axis is zero,
        /// the transformation is not applied.</remarks>
        internal void AlignCharacter()
        {
            if (_Character.a == false)
            {
                return;
            }

            Vector3d yAxis = this._State.kx.YAxis;
            Vector3d xAxis = Vector3d.CrossProduct(yAxis, Vector3d.ZAxis);

            bool isZero = yAxis.IsZero;

            if (isZero)
            {
                return;
            }

            Plane plane = new Plane(_State._CurrentLocation, xAxis, yAxis);

            Transform transform = Transform.PlaneToPlane(_State.kx, plane);

            foreach (GeometryBase geometry in _Character._Geometry)
            {
                geometry.Transform(transform);
            }

            _State.kx = plane;
        }

        public override string ToString()
        {
            return $"The object is a {GetType().FullName}";
        }
        #endregion
    }

}
