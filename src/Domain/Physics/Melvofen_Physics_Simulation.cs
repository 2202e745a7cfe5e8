using Eto.Drawing;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BellaNex.Domain.Physics
{
    public class Melvofen_Physics_Simulation
    {
        #region CONSTRUCTORS & METHODS

        // constructor method for shallow cloning
        public Melvofen_Physics_Simulation()
        {
        }

        // constructor method for deep copy
        public Melvofen_Physics_Simulation(Melvofen_PathNetwork pathNetwork, Dictionary<int, Melvofen_Physics_GroundCell> groundDictionary, Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances, Melvofen_Physics_Environment environment, List<Melvofen_Physics_Program> programs, int seed, Melvofen_Physics_SimulationDefaults defaults)
        {
            _PathNetwork = pathNetwork; // constructed outside when simulation constructed and passed on

            GroundCells = groundDictionary;
            AgentsByOrigin = agentInstances;
            foreach (Point3d point in agentInstances.Keys)
                _AgentInstancesList.AddRange(agentInstances[point]);
            _Environment = environment;
            _Programs = programs;
            _Seed = seed;

            // kept shallow: immutable by design
            _SimulationDefaults = defaults;

            // reset states
            IsRecording = true;

            // creategroundstructuressimulation
            List<KeyValuePair<int, Melvofen_Physics_GroundCell>> groundPairKeyValue = groundDictionary.ToList();// key: pointCode, value: ground
            CellIndices = groundPairKeyValue.Select(x => x.Key).ToList();
            Waypoints = new KdTree(groundPairKeyValue.Select(x => x.Value._Location).ToList());
        }

        #endregion

        #region METHODS_SIMULATION_RUN

        [Obsolete]
        internal void StepAgents(List<Melvofen_Physics_AgentInstance> agentInstances, SpatialHashGrid<Melvofen_Physics_AgentInstance> population, out List<Point3d> finalAgentLocations, out List<Point3d> footPath)
        {
            List<Point3d> updatedAgentLocations = new();
            List<Point3d> agentPath = new();

            for (int i = 0; i < agentInstances.Count; i++)
            {
                Melvofen_Physics_AgentInstance agentInstance = agentInstances[i];

                // agents that are not active keep their location
                bool agentActive = agentInstance._State._CurrentStatus == AgentStatus.Walking;
                if (!agentActive)
                {
                    agentPath.Add(agentInstance._State._CurrentLocation);
                    continue;
                }

                // update agentInstance's location (vector multiply) and update agent status
                agentInstance._State._CurrentLocation += agentInstance.UpdateLocation(population, _Environment, _Programs, _SimulationDefaults);

                // collect pathing data
                updatedAgentLocations.Add(agentInstance._State._CurrentLocation);
                agentInstance.Advance();
            }

            finalAgentLocations = updatedAgentLocations;
            footPath = agentPath;
        }

        internal SpatialHashGrid<Melvofen_Physics_AgentInstance> CollectFinishedAgents(List<Melvofen_Physics_AgentInstance> agentInstances)
        {
            SpatialHashGrid<Melvofen_Physics_AgentInstance> population = new(_SimulationDefaults.StepLimit);
            population.Clear();

            for (int i = agentInstances.Count - 1; i >= 0; --i)
            {
                Melvofen_Physics_AgentInstance agentInstance = agentInstances[i];

                // eject those that arrived or ran past their limit
                if (agentInstance.IsArrivedAtWaypoint(_SimulationDefaults._TargetTolerance)
                    || agentInstance.SeedOffset >= 5)
                {
                    agentInstance._State._CurrentStatus = AgentStatus.Terminated;
                    agentInstances.RemoveAt(i);
                    continue;
                }

                agentInstance._History._ActiveTime++;
                population.Add2(agentInstance);
            }
            return population;
        }

        private bool ContainsLocationQueueHeadTarget(Melvofen_Physics_AgentInstance agentInstance)
        {
            // empty agent-target queue: nothing to reach
            int currentQueueLength = agentInstance._Characteristics.Path.Count;
            if (currentQueueLength == 0)
                return false;

            // cached as currentTarget
            Point3d currentTarget = agentInstance._Characteristics.Path[0];

            bool goalMatches = agentInstance._State.Destination == currentTarget;
            if (!goalMatches)
                return false;

            // agentLocation within _TargetTolerance
            bool targetWithinLocationThreshold = agentInstance._State._CurrentLocation.DistanceTo(currentTarget) < _SimulationDefaults._TargetTolerance * 20;
            return targetWithinLocationThreshold;
        }

        private static bool TurningAngleSmall(Melvofen_Physics_AgentInstance agentInstance, Melvofen_Physics_AgentInstance neighbour)
        {
            // heading from velocity, flattened to the ground plane
            Vector3d heading = agentInstance._State._CurrentVelocity;
            heading.Z = 0;

            // no velocity: fall back to the direction of the current goal
            if (!heading.Unitize())
            {
                heading = agentInstance._State.Destination - agentInstance._State._CurrentLocation;
                heading.Z = 0;
                if (!heading.Unitize())
                    return true;
            }

            Vector3d toNeighbour = neighbour._State._CurrentLocation - agentInstance._State._CurrentLocation;
            toNeighbour.Z = 0;
            if (!toNeighbour.Unitize())
                return true;

            // neighbour lies within 90 degrees of the heading
            double dotProduct = Vector3d.Multiply(heading, toNeighbour);
            return dotProduct >= 0;
        }

        internal void UpdateAgentsInParallel(List<Melvofen_Physics_AgentInstance> agentInstances)
        {
            Parallel.For(0, agentInstances.Count, i =>
            {
                Melvofen_Physics_AgentInstance agentInstance = agentInstances[i];

                bool leavingRange = agentInstance.IsLeavingRange(_SimulationDefaults._TargetTolerance);
                if (!leavingRange)
                    return;

                // drop the reached waypoint and head to the next one
                agentInstance._Characteristics.Path.RemoveAt(0);
                bool hasNextTarget = agentInstance._Characteristics.Path.Count > 0;
                if (hasNextTarget)
                    agentInstance._State.Destination = agentInstance._Characteristics.Path[0];
            });
        }

        #endregion METHODS_SIMULATION
        #region METHODS_HELPER

        /// <summary>
        /// For previewing purposes. Returns a generated array of colors per provided list of colors.
        /// </summary>
        /// <param name="colors">Optional: pass a list of colors</param>
        /// <returns>Returns an int array</returns>
        private static int[] GenerateColors(List<Color> colors)
        {
            if (colors == null || colors.Count == 0)
                return Array.Empty<int>();

            int[] agentInstancesColors = new int[colors.Count];
            for (int i = 0; i < colors.Count; i++)
                agentInstancesColors[i] = AppTheme.ToSystemColor(colors[i]).ToArgb();

            return agentInstancesColors;
        }

        /// <summary>
        /// Update method: adds delayed populating agents to the main agentList. Called if number of cycles equal to delayTime.
        /// </summary>
        /// <param name="pointNewAgentDictionary"></param>
        /// <param name="agentList"></param>
        /// <param name="agentVisList"></param>
        /// <param name="runtime"></param>
        internal void AddNewAgents(Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> pointNewAgentDictionary, List<Melvofen_Physics_AgentInstance> agentList, List<Melvofen_Physics_AgentInstance> agentVisList, int runtime, out bool agentIsOut)
        {
            agentIsOut = false;
            foreach (Point3d point in pointNewAgentDictionary.Keys)
            {
                // delayTime: agentList[0]
                int delayTime = pointNewAgentDictionary[point][0]._Characteristics._Gate._AttributesDefaults._NewAgentsDelayTime;

                // valid list boolean
                bool isListAvailable = delayTime > 0;
                if (!isListAvailable)
                    continue;

                // is delayTime multiple on simulation run: runtime/delayTime < (int)(runtime/time)
                if (runtime / delayTime >= pointNewAgentDictionary[point].Count)
                    continue;
                else
                    agentIsOut = true;

                // not entry multiple
                if (runtime % delayTime != 0)
                    continue;

                // buffers agent at index i where i is runtime multiple delayTime as ex. i = 2, delayTime = 3
                Melvofen_Physics_AgentInstance newAgent = pointNewAgentDictionary[point][runtime / delayTime];

                // active time update
                newAgent._History._StartIteration = runtime;

                // visualization update
                bool visInRuntime = runtime > 0;
                if (visInRuntime)
                {
                    newAgent._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, runtime)); // null arrays
                    newAgent._History._VelocityData.AddRange(Enumerable.Repeat(Vector3d.Unset, runtime));
                    newAgent._History._SocializationData.AddRange(Enumerable.Repeat(string.Empty, runtime));
                }

                // add agent to list
                agentList.Add(newAgent);
                agentVisList.Add(newAgent);
                newAgent.Advance();
            }
        }

        /// <summary>
        /// Copy: the path network and defaults are shared as they are immutable by design whereas agents, ground cells, programs and the environment are cloned.
        /// </summary>
        /// <returns></returns>
        internal Melvofen_Physics_Simulation CreateCopy()
        {
            Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances = new();

            // allocate instance
            foreach (KeyValuePair<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstanceGroups in AgentsByOrigin)
            {
                Point3d pt = agentInstanceGroups.Key;
                List<Melvofen_Physics_AgentInstance> instances = agentInstanceGroups.Value;

                List<Melvofen_Physics_AgentInstance> cloned = new(instances.Count);
                for (int i = 0; i < instances.Count; ++i)
                {
                    Melvofen_Physics_AgentInstance agentInstance = instances[i];
                    Melvofen_Physics_AgentInstance clonedAgent = agentInstance.Clone();
                    cloned.Add(clonedAgent);
                }

                bool containsKey = agentInstances.ContainsKey(pt);
                if (!containsKey)
                {
                    agentInstances.Add(pt, cloned);
                }
                else
                {
                    agentInstances[pt].AddRange(cloned);
                }
            }

            // instantiate packaging of new ground
            Dictionary<int, Melvofen_Physics_GroundCell> groundDictionary = new();
            foreach (int key in GroundCells.Keys)
            {
                Melvofen_Physics_GroundCell original = GroundCells[key];
                Melvofen_Physics_GroundCell cloned = original.Duplicate();

                groundDictionary.Add(key, cloned);
            }

            // programs are cloned and handed to the cloned environment
            List<Melvofen_Physics_Program> programs = new();
            for (int i = 0; i < _Programs.Count; ++i)
            {
                Melvofen_Physics_Program cloned = _Programs[i].Clone();
                programs.Add(cloned);
            }
            Melvofen_Physics_Environment environment = _Environment.CloneWithIndexes(programs);

            Melvofen_Physics_Simulation cloneObject = new(_PathNetwork, groundDictionary, agentInstances, environment, programs, _Seed, _SimulationDefaults);
            return cloneObject;
        }
        #endregion

        #region OVERRIDES
        /// <summary>
        /// String representation override of Melvofen_PhysicsSimulation.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "Melvofen_PhysicsSimulation";
        }
        #endregion

        #region FIELDS

        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_Physics_AgentInstance> _AgentInstancesList = new();

        [FieldKey(PersistMode2.Default2)] internal List<Melvofen_Physics_Program> _Programs;
        [FieldKey(PersistMode2.Default2)] internal Melvofen_Physics_Environment _Environment;

        [FieldKey(PersistMode2.Default2)] internal int _Seed;

        [FieldKey(PersistMode2.Default2)] internal Melvofen_Physics_SimulationDefaults _SimulationDefaults;
        [FieldKey(PersistMode2.Default2)] internal Melvofen_PathNetwork _PathNetwork;

        internal bool IsRecording = false;
        internal Melvofen_ComponentTemplate.Choice ComponentMode = Melvofen_ComponentTemplate.Choice.Fourth;
        internal Dictionary<int, Melvofen_Physics_GroundCell> GroundCells;
        internal KdTree Waypoints = new();
        internal List<int> CellIndices = new();
        internal Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> AgentsByOrigin;

        #endregion FIELDS
    }
}
