/*
 * Groups the state of one network simulation run (agents, programs, environment, path network,
 * seed and defaults) with the per-iteration steps that act on it. The steps split agents by
 * whether they have a next branch and move Walking agents one path point. They also drive a status
 * cycle: a Hindered agent whose Timer runs out becomes Socializing, and a Socializing agent whose
 * WaitTimer runs out becomes Hindered again. Further steps record history and release new agents
 * from each source on a fixed delay. UpdateDemandColors and UpdateDemand count agents near each
 * path curve and colour the curve from a palette, and FlowHelper copies the run so another can
 * start from the same inputs.
 */
using BellaNex.Defaults;
using BellaNex.Utilities;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.UIUX;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Network_Simulation
    {
        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_Network_AgentInstance> _AgentInstancesList;
        [PersistAttribute(PersistTarget.Always)]
        internal List<Melvofen_Network_Program> _Programs;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_Network_Environment _Environment;
        [PersistAttribute(PersistTarget.Always)]
        internal int _Seed;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_Network_SimulationDefaults _SimulationDefaults;
        [PersistAttribute(PersistTarget.Always)]
        internal Melvofen_PathNetwork _PathNetwork;

        /// <summary>
        /// Set to true only by the full constructor.
        /// </summary>
        internal bool ConsolidateAgentInstances;
        /// <summary>
        /// Agents grouped by source point. Only the full constructor sets this, so it stays null
        /// for instances made with the empty constructor, and FlowHelper reads it.
        /// </summary>
        internal Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _AgentInstances;


        // Empty constructor
        public Melvofen_Network_Simulation()
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();
            ConsolidateAgentInstances = false;
        }

        public Melvofen_Network_Simulation(Melvofen_PathNetwork pathNetwork, Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentInstances, Melvofen_Network_Environment environment, List<Melvofen_Network_Program> programs, int seed, Melvofen_Network_SimulationDefaults defaults)
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();
            ConsolidateAgentInstances = false;

            this._Programs = programs;
            this._PathNetwork = pathNetwork;
            this._Seed = seed;
            this._SimulationDefaults = defaults;
            this._Environment = environment;
            this.ConsolidateAgentInstances = true;
            // The caller's dictionary is kept by reference. _AgentInstancesList receives every
            // source's agents flattened in key order.
            this._AgentInstances = agentInstances;

            // Collect the agents of all sources
            foreach (Point3d position in agentInstances.Keys)
                _AgentInstancesList.AddRange(agentInstances[position]); 
        }

        /// <summary>
        /// Splits agents into two groups. Those with another branch to follow are returned as
        /// arrivedAgents, with their status cleared to an empty string. Those without are returned
        /// as hinderedAgents, and their current locations also go to newSocializeLocations. Every
        /// agent, in either group, is added to the returned grid, which UpdateIsSocializing uses
        /// for neighbour searches.
        /// </summary>
        internal SpatialGrid<Melvofen_Network_AgentInstance> CheckArrivedAgents(List<Melvofen_Network_AgentInstance> agents, out List<Melvofen_Network_AgentInstance> hinderedAgents, out List<Melvofen_Network_AgentInstance> arrivedAgents, out List<Point3d> newSocializeLocations)
        {
            // Spatial index of all agents
            SpatialGrid<Melvofen_Network_AgentInstance> agentsGrid = new SpatialGrid<Melvofen_Network_AgentInstance>(_SimulationDefaults.Population);
            // Cleared right after creation, so the grid holds only the agents passed in this call.
            agentsGrid.Clear();
            // Agents without a further branch
            List<Melvofen_Network_AgentInstance> remainingHinderedAgents = new List<Melvofen_Network_AgentInstance>();
            // Agents with a further branch
            List<Melvofen_Network_AgentInstance> remainingArrivedAgents = new List<Melvofen_Network_AgentInstance>();
            // Locations of agents without a further branch
            List<Point3d> socializeLocations = new List<Point3d>();
            // Iterations slicing
            for (int i = 0; i < agents.Count; i++)
            {
                Melvofen_Network_AgentInstance agent = agents[i];
                if (agent.HasNextBranch())
                {
                    agent._State._CurrentStatus = "";
                    remainingArrivedAgents.Add(agent);
                }
                else
                {
                    socializeLocations.Add(agent._State._CurrentLocation);
                    remainingHinderedAgents.Add(agent);
                }
                agentsGrid.Add3(agent);
            }
            hinderedAgents = remainingHinderedAgents;
            arrivedAgents = remainingArrivedAgents;
            newSocializeLocations = socializeLocations;
            return agentsGrid;
        }

        /// <summary>
        /// Acts only on agents whose accumulated active time has reached
        /// _SimulationDefaults.Capacity. A Socializing agent tries to interact with its grid
        /// neighbours, and each success adds one to the run's interaction total. A Hindered agent
        /// counts its Timer down, adding one unit of socializing time per step, and turns
        /// Socializing on the step it finds Timer at 0.
        /// </summary>
        internal void UpdateIsSocializing(List<Melvofen_Network_AgentInstance> agents, SpatialGrid<Melvofen_Network_AgentInstance> agentsGrid, Melvofen_Network_SimulationData simulationData, int iteration)
        {
            // Iterations slicing
            for (int i = 0; i < agents.Count; i++)
            {
                Melvofen_Network_AgentInstance agent = agents[i];
                // Skip agents whose active time is still below the limit
                if (agent._History._ActiveTime < _SimulationDefaults.Capacity)
                    continue;

                if (agent._State._CurrentStatus == MelvofenFlag.Socializing)
                {
                    // Check neighbors
                    List<Melvofen_Network_AgentInstance> neighbors = agent.FindNeighbors(agentsGrid);
                    // An agent with no neighbour skips TryInteract for this step.
                    if (neighbors.Count >= 1)
                    {
                        // Check if socializes
                        bool willSocialize = agent.TryInteract(neighbors, _Environment, _SimulationDefaults);
                        if (willSocialize)
                        {
                            simulationData._TotalSocialInteractions++;
                        }
                    }
                }
                else if (agent._State._CurrentStatus == MelvofenFlag.Hindered)
                {
                    // With Timer 2 the agent counts 2→1→0 over two steps, adding 1 to
                    // _TimeSocializing each time, and switches to Socializing on the third step.
                    if (agent._State.Timer == 0)
                    {
                        agent._State._CurrentStatus = MelvofenFlag.Socializing;
                    }
                    else
                    {
                        agent._State.Timer -= 1;
                        agent._History._TimeSocializing += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Each agent gets its own Parallel.For iteration. A Hindered agent receives AssignDwell,
        /// with the run seed and the experiment seed, whenever CanAdvance allows, and then stops. A
        /// Socializing agent counts WaitTimer down and becomes Hindered on the step it finds
        /// WaitTimer at 0. Any other status is left alone.
        /// </summary>
        internal void UpdatePaths(List<Melvofen_Network_AgentInstance> agents, int experimentSeed)
        {
            Parallel.For(0, agents.Count, iterator =>
            {
                // Get current agent
                Melvofen_Network_AgentInstance agent = agents[iterator];

                if (agent._State._CurrentStatus == MelvofenFlag.Hindered)
                {
                    if (agent.CanAdvance())
                        agent.AssignDwell(_Seed, experimentSeed);
                    return;
                }

                // Only waiting agents count down
                if (agent._State._CurrentStatus != MelvofenFlag.Socializing)
                    return;

                // With WaitTimer 1 the agent spends one more step counting to 0 and turns Hindered
                // on the step after.
                if (agent._State.WaitTimer == 0)
                    agent._State._CurrentStatus = MelvofenFlag.Hindered;
                else
                    agent._State.WaitTimer -= 1;
            });
        }

        /// <summary>
        /// Moves each Walking agent to its next path point and reorients its geometry to match.
        /// Agents with any other status keep their location.
        /// </summary>
        internal void ConsolidateState(List<Melvofen_Network_AgentInstance> agents)
        {
            // Iterations slicing
            for (int i = 0; i < agents.Count; i++)
            {
                Melvofen_Network_AgentInstance agent = agents[i];
                if (agent._State._CurrentStatus == MelvofenFlag.Walking)
                {
                    agent._State._CurrentLocation = agent.NextPathPoint();
                    agent.ReorientGeometry();
                }
            }
        }

        /// <summary>
        /// Calls RecordHistory on every agent, whatever its status, then sorts locations by status.
        /// Hindered locations go to hinderedSocializeLocations, Socializing ones to
        /// arrivedSocializeLocations and TimeToLive ones to newSocializeLocations. Agents with any
        /// other status are recorded but add no location.
        /// </summary>
        internal void GetNewSocialLocations(List<Melvofen_Network_AgentInstance> agents, out List<Point3d> hinderedSocializeLocations, out List<Point3d> arrivedSocializeLocations, out List<Point3d> newSocializeLocations)
        {
            List<Point3d> remainingHinderedSocializeLocations = new List<Point3d>();
            List<Point3d> remainingArrivedSocializeLocations = new List<Point3d>();
            List<Point3d> socializeLocations = new List<Point3d>();
            // Iterations slicing
            for (int i = 0; i < agents.Count; i++)
            {
                Melvofen_Network_AgentInstance agent = agents[i];
                agent.RecordHistory();
                if (agent._State._CurrentStatus == MelvofenFlag.Hindered)
                {
                    remainingHinderedSocializeLocations.Add(agent._State._CurrentLocation);
                }
                else if (agent._State._CurrentStatus == MelvofenFlag.Socializing)
                {
                    remainingArrivedSocializeLocations.Add(agent._State._CurrentLocation);
                }
                else if (agent._State._CurrentStatus == MelvofenFlag.TimeToLive)
                {
                    socializeLocations.Add(agent._State._CurrentLocation);
                }
            }
            // Allocate
            hinderedSocializeLocations = remainingHinderedSocializeLocations;
            arrivedSocializeLocations = remainingArrivedSocializeLocations;
            newSocializeLocations = socializeLocations;
        }

        /// <summary>
        /// Releases at most one agent per source per call. Agents are released only on iterations
        /// that are multiples of _NewAgentsDelayTime, and the one chosen is the source's entry at
        /// iteration / delay. So the n-th release time takes each source's n-th agent, and a source
        /// with fewer agents adds nothing.
        /// </summary>
        internal void AddNewAgentsToScene(Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> unconsolidatedAgentsSourcesList, List<Melvofen_Network_AgentInstance> remainingAgents, List<Melvofen_Network_AgentInstance> remainingHinderedAgents, int iteration, out bool alsoAddAgentsToRemainings)
        {
            // Becomes true when any source released an agent on this iteration.
            alsoAddAgentsToRemainings = false;

            // Add agent instance, when iterations contain correspective index
            int index = iteration / _SimulationDefaults._NewAgentsDelayTime;

            // Prepare remainders & hinders
            foreach (Point3d position in unconsolidatedAgentsSourcesList.Keys)
            {
                List<Melvofen_Network_AgentInstance> sourceAgents = unconsolidatedAgentsSourcesList[position];

                // With a delay of 5, iteration 10 gives index 2, so each source holding at least
                // three agents releases its third. Iteration 12 also gives index 2 but fails the
                // modulo test below. A delay of 0 makes the integer division throw
                // DivideByZeroException.
                if (index < 0 || index >= sourceAgents.Count)
                    continue;

                // Only on iterations that match the delay time
                if (iteration % _SimulationDefaults._NewAgentsDelayTime != 0)
                    continue;

                alsoAddAgentsToRemainings = true;

                Melvofen_Network_AgentInstance agentToAdd = sourceAgents[index];
                agentToAdd._History._StartIteration = iteration;
                if (iteration > 0)
                {
                    // Pads socialization data and footpath with one Unset entry for each earlier
                    // iteration 0 to iteration−1, before the agent existed. An agent released at
                    // iteration 10 therefore starts with 10 placeholders in each list.
                    agentToAdd._History._SocializationData.AddRange(Enumerable.Repeat(MelvofenFlag.Unset, iteration)); // No socializing before
                    agentToAdd._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, iteration)); // No shortestPaths before
                }

                // A released agent joins both the full remaining list and the hindered list.
                remainingAgents.Add(agentToAdd);
                remainingHinderedAgents.Add(agentToAdd);
                agentToAdd.ReorientGeometry();
            }
        }

        /// <summary>
        /// For each path, counts the agents lying within colorRadius of its curve and adds that
        /// count to the path's AgentCount. Every path is then coloured from colors by its
        /// accumulated count between minValue and maxValue. The path objects themselves are changed
        /// and returned in input order, and because counts are added rather than set, repeated
        /// calls accumulate. Null or empty inputs return an empty list and leave paths untouched.
        /// </summary>
        internal List<Melvofen_Network_Curve> UpdateDemandColors(List<Melvofen_Network_Curve> paths, List<Point3d> agents, List<Eto.Drawing.Color> colors, int minValue, int maxValue, double colorRadius = 0.001)
        {
            List<Melvofen_Network_Curve> coloredPaths = new List<Melvofen_Network_Curve>();

            // Limit check
            if (paths == null || agents == null || paths.Count == 0 || agents.Count == 0)
                return coloredPaths;

            // Prepare RTree
            RTree pathsRTree = new RTree();
            // Points are indexed by list position, so a search hit's Id is the agent's index in
            // agents.
            for (int i = 0; i < agents.Count; i++)
                pathsRTree.Insert(agents[i], i);
            
            // Update count
            Parallel.For(0, paths.Count, iterator => {
                Curve curve = paths[iterator].PathCurve;
                // Prepare RTree search
                BoundingBox box = curve.GetBoundingBox(true);
                // Inflate grows the box by the given amount on every side, so every agent within
                // colorRadius of the curve falls inside the search box.
                box.Inflate(colorRadius * 2);
                List<int> foundIndices = new List<int>();

                // Search all bounding box
                pathsRTree.Search(box, (sender, args) => {
                    foundIndices.Add(args.Id);
                });

                int unitaryCount = 0;
                // The box search is only a coarse filter; the exact distance from each agent to
                // its closest point on the curve decides whether it counts.
                foreach (var index in foundIndices)
                {
                    // Finds the closest point on curve to agent
                    bool success = curve.ClosestPoint(agents[index], out double t);

                    // Check for a successful result:
                    if (!success)
                        continue;

                    // Evaluate the curve at the found parameter:
                    Point3d closestPt = curve.PointAt(t);

                    // Check within radius
                    if (closestPt.DistanceTo(agents[index]) < colorRadius)
                    {
                        unitaryCount++;
                    }
                }
                paths[iterator].AgentCount += unitaryCount;
            });

            // Update colors
            for (int i = 0; i < paths.Count; i++)
            {
                // Picks the Eto overload of ToDemandColor because colors holds Eto colours, then
                // converts the result for display.
                Eto.Drawing.Color demandColor = ToDemandColor(paths[i].AgentCount, minValue, maxValue, colors);
                paths[i].DisplayColor = UiTheme.ToSystemColor(demandColor);
                coloredPaths.Add(paths[i]);
            }
            return coloredPaths;
        }

        /// <summary>
        /// Splits minValue..maxValue into colors.Count equal bands and returns that band's colour,
        /// clamping low demand to the first and high demand to the last. With range 0–100 and 5
        /// colours each band is 20 wide: demand 45 gives 2.25 → index 2, demand 150 gives 7.5 →
        /// capped at 4, and demand −10 gives −0.5, which truncates to 0. Needs at least one colour.
        /// </summary>
        private Eto.Drawing.Color ToDemandColor(double demand, int minValue, int maxValue, List<Eto.Drawing.Color> colors)
        {
            int lenght = colors.Count;

            double step = (double)(maxValue - minValue) / lenght;
            int i = Math.Max(0, (int)Math.Min((demand - minValue) / step, (double)(lenght - 1)));
            return colors[i];
        }

        /// <summary>
        /// Builds a new simulation from the same starting inputs. Each source's agents and each
        /// program are cloned and the environment is copied. The same path network and defaults
        /// objects are passed on, so edge-weight changes made through one run are seen by the
        /// other. It reads _AgentInstances, which only the full constructor sets.
        /// </summary>
        internal Melvofen_Network_Simulation FlowHelper()
        {
            Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentsNew = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>();

            foreach (Point3d sourcekey in _AgentInstances.Keys)
            {
                List<Melvofen_Network_AgentInstance> agentInstancesList = new List<Melvofen_Network_AgentInstance>();
                for (int i = 0; i < _AgentInstances[sourcekey].Count; i++)
                {
                    Melvofen_Network_AgentInstance agentInstance = _AgentInstances[sourcekey][i];
                    Melvofen_Network_AgentInstance agentInstanceCopied = agentInstance.Clone();
                    agentInstancesList.Add(agentInstanceCopied);
                }

                // Check key presence
                if (!agentsNew.ContainsKey(sourcekey))
                    agentsNew.Add(sourcekey, agentInstancesList);
                else
                    agentsNew[sourcekey].AddRange(agentInstancesList);
            }

            List<Melvofen_Network_Program> programsForConstructor = new List<Melvofen_Network_Program>();
            foreach (Melvofen_Network_Program program in _Programs)
                programsForConstructor.Add(program.Clone());

            Melvofen_Network_Environment environmentForConstructor = _Environment.Copy();

            Melvofen_Network_Simulation simulation = new Melvofen_Network_Simulation(_PathNetwork, agentsNew, environmentForConstructor, programsForConstructor, _Seed, _SimulationDefaults);

            return simulation;
        }

        public override string ToString()
        {
            return "Melvofen_Network_Simulation";
        }

        /// <summary>
        /// Counts and colours exactly as UpdateDemandColors does, but uses System.Drawing colours
        /// and takes the range from _SimulationDefaults.ScaleRange, whose ends are truncated to int
        /// before banding.
        /// </summary>
        internal List<Melvofen_Network_Curve> UpdateDemand(List<Melvofen_Network_Curve> paths, List<Point3d> agents, List<System.Drawing.Color> colors, double colorRadius = 0.001)
        {
            List<Melvofen_Network_Curve> coloredPaths = new List<Melvofen_Network_Curve>();

            // Limit check
            if (paths == null || agents == null || paths.Count == 0 || agents.Count == 0)
                return coloredPaths;

            // Prepare RTree
            RTree pathsRTree = new RTree();
            for (int i = 0; i < agents.Count; i++)
                pathsRTree.Insert(agents[i], i);

            // Update count
            Parallel.For(0, paths.Count, iterator => {
                Curve curve = paths[iterator].PathCurve;
                // Prepare RTree search
                BoundingBox box = curve.GetBoundingBox(true);
                box.Inflate(colorRadius * 2);
                List<int> foundIndices = new List<int>();

                // Search all bounding box
                pathsRTree.Search(box, (sender, args) => {
                    foundIndices.Add(args.Id);
                });

                int unitaryCount = 0;
                foreach (var index in foundIndices)
                {
                    // Finds the closest point on curve to agent
                    bool success = curve.ClosestPoint(agents[index], out double t);

                    // Check for a successful result:
                    if (!success)
                        continue;

                    // Evaluate the curve at the found parameter:
                    Point3d closestPt = curve.PointAt(t);

                    // Check within radius
                    if (closestPt.DistanceTo(agents[index]) < colorRadius)
                    {
                        unitaryCount++;
                    }
                }
                paths[iterator].AgentCount += unitaryCount;
            });

            // Update colors
            for (int i = 0; i < paths.Count; i++)
            {
                System.Drawing.Color demandColor = ToDemandColor(paths[i].AgentCount, (int)_SimulationDefaults.ScaleRange.T0, (int)_SimulationDefaults.ScaleRange.T1, colors);
                paths[i].DisplayColor = demandColor;
                coloredPaths.Add(paths[i]);
            }
            return coloredPaths;
        }

        /// <summary>
        /// Bands the same way as the Eto overload, but takes an integer demand. The int difference
        /// is divided by a double step, so the band index is still computed in floating point.
        /// </summary>
        private System.Drawing.Color ToDemandColor(int demand, int minValue, int maxValue, List<System.Drawing.Color> colors)
        {
            int lenght = colors.Count;

            double step = (double)(maxValue - minValue) / lenght;
            int i = Math.Max(0, (int)Math.Min((demand - minValue) / step, (double)(lenght - 1)));
            return colors[i];
        }
    }
}
