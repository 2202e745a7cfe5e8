/*
 * Holds one physics run, made of agents, ground cells, programs, environment, path network and
 * defaults, and moves the agents forward one iteration per call. The full constructor flattens the
 * agents grouped by spawn location into one list and builds a point index over the ground cell
 * centres, which UpdateAgentPositions queries to record visits on nearby cells. SpawnDelayedAgents
 * releases queued agents, FilterActiveAgents drops finished ones and gathers the agents into a
 * spatial grid, RunParallelUpdate advances waypoints, and UpdateAgentPositions moves agents
 * against such a grid. CloneSimulation builds an independent run from copies of the agents, cells,
 * programs and environment.
 */
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using BellaNex.Archive.v1._1._0.Utilities;
using Eto.Drawing;
using BellaNex.Archive.v1._1._0.Templates;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_Simulation
    {

        #region Fields

        /// <summary>
        /// Fields tagged with CategoryTag(PersistMode.Always) are the state marked for saving; the
        /// untagged ones below are set by the constructors.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_Physics_AgentInstance> _AgentInstancesList;
        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_Physics_Program> _Programs;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Physics_Environment _Environment;
        [CategoryTag(PersistMode.Always)]
        internal int _Seed;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Physics_SimulationDefaults _SimulationDefaults;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_PathNetwork _PathNetwork;
        /// <summary>
        /// False after the parameterless constructor and true after the full one.
        /// </summary>
        internal bool IsEnabled;
        internal Melvofen_ComponentTemplate.ComponentSettings Template;
        /// <summary>
        /// Keys must equal each cell's position in the Values order used to build SpatialIndex,
        /// because UpdateAgentPositions looks cells up by the indices that index reports.
        /// </summary>
        internal Dictionary<int, Mirivel_Physics_GroundCell> GroundCells;
        internal PointKdTree SpatialIndex;
        /// <summary>
        /// Agents grouped by spawn point; CloneSimulation copies this grouping key by key.
        /// </summary>
        internal Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> AgentsByLocation;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves GroundCells, AgentsByLocation, the programs and the environment null, with an
        /// empty point index and IsEnabled false.
        /// </summary>
        public Melvofen_Physics_Simulation()
        {
            _AgentInstancesList = new List<Melvofen_Physics_AgentInstance>();
            IsEnabled = false;
            Template = Melvofen_ComponentTemplate.ComponentSettings.Physics;
            SpatialIndex = new PointKdTree();
        }

        public Melvofen_Physics_Simulation(
            Melvofen_PathNetwork pathNetwork,
            Dictionary<int, Mirivel_Physics_GroundCell> groundDictionary,
            Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances,
            Melvofen_Physics_Environment environment,
            List<Melvofen_Physics_Program> programs,
            int seed,
            Melvofen_Physics_SimulationDefaults defaults)
        {
            _AgentInstancesList = new List<Melvofen_Physics_AgentInstance>();
            IsEnabled = false;
            Template = Melvofen_ComponentTemplate.ComponentSettings.Physics;
            SpatialIndex = new PointKdTree();
            _Seed = seed;
            _SimulationDefaults = defaults;
            IsEnabled = true;
            // Flattens the per-location lists in key order; the same agent instances stay shared
            // between _AgentInstancesList and AgentsByLocation.
            foreach (Point3d kvp in agentInstances.Keys)
                _AgentInstancesList.AddRange(agentInstances[kvp]);
            _PathNetwork = pathNetwork;
            _Environment = environment;
            _Programs = programs;
            GroundCells = groundDictionary;
            AgentsByLocation = agentInstances;
            // The index holds ground cell centres in Values order, so position n in it refers to
            // the n-th cell in that order.
            SpatialIndex = new PointKdTree(groundDictionary.Values.Select(a => a._Location).ToList());
    }

        #endregion

        #region Private Transformations

        /// <summary>
        /// Marks agents that reached their destination within _TargetTolerance, or stayed stuck for
        /// five or more steps, as Complete and removes them from the passed list; every other agent
        /// gains one step of active time.
        /// </summary>
        internal SpatialGrid<Melvofen_Physics_AgentInstance> FilterActiveAgents(List<Melvofen_Physics_AgentInstance> agentInstances)
        {

            SpatialGrid<Melvofen_Physics_AgentInstance> completedAgents = new SpatialGrid<Melvofen_Physics_AgentInstance>(_SimulationDefaults.StepLimit);
            completedAgents.Clear();

            // Walks backward so RemoveAt does not shift agents that are still to be visited.
            for (int i = agentInstances.Count - 1; i >= 0; i--)
            {
                Melvofen_Physics_AgentInstance agent = agentInstances[i];

                if (agent.HasReachedDestination(_SimulationDefaults._TargetTolerance) || agent.StuckStepCount >= 5)
                {
                    agent._State._CurrentStatus = "Complete";
                    agentInstances.RemoveAt(i);
                }
                else
                    agent._History._ActiveTime += 1;

                // Every agent examined goes into the returned grid, including those just marked
                // Complete and removed from the list.
                completedAgents.Add3(agent);

            }

            return completedAgents;
           
        }

        /// <summary>
        /// Each agent gets its own parallel iteration; when it is heading toward its target within
        /// tolerance, the first ajx entry is dropped and the new first entry is assigned to
        /// _State.d.
        /// </summary>
        internal void RunParallelUpdate(List<Melvofen_Physics_AgentInstance> agentInstances)
        {
            Parallel.For(0, agentInstances.Count, (index) =>
            {
                if (agentInstances[index].IsHeadingTowardTarget(_SimulationDefaults._TargetTolerance))
                {
                    // ajx needs at least two entries here, since index 0 is read again after the
                    // removal.
                    agentInstances[index]._Characteristics.ajx.RemoveAt(0);
                    agentInstances[index]._State.d = agentInstances[index]._Characteristics.ajx[0];
                }

            });
        }

        /// <summary>
        /// Moves every agent not marked Complete by its steering velocity; when record is true it
        /// first logs the agent's velocity and a distance-weighted visit on each ground cell inside
        /// its personal space. Moved positions go to updatedAgentLocations and positions of
        /// Complete agents to updatedAgentLocationsGD.
        /// </summary>
        internal void UpdateAgentPositions(
            List<Melvofen_Physics_AgentInstance> agentInstances,
            SpatialGrid<Melvofen_Physics_AgentInstance> environmentAgentInstances,
            bool record,
            bool doFootpathTracking,
            List<Color> NetworkEdgeIntensityColorRange,
            int edgeIntensityThickness,
            int footpathTrackingResolution,
            out List<Point3d> updatedAgentLocations,
            out List<Point3d> updatedAgentLocationsGD)
        {
            List<Point3d> results = new List<Point3d>();
            List<Point3d> results2 = new List<Point3d>();

            for (int i = 0; i < agentInstances.Count; i++)
            {
                // previous locations for all agents
                Melvofen_Physics_AgentInstance inst = agentInstances[i];
                // RecordHistory runs before any visit recording or movement in this step.
                inst.RecordHistory();

                if (record)
                {
                    // The search radius is the agent's personal space, and the reported indices
                    // are used directly as GroundCells keys.
                    var staticRepulszneNeighbors = SpatialIndex.CollectWithinRadius(inst._State._CurrentLocation, inst._Characteristics._PersonalSpace, out List<int> indices_radial);

                    if (indices_radial.Count > 0)
                    {
                        foreach (int idx in indices_radial)
                        {
                            GroundCells[idx].Vectors.Add(inst._State._CurrentVelocity);
                            // Distance is passed to EasingMapper.Map with a source range of 0 to
                            // personal space, a target range of 1 to 0 and EasingMapper.Linear,
                            // giving nearer cells a larger weight.
                            double density
                                = EasingMapper.Map(inst._State._CurrentLocation.DistanceTo(GroundCells[idx]._Location),
                                            0,
                                            inst._Characteristics._PersonalSpace,
                                            1,
                                            0,
                                            EasingMapper.Linear);
                            // The footpath flag, edge-intensity thickness and tracking resolution
                            // become AddVisits' interpolate, start and end, so the cell is
                            // recoloured against that range.
                            GroundCells[idx].AddVisits(
                                doFootpathTracking,
                                NetworkEdgeIntensityColorRange,
                                edgeIntensityThickness,
                                footpathTrackingResolution,
                                density);
                        }
                    }
                }

                if (inst._State._CurrentStatus != "Complete")
                {
                    // A copy of the location is kept before the move, so _PreviousLocation holds
                    // this step's start point.
                    inst._State._PreviousLocation = new Point3d(inst._State._CurrentLocation); // clone previous location
                    // Steering receives the grid of agents together with the environment, programs
                    // and defaults.
                    inst._State._CurrentLocation += inst.ComputeSteeringVelocity(environmentAgentInstances, _Environment, _Programs, _SimulationDefaults);
                    results.Add(inst._State._CurrentLocation); // drawpoints
                    inst.AlignPlaneToVelocity();
                }
                else
                    results2.Add(inst._State._CurrentLocation);
            }

            updatedAgentLocations = results;
            updatedAgentLocationsGD = results2;
        }

        /// <summary>
        /// Releases one queued agent per location every _NewAgentsDelayTime iterations, in list
        /// order, and sets hasAgentsToSpawn while any location still has agents waiting;
        /// _NewAgentsDelayTime must be non-zero because it divides the iteration.
        /// </summary>
        internal void SpawnDelayedAgents(
            Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> environmentAgentInstances,
            List<Melvofen_Physics_AgentInstance> updatedAgentInstancesList,
            List<Melvofen_Physics_AgentInstance> completedAgentsList,
            int currentIteration,
            out bool hasAgentsToSpawn)
        {
            hasAgentsToSpawn = false;

            foreach (Point3d p in environmentAgentInstances.Keys)
            {
                // With a delay of 10 and three agents at a point, iterations 0, 10 and 20 release
                // agents 0, 1 and 2; at 15 the flag is set but nothing spawns; from 30 on 30/10 =
                // 3 is not below 3, so the point is finished.
                if (currentIteration / _SimulationDefaults._NewAgentsDelayTime < environmentAgentInstances[p].Count)
                {
                    hasAgentsToSpawn = true;
                    if (currentIteration % _SimulationDefaults._NewAgentsDelayTime == 0)
                    {
                        Melvofen_Physics_AgentInstance newAgent = environmentAgentInstances[p][currentIteration / _SimulationDefaults._NewAgentsDelayTime];
                        newAgent._History._StartIteration = currentIteration;
                        // An agent released late gets one placeholder socialization entry and one
                        // Point3d.Unset footpath point per earlier iteration, so its history lists
                        // line up with those of agents started at iteration 0.
                        if (currentIteration > 0)
                        {
                            newAgent._History._SocializationData.AddRange(Enumerable.Repeat(@"{""_History"":null,""_My_Groups"":[],""_MyPerceivedGroupsOG"":""EMPTY"",""_MyPerceivedGroupsOD"":""EMPTY"",""_Network_Distance"":""EMPTY"",""_Indonet"":""EMPTY"",""_My_Group_Distances"":""EMPTY"",""_MyPerceivedGroupsOG_Distances"":""EMPTY"",""_MyPerceivedGroupsOD_Distances"":""EMPTY""}", currentIteration));
                            newAgent._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, currentIteration));
                        }
                        // The released agent joins both lists passed in before its plane is
                        // aligned.
                        updatedAgentInstancesList.Add(newAgent);
                        completedAgentsList.Add(newAgent);
                        newAgent.AlignPlaneToVelocity();
                    }
                }
            }
        }

        #endregion

        #region Clone
        /// <summary>
        /// Copies agents per location with CreateCopy, ground cells with Clone and programs with
        /// Clone. The path network and defaults are passed on as the same objects, and the full
        /// constructor rebuilds the agent list and spatial index from the copies.
        /// </summary>
        internal Melvofen_Physics_Simulation CloneSimulation()
        {
            Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstancesDictionary = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();

            foreach (var kvp in AgentsByLocation)
            {
                List<Melvofen_Physics_AgentInstance> cellInstances = kvp.Value;
                List<Melvofen_Physics_AgentInstance> internalizedCellInstances = new List<Melvofen_Physics_AgentInstance>(cellInstances.Count);
                Point3d location = kvp.Key;

                for (int i = 0; i < cellInstances.Count; i++)
                {
                    Melvofen_Physics_AgentInstance _instance = cellInstances[i];
                    Melvofen_Physics_AgentInstance internalizedInstance = _instance.CreateCopy();
                    internalizedCellInstances.Add(internalizedInstance);
                }

                if (!agentInstancesDictionary.ContainsKey(location))
                {
                    agentInstancesDictionary.Add(location, internalizedCellInstances);
                }
                else
                {
                    agentInstancesDictionary[location].AddRange(internalizedCellInstances);
                }
            }

            Dictionary<int, Mirivel_Physics_GroundCell> internalizedGroundInstances
                = new Dictionary<int, Mirivel_Physics_GroundCell>();

            foreach (var kvp in GroundCells.Keys)
            {
                var value = GroundCells[kvp];
                var internalizedValue = value.Clone();
                internalizedGroundInstances.Add(kvp, internalizedValue);
            }

            List<Melvofen_Physics_Program> assignablePrograms = new List<Melvofen_Physics_Program>();
            for (int j = 0; j < _Programs.Count; j++)
            {
                Melvofen_Physics_Program program = _Programs[j];
                Melvofen_Physics_Program assignableProgram = program.Clone();
                assignablePrograms.Add(assignableProgram);
            }
            // The environment is cloned against the copied programs so it refers to them rather
            // than to this run's programs.
            Melvofen_Physics_Environment dataReferencedEnvironment = _Environment.CloneWithIndexes(assignablePrograms);

            Melvofen_Physics_Simulation cleanSimulation
                = new Melvofen_Physics_Simulation(_PathNetwork,
                    internalizedGroundInstances,
                    agentInstancesDictionary,
                    dataReferencedEnvironment,
                    assignablePrograms,
                    _Seed,
                    _SimulationDefaults);

            return cleanSimulation;
        }
        #endregion

        public override string ToString()
        {
            return "Melvofen_Physics_Simulation";
        }

        #region (Unused, Reserved For Testing Future Components) ---> Iterative Queues
        [Obsolete]
        internal void ComputeLegacyPositions(
           List<Melvofen_Physics_AgentInstance> agentInstances,
           SpatialGrid<Melvofen_Physics_AgentInstance> environmentAgentInstances,
           out List<Point3d> updatedLocations,
           out List<Point3d> updatedLocationsGD)
        {

            List<Point3d> results = new List<Point3d>();
            List<Point3d> results2 = new List<Point3d>();



            for (int i = 0; i < agentInstances.Count; i++)
            {
                Melvofen_Physics_AgentInstance inst = agentInstances[i];


                if (inst._State._CurrentStatus != "Complete")
                {

                    inst._State._CurrentLocation += inst.ComputeSteeringVelocity(environmentAgentInstances, _Environment, _Programs, _SimulationDefaults);
                    results.Add(inst._State._CurrentLocation); // drawpoints
                    inst.AlignPlaneToVelocity();
                }
                else
                    results2.Add(inst._State._CurrentLocation);

            }

            updatedLocations = results;
            updatedLocationsGD = results2;
        }
        #endregion
    }


}
