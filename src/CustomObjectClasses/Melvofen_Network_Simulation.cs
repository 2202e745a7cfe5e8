/*
 * Runs a step-based agent simulation on a path network and colours network curves by how many
 * points lie on them. Agents are stored twice: in a dictionary keyed by origin point and in one
 * flat list. Per-iteration methods work on caller-supplied agent lists: f releases agents, a
 * splits active from removed, b and c advance agent status, d moves travellers, and e sorts
 * locations by status. Status is shared state held as the exact strings "Traveling",
 * "Socializing", "Waiting" and "Removed". g and j count nearby points per curve and map that count
 * to a colour band.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BellaNex.DefaultParameters;
using System.Threading.Tasks;
using System.Xml.Schema;
using Rhino.Geometry;
using Eto.Drawing;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Network_Simulation
    {
        /// <summary>
        /// Flat list of every agent across all origins; the full constructor fills it from the
        /// origin dictionary in that dictionary's enumeration order.
        /// </summary>
        internal List<Melvofen_Network_AgentInstance> _AgentInstancesList;

        internal List<Melvofen_Network_Program> _Programs;

        internal Melvofen_Network_Environment _Environment;

        internal int _Seed;

        internal Melvofen_Network_SimulationDefaults _SimulationDefaults;

        internal Melvofen_PathNetwork _PathNetwork;

        /// <summary>
        /// False unless the full constructor runs, which always sets it to true.
        /// </summary>
        internal bool _ShortestPathConfiguration = false;

        /// <summary>
        /// Agents grouped by origin point; each list's order decides which agent f releases at each
        /// release step.
        /// </summary>
        internal Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _AgentInstances;

        /// <summary>
        /// Leaves every other field at its default (null, 0 or false), so methods that read
        /// _SimulationDefaults, _Environment or _AgentInstances need the other constructor.
        /// </summary>
        public Melvofen_Network_Simulation()
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();
        }

        /// <summary>
        /// Stores the dictionary and program list by reference, so the same agent objects are
        /// reachable through both _AgentInstances and _AgentInstancesList.
        /// </summary>
        public Melvofen_Network_Simulation(Melvofen_PathNetwork pathNetwork, Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentInstances, Melvofen_Network_Environment environment, List<Melvofen_Network_Program> programs, int seed, Melvofen_Network_SimulationDefaults defaults)
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();

            foreach (var key in agentInstances.Keys)
            {
                _AgentInstancesList.AddRange(agentInstances[key]);
            }

            _PathNetwork = pathNetwork;

            _ShortestPathConfiguration = true;

            _AgentInstances = agentInstances;

            _Programs = programs;

            _Environment = environment;

            _Seed = seed;

            _SimulationDefaults = defaults;
        }

        /// <summary>
        /// Visits the input once, keeping its order in each output. An agent whose a() returns true
        /// is marked "Removed" and goes only to removedInstances. Any other agent goes to
        /// activeInstances, and its current location goes to activeLocations at the same index.
        /// Every agent is also passed to the returned QuadRemoveList.
        /// </summary>
        internal QuadRemoveList<Melvofen_Network_AgentInstance> a(List<Melvofen_Network_AgentInstance> agentInstances, out List<Melvofen_Network_AgentInstance> activeInstances, out List<Melvofen_Network_AgentInstance> removedInstances, out List<Point3d> activeLocations)
        {
            QuadRemoveList<Melvofen_Network_AgentInstance> agentInstancesQuadRemove = new QuadRemoveList<Melvofen_Network_AgentInstance>(_SimulationDefaults.b); 
            List<Melvofen_Network_AgentInstance> activeAgentInstances = new List<Melvofen_Network_AgentInstance>();
            List<Melvofen_Network_AgentInstance> removedAgentInstances = new List<Melvofen_Network_AgentInstance>();
            List<Point3d> agentInstanceLocations = new List<Point3d>();

            // Called on the new structure before any agent is passed to its b.
            agentInstancesQuadRemove.a();

            for (int i = 0; i < agentInstances.Count; i++)
            {
                Melvofen_Network_AgentInstance agentInstance = agentInstances[i];
                if (agentInstance.a())
                {
                    agentInstance._State._CurrentStatus = "Removed";
                    removedAgentInstances.Add(agentInstance);
                }
                else
                {
                    activeAgentInstances.Add(agentInstance);
                    agentInstanceLocations.Add(agentInstance._State._CurrentLocation);
                }
                // Runs for removed agents too, so the returned structure receives every input
                // agent, not just the active ones.
                agentInstancesQuadRemove.b(agentInstance);
            }

            activeInstances = activeAgentInstances;

            removedInstances = removedAgentInstances;

            activeLocations = agentInstanceLocations;

            return agentInstancesQuadRemove;
        }
 
        /// <summary>
        /// Only agents whose active time has reached _SimulationDefaults.jt take part. A traveller
        /// with at least one agent returned by its b(...) tries c(...), and each true result adds
        /// one to the run's social interaction total. A socialiser counts State.d down one step per
        /// call, adding one to its socializing time. For example, d = 2 gives two calls that add
        /// time, and the third call switches it back to "Traveling". Agents with any other status
        /// are skipped.
        /// </summary>
        internal void b(List<Melvofen_Network_AgentInstance> agentInstances, QuadRemoveList<Melvofen_Network_AgentInstance> agentInstancesQuadRemove, Melvofen_Network_SimulationData simulationData, int iteration)
        {
            for (int i = 0; i < agentInstances.Count; i++)
            {
                var agentInstance = agentInstances[i];

                if (agentInstance._History._ActiveTime >= _SimulationDefaults.jt)
                {
                    if (agentInstance._State._CurrentStatus == "Traveling")
                    {
                        List<Melvofen_Network_AgentInstance> socialAgentInstances = agentInstance.b(agentInstancesQuadRemove);

                        if (socialAgentInstances.Count >= 1)
                        {
                            if (agentInstance.c(socialAgentInstances, _Environment, _SimulationDefaults))
                            {
                                simulationData._TotalSocialInteractions += 1;
                            }
                        }
                    }
                    else
                    {
                        if (agentInstance._State._CurrentStatus == "Socializing")
                        {
                            // The call that finds d at zero only changes status and adds no
                            // socializing time.
                            if (agentInstance._State.d == 0)
                            {
                                agentInstance._State._CurrentStatus = "Traveling";
                            }
                            else
                            {
                                agentInstance._State.d -= 1;

                                agentInstance._History._TimeSocializing += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one body per agent on the parallel loop, in no fixed order. Travellers call
        /// e(_Seed, iteration) when d() returns true. Socialisers count State.e down, which is a
        /// separate counter from the State.d used in b, and switch to "Traveling" once it reaches
        /// zero.
        /// </summary>
        internal void c(List<Melvofen_Network_AgentInstance> agentInstances, int iteration)
        {
            void ThreadLoop(int index)
            {
                var agentInstance = agentInstances[index];

                if (agentInstance._State._CurrentStatus == "Traveling")
                {
                    if (agentInstance.d())
                    {
                        agentInstance.e(_Seed, iteration);
                    }
                }
                else if (agentInstance._State._CurrentStatus == "Socializing")
                {
                    if (agentInstance._State.e == 0)
                    {
                        agentInstance._State._CurrentStatus = "Traveling";
                    }
                    else
                    {
                        agentInstance._State.e -= 1;
                    }
                }
            }

            // The body reads and writes only the agent at its own index, so no two bodies in this
            // method touch the same agent.
            Parallel.For(0, agentInstances.Count, (index) => ThreadLoop(index));
        }

        /// <summary>
        /// Runs sequentially. Only travellers get the location returned by f(), and j() is called
        /// after the new location is stored.
        /// </summary>
        internal void d(List<Melvofen_Network_AgentInstance> agentInstances)
        {
            for (int i = 0; i < agentInstances.Count; i++)
            {
                var agentInstance = agentInstances[i];

                if (agentInstance._State._CurrentStatus == "Traveling")
                {
                    agentInstance._State._CurrentLocation = agentInstance.f();

                    agentInstance.j();
                }
            }
        }

        /// <summary>
        /// Calls h() on each agent before its status is read, so the status after h() decides the
        /// bucket. Agents with any status other than the three checked, such as "Removed", appear
        /// in no output list.
        /// </summary>
        internal void e(List<Melvofen_Network_AgentInstance> agentInstances, out List<Point3d> travelingLocations, out List<Point3d> socializingLocations, out List<Point3d> waitingLocations)
        {
            List<Point3d> allTravelingLocations = new List<Point3d>();
            List<Point3d> allSocializinglocations = new List<Point3d>();
            List<Point3d> allWaitingLocations = new List<Point3d>();

            for (int i = 0; i < agentInstances.Count; i++)
            {
                var agentInstance = agentInstances[i];

                agentInstance.h();

                bool isTraveling = agentInstance._State._CurrentStatus == "Traveling";

                if (isTraveling)
                {
                    allTravelingLocations.Add(agentInstance._State._CurrentLocation);
                }
                else if (agentInstance._State._CurrentStatus == "Socializing")
                {
                    allSocializinglocations.Add(agentInstance._State._CurrentLocation);
                }
                else if (agentInstance._State._CurrentStatus == "Waiting")
                {
                    allWaitingLocations.Add(agentInstance._State._CurrentLocation);
                }
            }

            travelingLocations = allTravelingLocations;
            socializingLocations = allSocializinglocations;
            waitingLocations = allWaitingLocations;
        }

        /// <summary>
        /// Releases at most one agent per origin on iterations that are multiples of
        /// _NewAgentsDelayTime. A delay of zero throws DivideByZeroException here. The group index
        /// comes from integer division: with delay 5, iteration 10 gives group 2, so each origin
        /// with at least three agents releases value[2]. Iteration 11 also gives group 2, but 11 %
        /// 5 is not zero, so nothing is released. agentsAdded turns true once any origin releases
        /// an agent.
        /// </summary>
        internal void f(Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentInstancesByOrigin, List<Melvofen_Network_AgentInstance> activeAgentInstances, List<Melvofen_Network_AgentInstance> allAgentInstances, int iteration, out bool agentsAdded)
        {
            agentsAdded = false;

            int currentGroup = iteration / _SimulationDefaults._NewAgentsDelayTime;

            foreach (KeyValuePair<Point3d, List<Melvofen_Network_AgentInstance>> keyValuePair in agentInstancesByOrigin)
            {
                Point3d key = keyValuePair.Key;
                List<Melvofen_Network_AgentInstance> value = keyValuePair.Value;

                // Skips origins that have run out of agents, and any negative iteration.
                if ((currentGroup < 0) || (currentGroup >= value.Count))
                {
                    continue;
                }

                // The value is the same for every key, so either every origin that is still in
                // range releases an agent or none does.
                bool isFirstIteration = iteration % _SimulationDefaults._NewAgentsDelayTime == 0;

                if (isFirstIteration)
                {
                    agentsAdded = true;
                }
                else
                {
                    continue;
                }

                Melvofen_Network_AgentInstance agentInstance = value[currentGroup];

                agentInstance._History._StartIteration = iteration;

                bool greaterThanZero = iteration > 0;

                // Pads the footpath and socialization history with one placeholder per earlier
                // iteration. At iteration 10, for example, that is ten Point3d.Unset points and
                // ten empty strings.
                if (greaterThanZero)
                {
                    agentInstance._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, iteration));

                    agentInstance._History._SocializationData.AddRange(Enumerable.Repeat("", iteration));
                }

                // The agent joins both the caller's active list and its full list; j() runs after
                // its start iteration and padding are set.
                activeAgentInstances.Add(agentInstance);

                allAgentInstances.Add(agentInstance);

                agentInstance.j();

            }
        }

        /// <summary>
        /// Returns an empty list, leaving the curves untouched, when either input is null or empty.
        /// Otherwise point indices go into an RTree, and each curve's b grows by the number of
        /// points within tolerance of it. Because of the +=, repeated calls add to earlier counts.
        /// Each curve's c is then set from that total, banded between minimum and maximum and
        /// converted through v.c. The returned list holds the same curve objects in input order.
        /// </summary>
        internal List<Melvofen_Network_Curve> g(List<Melvofen_Network_Curve> networkCurves, List<Point3d> points, List<Color> colors, int minimum, int maximum, double tolerance = 0.001)
        {
            List<Melvofen_Network_Curve> agentPathNetworkColored = new List<Melvofen_Network_Curve>();

            if ((networkCurves == null) || (points == null) || (networkCurves.Count == 0) || points.Count == 0) return agentPathNetworkColored;

            RTree tree = new RTree();

            for (int j = 0; j < points.Count; j++)
            {
                tree.Insert(points[j], j);
            }

            // Each parallel body writes only the b of the curve at its own index.
            Parallel.For(0, networkCurves.Count, MassComputeAgentGradients);

            for (int i = 0; i < networkCurves.Count; i++)
            {
                agentPathNetworkColored.Add(networkCurves[i]);

                Color colorGradient = GetGradientColor(networkCurves[i].b, minimum, maximum, colors);

                System.Drawing.Color convertedColor = v.c(colorGradient);

                networkCurves[i].c = convertedColor;
            }
            
            return agentPathNetworkColored;

            void MassComputeAgentGradients(int index)
            {
                Curve curve_i = networkCurves[index].a;

                BoundingBox bbox_i = curve_i.GetBoundingBox(true);

                // The tree search uses the curve's box grown by a multiple of tolerance. It only
                // gathers candidate points, and the exact distance test below decides which ones
                // count.
                bbox_i.Inflate(tolerance * aa.d(21));

                List<int> indices_i = new List<int>();

                tree.Search(bbox_i, AddSearchResult);

                void AddSearchResult(object sender, RTreeEventArgs args)
                {
                    indices_i.Add(args.Id);
                }

                int countPoints = 0;

                foreach (int index_i in indices_i)
                {
                    double t_i;

                    bool found = curve_i.ClosestPoint(points[index_i], out t_i);

                    if (!found)
                    {
                        continue;
                    }

                    Point3d closestPoint = curve_i.PointAt(t_i);

                    // A point counts only if its distance to the closest curve point is strictly
                    // below tolerance.
                    bool hasClosestPoint = closestPoint.DistanceTo(points[index_i]) < tolerance;

                    if (hasClosestPoint)
                    {
                        countPoints += 1;
                    }
                    else { continue; }
                }

                networkCurves[index].b += countPoints;
            }
        }

        /// <summary>
        /// Splits [minimum, maximum] into colors.Count equal bands and clamps the result to a valid
        /// index. With 0..10 and five colours each band is 2 wide: 7 gives 3.5 and so index 3, 12
        /// gives 6 and is clamped to 4, and -1 is clamped to 0. Equal bounds return the last
        /// colour, and an empty colour list throws when indexed.
        /// </summary>
        private Color GetGradientColor(double value, int minimum, int maximum, List<Color> colors)
        {
            int colorGradients = colors.Count;
            if (maximum == minimum) return colors[colorGradients - 1];

            double groupRange = (double)(maximum - minimum) / (double)colorGradients;

            int gradient = (int)Math.Min(Math.Max((value - minimum) / groupRange, 0.0), (double)(colorGradients - 1));

            Color color = colors[gradient];

            return color;
        }

        /// <summary>
        /// Builds a new simulation from each agent's g() result, each program's a() result and the
        /// environment's d() result, keeping origin keys and list order. The path network, seed and
        /// defaults objects are passed on unchanged, and _ShortestPathConfiguration is true because
        /// the full constructor is used.
        /// </summary>
        internal Melvofen_Network_Simulation i()
        {
            Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> newAgentInstances = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>();

            foreach (var key in _AgentInstances.Keys)
            {
                List<Melvofen_Network_AgentInstance> agentInstancesUpdate = new List<Melvofen_Network_AgentInstance>();

                for (int i = 0; i < _AgentInstances[key].Count; i++)
                {
                    var agentInstance = _AgentInstances[key][i];

                    var updatedAgentInstance = agentInstance.g();

                    agentInstancesUpdate.Add(updatedAgentInstance);
                }

                if (!newAgentInstances.ContainsKey(key))
                {
                    newAgentInstances.Add(key, agentInstancesUpdate);
                }
                else
                {
                    newAgentInstances[key].AddRange(agentInstancesUpdate);
                }
            }

            List<Melvofen_Network_Program> programs = new List<Melvofen_Network_Program>();

            foreach (var programHandler in _Programs)
            {
                programs.Add(programHandler.a());
            }

            var agentEnvironment = _Environment.d();

            var simulation = new Melvofen_Network_Simulation(_PathNetwork, newAgentInstances, agentEnvironment, programs, _Seed, _SimulationDefaults);

            return simulation;
        }

        public override string ToString()
        {
            return "Melvofen PedSim : Simulation";
        }

        /// <summary>
        /// Works like g, but counts go straight into System.Drawing colours. The band bounds are T0
        /// and T1 of _SimulationDefaults.d, truncated to int.
        /// </summary>
        internal List<Melvofen_Network_Curve> j(List<Melvofen_Network_Curve> networkCurves, List<Point3d> points, List<System.Drawing.Color> colors, double tolerance = 0.001)
        {
            List<Melvofen_Network_Curve> agentPathNetworkColored = new List<Melvofen_Network_Curve>();

            if ((networkCurves == null) || (points == null) || (networkCurves.Count == 0) || points.Count == 0) return agentPathNetworkColored;

            RTree tree = new RTree();

            for (int j = 0; j < points.Count; j++)
            {
                tree.Insert(points[j], j);
            }

            Parallel.For(0, networkCurves.Count, MassComputeAgentGradients);

            for (int i = 0; i < networkCurves.Count; i++)
            {
                // The colour is assigned before the curve is added to the returned list; g does
                // these two steps the other way round.
                System.Drawing.Color convertedColor = GetGradientDrawingColor(networkCurves[i].b, (int)_SimulationDefaults.d.T0, (int)_SimulationDefaults.d.T1, colors);

                networkCurves[i].c = convertedColor;

                agentPathNetworkColored.Add(networkCurves[i]);
            }

            return agentPathNetworkColored;

            void MassComputeAgentGradients(int index)
            {
                Curve curve_i = networkCurves[index].a;

                BoundingBox bbox_i = curve_i.GetBoundingBox(true);

                bbox_i.Inflate(tolerance * aa.d(21));

                List<int> indices_i = new List<int>();

                tree.Search(bbox_i, AddSearchResult);

                void AddSearchResult(object sender, RTreeEventArgs args)
                {
                    indices_i.Add(args.Id);
                }

                int countPoints = 0;

                foreach (int index_i in indices_i)
                {
                    double t_i;

                    bool found = curve_i.ClosestPoint(points[index_i], out t_i);

                    if (!found)
                    {
                        continue;
                    }

                    Point3d closestPoint = curve_i.PointAt(t_i);

                    bool hasClosestPoint = closestPoint.DistanceTo(points[index_i]) < tolerance;

                    if (hasClosestPoint)
                    {
                        countPoints += 1;
                    }
                    else { continue; }


                }

                networkCurves[index].b += countPoints;
            }
        }

        /// <summary>
        /// Uses the same banding as GetGradientColor, but takes an int value; the subtraction runs
        /// in int before the division by the double band width.
        /// </summary>
        private System.Drawing.Color GetGradientDrawingColor(int value, int minimum, int maximum, List<System.Drawing.Color> colors)
        {
            int colorGradients = colors.Count;
            if (maximum == minimum) return colors[colorGradients - 1];

            double groupRange = (double)(maximum - minimum) / (double)colorGradients;

            int gradient = (int)Math.Min(Math.Max((value - minimum) / groupRange, 0.0), (double)(colorGradients - 1));

            System.Drawing.Color color = colors[gradient];

            return color;
        }
    }
}
