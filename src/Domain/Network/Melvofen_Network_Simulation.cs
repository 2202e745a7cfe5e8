/*
 * Runs one agent-based pedestrian simulation over a path network and colors the network's curves
 * by how many agents pass along them. The constructor flattens the per-gate agent dictionary into
 * one list. Gates release agents over time; released agents go into a spatial hash grid, except
 * those with a pending branch, which are held back. RunSocialStep takes the admitted list and the
 * grid to pair ready agents in ID order. The parallel status update, the location update and the
 * location collection then act on the agent lists. Curve coloring keeps three caches between
 * calls: an RTree of the curves, one lock per curve, and the color map's ARGB values with their
 * count range.
 */
using Eto.Drawing;
using BellaNex.Defaults.Network;
using BellaNex.Infrastructure.Algorithms;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace BellaNex.Domain.Network
{
    /// <summary>
    /// Holds the configuration passed in at construction together with runtime caches that are
    /// rebuilt only when their inputs change.
    /// </summary>
    public class Melvofen_Network_Simulation
    {
        /// <summary>
        /// The FieldKey-marked fields carry the configuration; the unmarked fields after them hold
        /// runtime state and caches.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_AgentInstance> _AgentInstancesList;
        [FieldKey(PersistMode2.Default2)]
        internal List<Melvofen_Network_Program> _Programs;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_Environment _Environment;
        /// <summary>
        /// Passed unchanged to every agent's UpdateStatus on each iteration and copied into clones.
        /// </summary>
        [FieldKey(PersistMode2.Default2)]
        internal int _Seed;
        [FieldKey(PersistMode2.Default2)]
        internal Melvofen_Network_SimulationDefaults _SimulationDefaults;
        [FieldKey(PersistMode2.Default2)]
        internal Domain.Common.Melvofen_PathNetwork _PathNetwork;
        /// <summary>
        /// False after the parameterless constructor and true only after the full constructor;
        /// nothing in this class reads it.
        /// </summary>
        internal bool IsReady;
        /// <summary>
        /// Gate location to the agents of that gate, in release order. The full constructor stores
        /// the caller's dictionary itself, not a copy.
        /// </summary>
        internal Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> AgentsByPoint;
        /// <summary>
        /// Grid reused across iterations by GetAgentPool; replaced only when the configured cell
        /// size changes.
        /// </summary>
        private SpatialHashGrid<Melvofen_Network_AgentInstance> _InteractionTree;
        /// <summary>
        /// Cell size the cached grid was built with, compared against ExtraCount on every
        /// GetAgentPool call.
        /// </summary>
        private double _InteractionTreeCapacity;
        // Reusable RTree over the walkable curves.
        private RTree _CurveIndexTree;
        /// <summary>
        /// Curve instances the cached RTree was built from, compared by reference to decide whether
        /// the tree is still current.
        /// </summary>
        private Melvofen_Network_Curve[] _CurveIndexLastRefs;
        /// <summary>
        /// One lock per curve index, so the parallel counting never runs ClosestPoint on the same
        /// curve from two threads at once.
        /// </summary>
        private object[] _CurveIndexLocks;
        /// <summary>
        /// Radius the cached tree's boxes were inflated with; a different radius forces a rebuild.
        /// </summary>
        private double _CurveIndexSearchRadius;
        /// <summary>
        /// Cached ARGB values of the color map. The two bounds below record the count range they
        /// were computed for, and the flag records whether the cache was ever filled.
        /// </summary>
        private int[] _AttractivenessCellCache;
        private int _AttractivenessCacheBoundStart;
        private int _AttractivenessCacheBoundEnd;
        private bool _AttractivenessCacheValid;
        /// <summary>
        /// Initialises only the caches, leaving the configuration fields and AgentsByPoint null and
        /// IsReady false.
        /// </summary>
        public Melvofen_Network_Simulation()
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();
            IsReady = false;
            _InteractionTreeCapacity = ConstantSource.d(49);
            _CurveIndexLastRefs = Array.Empty<Melvofen_Network_Curve>();
            _CurveIndexLocks = Array.Empty<object>();
            _CurveIndexSearchRadius = ConstantSource.d(49);
            _AttractivenessCellCache = Array.Empty<int>();
            _AttractivenessCacheValid = false;
        }
        /// <summary>
        /// Stores the network, environment, programs, seed and defaults as given and flattens the
        /// per-gate agents into _AgentInstancesList.
        /// </summary>
        public Melvofen_Network_Simulation(Domain.Common.Melvofen_PathNetwork pathNetwork, Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentInstances, Melvofen_Network_Environment environment, List<Melvofen_Network_Program> programs,
            int seed, Melvofen_Network_SimulationDefaults defaults)
        {
            _AgentInstancesList = new List<Melvofen_Network_AgentInstance>();
            IsReady = false;
            _InteractionTreeCapacity = ConstantSource.d(49);
            _CurveIndexLastRefs = Array.Empty<Melvofen_Network_Curve>();
            _CurveIndexLocks = Array.Empty<object>();
            _CurveIndexSearchRadius = ConstantSource.d(49);
            _AttractivenessCellCache = Array.Empty<int>();
            _AttractivenessCacheValid = false;
            _Programs = programs;
            _PathNetwork = pathNetwork;
            _Environment = environment;
            _SimulationDefaults = defaults;
            _Seed = seed;
            IsReady = true;
            AgentsByPoint = agentInstances;
            // The flat list holds the same agent instances as the dictionary, in the dictionary's
            // enumeration order.
            foreach (var key in agentInstances.Keys)
            {
                _AgentInstancesList.AddRange(agentInstances[key]);
            }
        }
        #region Update Simulation
        /// <summary>
        /// Creates a spatial grid from a list of pedestrian agents.
        /// </summary>
        /// <param name="agents">The pedestrian agents to partition</param>
        /// <param name="indices">Agents that entered the grid</param>
        /// <param name="existing">Agents held back from the grid because they have a pending branch</param>
        /// <param name="points">Locations of the agents that entered the grid</param>
        /// <returns>A grid containing the inserted agents</returns>
        internal SpatialHashGrid<Melvofen_Network_AgentInstance> PartitionAgents(List<Melvofen_Network_AgentInstance> agents, out List<Melvofen_Network_AgentInstance> indices, out List<Melvofen_Network_AgentInstance> existing, out List<Point3d> points)
        {
            // Builds a fresh grid on every call, with its cell size taken from ExtraCount.
            var interactionTree = new SpatialHashGrid<Melvofen_Network_AgentInstance>(_SimulationDefaults.ExtraCount);
            indices = new List<Melvofen_Network_AgentInstance>(agents.Count);
            existing = new List<Melvofen_Network_AgentInstance>(agents.Count);
            points = new List<Point3d>(agents.Count);
            PopulateQuadTreeStructures(agents, interactionTree, indices, existing, points);
            return interactionTree;
        }
        /// <summary>
        /// Reuses the cached grid when the cell size is unchanged,
        /// falling back to a rebuild only when the cell size changes or no cache exists.
        /// </summary>
        internal SpatialHashGrid<Melvofen_Network_AgentInstance> GetAgentPool(List<Melvofen_Network_AgentInstance> agents, List<Melvofen_Network_AgentInstance> indices, List<Melvofen_Network_AgentInstance> existing, List<Point3d> points)
        {
            double cellSize = _SimulationDefaults.ExtraCount;
            // With ExtraCount 5 on two calls, the second call clears and refills the same grid; if
            // it changes to 8, a new grid replaces it.
            if (_InteractionTree == null || _InteractionTreeCapacity != cellSize)
            {
                _InteractionTree = new SpatialHashGrid<Melvofen_Network_AgentInstance>(cellSize);
                _InteractionTreeCapacity = cellSize;
            }
            // Unlike PartitionAgents, the output lists belong to the caller and are cleared and
            // refilled rather than reallocated.
            PopulateQuadTreeStructures(agents, _InteractionTree, indices, existing, points);
            return _InteractionTree;
        }
        /// <summary>
        /// Clears the grid and lists, then sorts every agent either into the grid
        /// (collecting it and its location) or, when it has a pending branch, into the held-back list.
        /// </summary>
        private static void PopulateQuadTreeStructures(List<Melvofen_Network_AgentInstance> agents, SpatialHashGrid<Melvofen_Network_AgentInstance> interactionTree,
            List<Melvofen_Network_AgentInstance> indices, List<Melvofen_Network_AgentInstance> existing, List<Point3d> points)
        {
            // All four containers are cleared first, so a reused grid or list never keeps agents
            // from the previous iteration.
            interactionTree.Clear();
            indices.Clear();
            existing.Clear();
            points.Clear();
            for (int i = 0; i < agents.Count; i++)
            {
                var agent = agents[i];
                // An agent with a pending branch is set to status F and appears in neither the
                // grid, the admitted list nor the points. It therefore cannot be found as a
                // partner this iteration.
                if (agent.HasNextBranch())
                {
                    existing.Add(agent);
                    agent._State._CurrentStatus = AgentStatus.F;
                    continue;
                }
                indices.Add(agent);
                points.Add(agent._State._CurrentLocation);
                interactionTree.Add2(agent);
            }
        }
        /// <summary>
        /// Advances the socializing counters of socializing agents and lets every ready agent look for a partner nearby.
        /// </summary>
        internal void RunSocialStep(List<Melvofen_Network_AgentInstance> indices, SpatialHashGrid<Melvofen_Network_AgentInstance> interactionTree, Melvofen_Network_SimulationData simulationData, int iteration)
        {
            // Computed once per step and passed to every FindPartner call, so all initiators in a
            // step use the same factor.
            double SocializingFactor = CurveMath.ComputeEased(_Environment._Sociability, _Environment._MilieuDefaults._TimeOfDay, _Environment._MilieuDefaults._Month, _Environment._NoiseLevel, _SimulationDefaults._TimeMonthInfluence);
            // Maps the age influence through a linear mapping; like the factor above, one value
            // serves every initiator in the step.
            double t = EasingMapper.Map(_SimulationDefaults._AgeInfluence, ConstantSource.d(0), ConstantSource.d(8), ConstantSource.d(34), ConstantSource.d(29), EasingMapper.Linear);
            // Sort ready agents by ID so the partner search runs in a deterministic order.
            List<Melvofen_Network_AgentInstance> readyAgents = indices
                .Where(agent => agent._State._CurrentStatus == AgentStatus.C && agent._History._ActiveTime >= _SimulationDefaults.WarmupDelay)
                .OrderBy(agent => agent._Characteristics._ID.Item1)
                .ThenBy(agent => agent._Characteristics._ID.Item2)
                .ToList();
            // Both readyAgents and this set are fixed before the countdown loop below runs. An
            // agent that returns to status C in that loop cannot initiate or be chosen as a
            // partner until the next step.
            HashSet<Melvofen_Network_AgentInstance> readySet = new HashSet<Melvofen_Network_AgentInstance>(readyAgents);
            foreach (var agent in indices)
            {
                // Only socializing agents past the warmup delay count down.
                if (agent._State._CurrentStatus != AgentStatus._Socializing)
                    continue;
                if (agent._History._ActiveTime < _SimulationDefaults.WarmupDelay)
                    continue;
                // The phase counts down one per step. With Phase 2, two steps each add one to
                // TimeSocializing, and on the third step the agent returns to status C without
                // another increment.
                if (agent._State.Phase == 0)
                {
                    agent._State._CurrentStatus = AgentStatus.C;
                    continue;
                }
                agent._History._TimeSocializing++;
                agent._State.Phase--;
            }
            // One buffer serves every initiator and is passed to Interact to collect nearby
            // agents.
            List<Melvofen_Network_AgentInstance> agentBuffers = new List<Melvofen_Network_AgentInstance>();
            for (int idx = 0; idx < readyAgents.Count; idx++)
            {
                var initiatorAgent = readyAgents[idx];
                // readyAgents was filtered before this loop, so an initiator whose status is no
                // longer C when its turn comes is skipped.
                if (initiatorAgent._State._CurrentStatus != AgentStatus.C)
                    continue;
                initiatorAgent.Interact(interactionTree, agentBuffers);
                // Drops the initiator itself (matched by ID), agents outside the ready set (held
                // back, in warmup or socializing), and agents whose status is no longer C.
                agentBuffers.RemoveAll(other => other._Characteristics._ID == initiatorAgent._Characteristics._ID
                                                || !readySet.Contains(other)
                                                || other._State._CurrentStatus != AgentStatus.C);
                // Sorting by ID makes the candidate order independent of the order in which the
                // grid returns agents.
                agentBuffers.Sort(CompareAgents);
                bool paired = initiatorAgent.FindPartner(agentBuffers, _SimulationDefaults, SocializingFactor, t, readySet);
                if (paired)
                {
                    // Counts one interaction per initiator that found a partner.
                    simulationData._TotalSocialInteractions++;
                }
            }
        }
        /// <summary>
        /// Orders by the first ID part, then the second: (2,1) comes before (2,5), which comes
        /// before (3,0).
        /// </summary>
        private static int CompareAgents(Melvofen_Network_AgentInstance a, Melvofen_Network_AgentInstance b)
        {
            int firstCompare = a._Characteristics._ID.Item1.CompareTo(b._Characteristics._ID.Item1);
            return firstCompare != 0 ? firstCompare : a._Characteristics._ID.Item2.CompareTo(b._Characteristics._ID.Item2);
        }
        #endregion
        #region Update Agent Parameters (Location, Status)
        /// <summary>
        /// Runs the per-agent batch update in parallel.
        /// </summary>
        /// <param name="agents">List of agents to update</param>
        /// <param name="iterationNumber">Current simulation iteration</param>
        internal void RunParallelBatches(List<Melvofen_Network_AgentInstance> agents, int iterationNumber)
        {
            // Each index is handled once on some thread; every body writes only to its own agent,
            // with the same seed and iteration for all.
            System.Threading.Tasks.Parallel.For(0, agents.Count, i =>
            {
                agents[i]._History._AddIteration = iterationNumber;
                agents[i].UpdateStatus(_Seed, iterationNumber);
            });
        }
        /// <summary>
        /// Moves every walking agent to its next position.
        /// </summary>
        /// <param name="agents">List of agents to update</param>
        internal void UpdateAgentLocations(List<Melvofen_Network_AgentInstance> agents)
        {
            // Runs sequentially and only moves agents in status C, aligning each to the plane
            // after its move.
            for (int i = 0; i < agents.Count; i++)
            {
                var agent = agents[i];
                if (agent._State._CurrentStatus != AgentStatus.C)
                    continue;
                agent._State._CurrentLocation = agent.NextPosition();
                agent.AlignToPlane();
            }
        }
        /// <summary>
        /// Records each agent's history and sorts its location by status
        /// </summary>
        /// <param name="agents">List of agents to separate</param>
        /// <param name="newAgents">Locations of walking agents</param>
        /// <param name="socializingAgents">Locations of socializing agents</param>
        /// <param name="arrivedAgents">Locations of arrived agents</param>
        internal void CollectAgentLocations(List<Melvofen_Network_AgentInstance> agents, List<Point3d> newAgents, List<Point3d> socializingAgents, List<Point3d> arrivedAgents)
        {
            // The caller's lists are cleared so they can be reused each iteration.
            newAgents.Clear();
            socializingAgents.Clear();
            arrivedAgents.Clear();
            for (int i = 0; i < agents.Count; i++)
            {
                var agent = agents[i];
                // History is recorded for every agent, whatever its status, before the agent's
                // location is sorted into a list.
                agent.RecordHistory();
                // Agents in any status other than C, socializing or dwelling, such as F, are
                // recorded but land in no list.
                if (agent._State._CurrentStatus == AgentStatus.C)
                {
                    newAgents.Add(agent._State._CurrentLocation);
                }
                else if (agent._State._CurrentStatus == AgentStatus._Socializing)
                {
                    socializingAgents.Add(agent._State._CurrentLocation);
                }
                else if (agent._State._CurrentStatus == AgentStatus._Dwelling)
                {
                    arrivedAgents.Add(agent._State._CurrentLocation);
                }
            }
        }
        /// <summary>
        /// Creates the location lists and fills them from the agents' status
        /// </summary>
        internal void CreateLocationLists(List<Melvofen_Network_AgentInstance> agents, out List<Point3d> newAgents, out List<Point3d> socializingAgents, out List<Point3d> arrivedAgents)
        {
            // Each list is sized for the worst case of every agent falling into it.
            newAgents = new List<Point3d>(agents.Count);
            socializingAgents = new List<Point3d>(agents.Count);
            arrivedAgents = new List<Point3d>(agents.Count);
            CollectAgentLocations(agents, newAgents, socializingAgents, arrivedAgents);
        }
        /// <summary>
        /// Releases the next agent of every gate whose spawn delay elapses at this iteration.
        /// </summary>
        /// <param name="agentsByPoint">Agents per gate</param>
        /// <param name="newAgents">Receives the released agents</param>
        /// <param name="activeAgents">Receives the released agents</param>
        /// <param name="iteration">Current simulation iteration</param>
        /// <param name="added">True if any gate still has agents scheduled at this iteration</param>
        internal void AssignFootpathAgents(Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> agentsByPoint, List<Melvofen_Network_AgentInstance> newAgents, List<Melvofen_Network_AgentInstance> activeAgents, int iteration, out bool added)
        {
            added = false;
            foreach (var pair in agentsByPoint)
            {
                List<Melvofen_Network_AgentInstance> gateAgents = pair.Value;
                // The delay is read from the first agent's gate and applied to the whole list.
                int delayTime = gateAgents[0]._Characteristics._Gate._AttributesDefaults._NewAgentsDelayTime;
                // A zero or negative delay disables the gate and also avoids dividing by zero
                // below.
                if (delayTime <= 0)
                    continue;
                // With delay 10 and three agents: iteration 0 releases index 0, iteration 5 sets
                // added without releasing anyone, iteration 20 releases index 2, and iteration 30
                // gives index 3, which is past the end, so the gate is skipped.
                int agentIndex = iteration / delayTime;
                if (agentIndex < 0 || agentIndex >= gateAgents.Count)
                    continue;
                added = true;
                if (iteration % delayTime != 0)
                    continue;
                var agent = gateAgents[agentIndex];
                agent._History._StartIteration = iteration;
                // A late agent is padded with one placeholder point and one empty string per
                // earlier iteration; an agent released at iteration 20 gets 20 of each.
                if (iteration > 0)
                {
                    agent._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, iteration));
                    agent._History._SocializationData.AddRange(Enumerable.Repeat("", iteration));
                }
                // The same instance goes into both output lists.
                newAgents.Add(agent);
                activeAgents.Add(agent);
                agent.AlignToPlane();
            }
        }
        #endregion
        #region Update Curve Colors
        /// <summary>
        /// Counts the points near each walkable curve, adds them to the curve's agent count
        /// and recolors the curves whose color index changed.
        /// </summary>
        /// <param name="curves">List of walkable curves</param>
        /// <param name="points">Agent locations of the current iteration</param>
        /// <param name="walkColorMap">Color map</param>
        /// <param name="minCount">Agent count mapped to the first color</param>
        /// <param name="maxCount">Agent count mapped to the last color</param>
        /// <param name="searchRadius">Distance within which a point counts for a curve</param>
        internal List<Melvofen_Network_Curve> ResolveCurveColors(List<Melvofen_Network_Curve> curves, List<Point3d> points, List<Color> walkColorMap, int minCount, int maxCount, double searchRadius = 0.001)
        {
            // With no curves or no points, nothing is counted or recolored and an empty list is
            // returned.
            if (curves == null || points == null || curves.Count == 0 || points.Count == 0)
            {
                return new List<Melvofen_Network_Curve>(curves?.Count ?? 0);
            }
            RTree curveIndex = EnsureCurveIndexTree(curves, searchRadius);
            // Read after EnsureCurveIndexTree, so the lock array matches the tree just returned.
            object[] locks = _CurveIndexLocks;
            int[] counts = new int[curves.Count];
            object countsLock = new object();
            // Per-thread count buffers, merged under a single lock.
            System.Threading.Tasks.Parallel.For(
                0,
                points.Count,
                () => new CountBuffer(curves.Count),
                (i, _, buffer) =>
                {
                    Point3d location = points[i];
                    var bbox = new BoundingBox(location, location);
                    // A point-sized box finds every curve whose inflated box contains the point;
                    // the exact distance test follows.
                    curveIndex.Search(bbox, (sender, args) =>
                    {
                        int curveIdx = args.Id;
                        if (curveIdx < 0 || curveIdx >= curves.Count) return;
                        Curve curve = curves[curveIdx]?.Geometry;
                        if (curve == null) return;
                        bool add = false;
                        // Locking per curve lets different curves be tested in parallel while
                        // calls on the same geometry stay one at a time.
                        lock (locks[curveIdx])
                        {
                            if (curve.ClosestPoint(location, out double t))
                                add = curve.PointAt(t).DistanceTo(location) < searchRadius;
                        }
                        // Each buffer belongs to one thread, so incrementing it needs no lock.
                        if (add) buffer.Counts[curveIdx]++;
                    });
                    return buffer;
                },
                buffer =>
                {
                    // Each thread's buffer is merged once at the end under a single shared lock.
                    lock (countsLock)
                    {
                        for (int curveIdx = 0; curveIdx < buffer.Counts.Length; curveIdx++)
                        {
                            if (buffer.Counts[curveIdx] != 0)
                                counts[curveIdx] += buffer.Counts[curveIdx];
                        }
                    }
                });
            // Counts accumulate across calls: a curve holding 4 that gets 3 new points ends with
            // 7.
            for (int i = 0; i < curves.Count; i++)
            {
                if (counts[i] != 0)
                    curves[i].AgentCount += counts[i];
            }
            int[] argbColors = ResolveColorArgb(walkColorMap, minCount, maxCount, out bool colorsChanged);
            for (int i = 0; i < curves.Count; i++)
            {
                var curveRef = curves[i];
                if (curveRef == null) continue;
                // A curve is skipped only if the colors are unchanged, it was colored before
                // (LinkIndex not negative) and it got no new points, since its index cannot have
                // moved.
                if (!colorsChanged && curveRef.LinkIndex >= 0 && counts[i] == 0) continue;
                int colorIndex = ColorIndexForCount(curveRef.AgentCount, minCount, maxCount, argbColors.Length);
                int argb = argbColors[colorIndex];
                // Writes are skipped when both the index and the ARGB value match and a color is
                // already set.
                if (curveRef.LinkIndex == colorIndex && curveRef.ArgbColor == argb && !curveRef.Color.IsEmpty) continue;
                curveRef.LinkIndex = colorIndex;
                curveRef.ArgbColor = argb;
                curveRef.Color = System.Drawing.Color.FromArgb(argb);
            }
            return curves;
        }
        /// <summary>
        /// Per-thread count buffer for the parallel curve counting.
        /// </summary>
        private sealed class CountBuffer
        {
            /// <summary>
            /// Sized to the number of curves; indexed by the curve's id in the RTree.
            /// </summary>
            internal readonly int[] Counts;
            internal CountBuffer(int size) => Counts = new int[size];
        }
        /// <summary>
        /// Returns the cached RTree when it still matches the curves and radius; otherwise rebuilds it
        /// together with the curve references and per-curve locks.
        /// </summary>
        private RTree EnsureCurveIndexTree(List<Melvofen_Network_Curve> curveRefs, double searchRadius)
        {
            // A current tree is returned as is, together with its existing locks.
            if (IsCurveIndexTreeCurrent(curveRefs, searchRadius)) return _CurveIndexTree;
            var tree = new RTree();
            int size = curveRefs.Count;
            var lastRefs = new Melvofen_Network_Curve[size];
            var locks = new object[size];
            for (int i = 0; i < size; i++)
            {
                // References and locks are created for every index, including curves left out of
                // the tree, so locks[curveIdx] is valid for any id.
                lastRefs[i] = curveRefs[i];
                locks[i] = new object();
                var curve = curveRefs[i]?.Geometry;
                // Null or invalid curves, and curves with invalid boxes, are left out of the tree
                // and so never receive counts.
                if (curve == null || !curve.IsValid) continue;
                var bbox = curve.GetBoundingBox(true);
                if (!bbox.IsValid) continue;
                // Boxes are inflated in proportion to the search radius, so points within the
                // radius of a curve still fall inside its box.
                bbox.Inflate(searchRadius * ConstantSource.d(34));
                tree.Insert(bbox, i);
            }
            _CurveIndexTree = tree;
            _CurveIndexLastRefs = lastRefs;
            _CurveIndexLocks = locks;
            _CurveIndexSearchRadius = searchRadius;
            return _CurveIndexTree;
        }
        /// <summary>
        /// True if the cached RTree was built for the same curve instances and the same radius.
        /// </summary>
        private bool IsCurveIndexTreeCurrent(List<Melvofen_Network_Curve> curveRefs, double searchRadius)
        {
            if (_CurveIndexTree == null
                || _CurveIndexLastRefs == null
                || _CurveIndexLastRefs.Length != curveRefs.Count
                || !_CurveIndexSearchRadius.Equals(searchRadius))
                return false;
            for (int i = 0; i < curveRefs.Count; i++)
            {
                // Reference comparison means replacing any list element forces a rebuild, while
                // changing the geometry of an existing instance does not.
                if (!ReferenceEquals(_CurveIndexLastRefs[i], curveRefs[i])) return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the cached ARGB values of the color map, refreshing them when the map or the count range changed.
        /// </summary>
        private int[] ResolveColorArgb(List<Color> walkColorMap, int minCount, int maxCount, out bool colorsChanged)
        {
            if (walkColorMap == null || walkColorMap.Count == 0)
            {
                throw new ArgumentException("", "");
            }
            int[] colorArgb = new int[walkColorMap.Count];
            // The cache is dirty when it was never filled, its length differs from the map, or the
            // count range changed; the loop also marks it dirty on any changed color.
            bool cacheDirty = !(_AttractivenessCacheValid
                                && _AttractivenessCellCache.Length == walkColorMap.Count
                                && _AttractivenessCacheBoundStart == minCount
                                && _AttractivenessCacheBoundEnd == maxCount);
            for (int i = 0; i < walkColorMap.Count; i++)
            {
                colorArgb[i] = AppTheme.ToSystemColor(walkColorMap[i]).ToArgb();
                // Once cacheDirty is true the cache is not indexed, which also protects against a
                // cache shorter than the map.
                if (!cacheDirty && _AttractivenessCellCache[i] != colorArgb[i]) cacheDirty = true;
            }
            if (cacheDirty)
            {
                _AttractivenessCacheBoundStart = minCount;
                _AttractivenessCacheBoundEnd = maxCount;
                // The freshly computed array becomes the cache, and the returned array is the
                // cache itself.
                _AttractivenessCellCache = colorArgb;
                _AttractivenessCacheValid = true;
            }
            colorsChanged = cacheDirty;
            return _AttractivenessCellCache;
        }
        /// <summary>
        /// Maps an agent count linearly onto a color index, clamped to the color range.
        /// </summary>
        private static int ColorIndexForCount(double count, int minCount, int maxCount, int colorCount)
        {
            // With 5 colors and range 0 to 100 the scale is 0.05. A count of 37 gives index 1, a
            // count of 100 gives 5 and is clamped to 4, and a count of -10 truncates to 0.
            if (maxCount <= minCount) return 0;
            double scale = (double)colorCount / (double)(maxCount - minCount);
            int index = (int)((count - minCount) * scale);
            if (index < 0) return 0;
            if (index >= colorCount) return colorCount - 1;
            return index;
        }
        #endregion
        #region Serialization & Utility Methods
        /// <summary>
        /// Deep-copies agents, programs and environment while sharing the path network and
        /// defaults. The copy starts with empty caches and IsReady true.
        /// </summary>
        internal Melvofen_Network_Simulation Clone()
        {
            Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> _AgentsInstanceTemp = new Dictionary<Point3d, List<Melvofen_Network_AgentInstance>>(AgentsByPoint.Count);
            foreach (var pair in AgentsByPoint.Keys)
            {
                List<Melvofen_Network_AgentInstance> filteredInstances = new List<Melvofen_Network_AgentInstance>(AgentsByPoint[pair].Count);
                for (int i = 0; i < AgentsByPoint[pair].Count; i++)
                {
                    var agent = AgentsByPoint[pair][i];
                    filteredInstances.Add(agent.Clone());
                }
                if (!_AgentsInstanceTemp.ContainsKey(pair))
                {
                    _AgentsInstanceTemp.Add(pair, filteredInstances);
                }
                else
                {
                    _AgentsInstanceTemp[pair].AddRange(filteredInstances);
                }
            }
            List<Melvofen_Network_Program> _ProgramsTemp = new List<Melvofen_Network_Program>(_Programs.Count);
            foreach (var program in _Programs)
            {
                _ProgramsTemp.Add(program.Clone());
            }
            Melvofen_Network_Environment _EnvironmentTemp = _Environment.Duplicate();
            Melvofen_Network_Simulation _SimulationTemp = new Melvofen_Network_Simulation(_PathNetwork, _AgentsInstanceTemp, _EnvironmentTemp, _ProgramsTemp, _Seed, _SimulationDefaults);
            return _SimulationTemp;
        }
        /// <summary>
        /// Reports the number of programs.
        /// </summary>
        public override string ToString() => $"Agent based simulation with {_Programs.Count} programs";
        #region Colormap for Pedestrian Count
        /// <summary>
        /// Counts the nodes near each curve by putting the points in a fresh RTree and searching it
        /// with each curve's inflated box, adds those counts to the curves' totals and colors every
        /// curve. Nothing is cached between calls.
        /// </summary>
        internal List<Melvofen_Network_Curve> ComputeCurveWeights(List<Melvofen_Network_Curve> list, List<Point3d> nodeList, List<System.Drawing.Color> colorMap, double gridSize = 0.001)
        {
            List<Melvofen_Network_Curve> updated = new List<Melvofen_Network_Curve>(list?.Count ?? 0);
            if (list == null || nodeList == null || list.Count == 0 || nodeList.Count == 0)
            {
                return updated;
            }
            RTree curvePointTree = new RTree();
            for (int i = 0; i < nodeList.Count; i++)
            {
                // Each point is inserted under its list index, so search hits index straight back
                // into nodeList.
                curvePointTree.Insert(nodeList[i], i);
            }
            Parallel.For(0, list.Count, i =>
            {
                // Local to one curve's iteration, so the parallel bodies share no list.
                List<int> hitIds = new List<int>();
                Curve curve = list[i].Geometry;
                BoundingBox expandedBbox = curve.GetBoundingBox(true);
                expandedBbox.Inflate(gridSize * ConstantSource.d(34));
                int nearbyNodeCount = 0;
                curvePointTree.Search(expandedBbox, (sender, args) => hitIds.Add(args.Id));
                foreach (int index in hitIds)
                {
                    if (curve.ClosestPoint(nodeList[index], out double t) && curve.PointAt(t).DistanceTo(nodeList[index]) < gridSize)
                        nearbyNodeCount++;
                }
                // Each parallel body writes only its own curve's count.
                list[i].AgentCount += nearbyNodeCount;
            });
            for (int i = 0; i < list.Count; i++)
            {
                // The count range comes from DistanceRange, truncated to integers.
                System.Drawing.Color color = ColorForCount(list[i].AgentCount, (int)_SimulationDefaults.DistanceRange.T0, (int)_SimulationDefaults.DistanceRange.T1, colorMap);
                list[i].Color = color;
                updated.Add(list[i]);
            }
            return updated;
        }
        /// <summary>
        /// Picks the color-map entry for a count within the given range, clamped to the map.
        /// </summary>
        private System.Drawing.Color ColorForCount(int count, int minCount, int maxCount, List<System.Drawing.Color> colorMap)
        {
            if (colorMap == null || colorMap.Count == 0)
            {
                throw new ArgumentException("", "");
            }
            // With range 0 to 100 and 5 colors the step is 20. A count of 45 picks index 2, and a
            // count of 100 gives 5, which is clamped to the last color.
            if (maxCount <= minCount) return colorMap[0];
            int colorCount = colorMap.Count;
            double step = (double)(maxCount - minCount) / (double)colorCount;
            int index = (int)((count - minCount) / step);
            index = Math.Max(0, Math.Min(index, colorCount - 1));
            return colorMap[index];
        }
        #endregion
        #endregion
    }
}
