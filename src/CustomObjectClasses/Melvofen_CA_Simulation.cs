/*
 * Holds one crowd simulation: ground cells keyed by index, agents grouped in per-cell lists, the
 * environment, programs, seed and simulation defaults, plus a flat list of every agent taken from
 * those groups at construction. The per-iteration steps work as follows: AddNewAgents releases
 * queued agents from their cells on a fixed delay, SeparateArrivedAgents splits out agents
 * standing on their last target, UpdateSocialInteractions updates social state, MoveAgents
 * advances moving agents from cell to cell, and UpdateReachedTargets drops an agent's first target
 * when its location matches it. Each agent is tracked both by its own _CurrentLocation and by the
 * kq list of the cell it occupies, and the arrival and movement steps change both together.
 * Duplicate builds a separate simulation from copies of the agents, cells, environment and
 * programs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_CA_Simulation
    {
        [l(k.a)]
        internal List<Melvofen_CA_AgentInstance> _AgentInstancesList;
        [l(k.a)]
        internal List<Melvofen_CA_Program> _Programs;
        [l(k.a)]
        internal Melvofen_CA_Environment _Environment;
        [l(k.a)]
        internal int _Seed;
        [l(k.a)]
        internal BellaNex.DefaultParameters.Melvofen_CA_SimulationDefaults _SimulationDefaults;
        internal bool _IsInitialized;
        /// <summary>
        /// Keyed by the same integer that agents store as _CurrentLocation, which MoveAgents uses
        /// to look up an agent's cell.
        /// </summary>
        internal Dictionary<int, GroundCellClass> _GroundCells;
        /// <summary>
        /// AddNewAgents reads each list as a queue released one agent at a time, indexed by
        /// iteration and delay.
        /// </summary>
        internal Dictionary<int, List<Melvofen_CA_AgentInstance>> _AgentInstancesByCell;

        public Melvofen_CA_Simulation()
        {
            _AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
            _IsInitialized = aa.a(0) != 0;
        }

        public Melvofen_CA_Simulation(Dictionary<int, GroundCellClass> groundDictionary, Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances, Melvofen_CA_Environment environment, List<Melvofen_CA_Program> programs, int seed, BellaNex.DefaultParameters.Melvofen_CA_SimulationDefaults defaults)
        {
            _AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
            _IsInitialized = aa.a(0) != 0;

            _GroundCells = groundDictionary;
            _AgentInstancesByCell = agentInstances;
            _Environment = environment;
            _Programs = programs;
            _Seed = seed;
            _SimulationDefaults = defaults;
            _IsInitialized = aa.a(1) != 0;

            // Flattens the groups in the dictionary's key order, so _AgentInstancesList holds
            // every agent, including those that AddNewAgents has not released yet.
            foreach (var keyValuePair in agentInstances.Keys)
            {
                _AgentInstancesList.AddRange(agentInstances[keyValuePair]);
            }
        }

        /// <summary>
        /// Every agent needs a non-empty _Targets list, because Last() throws on an empty sequence.
        /// An agent counts as arrived when its current cell equals the ka of its final target; it
        /// is then removed from that cell's kq and returned in arrivedAgents. Every other agent has
        /// its _ActiveTime increased and is returned in activeAgents, keeping the input order.
        /// </summary>
        internal void SeparateArrivedAgents(List<Melvofen_CA_AgentInstance> agents, Dictionary<int, GroundCellClass> groundCells, out List<Melvofen_CA_AgentInstance> activeAgents, out List<Melvofen_CA_AgentInstance> arrivedAgents)
        {
            List<Melvofen_CA_AgentInstance> stillActive = new List<Melvofen_CA_AgentInstance>();
            List<Melvofen_CA_AgentInstance> arrived = new List<Melvofen_CA_AgentInstance>();

            for (int index = aa.a(0); index < agents.Count; index += aa.a(1))
            {
                Melvofen_CA_AgentInstance agent = agents[index];
                bool hasArrived = agent._State._CurrentLocation == agent._Characteristics._Targets.Last().ka;
                if (hasArrived)
                {
                    agent._State._CurrentStatus = ab.j("", 59496);
                    groundCells[agent._State._CurrentLocation].kq.Remove(agent);
                    arrived.Add(agent);
                }
                else
                {
                    agent._History._ActiveTime += aa.a(1);
                    stillActive.Add(agent);
                }
            }
            activeAgents = stillActive;
            arrivedAgents = arrived;
        }

        internal void UpdateSocialInteractions(List<Melvofen_CA_AgentInstance> agents, Dictionary<int, GroundCellClass> groundCells, int iteration, Melvofen_CA_SimulationData simulationData)
        {
            for (int index = aa.a(0); index < agents.Count; index += aa.a(1))
            {
                Melvofen_CA_AgentInstance agent = agents[index];
                // Agents whose _ActiveTime is still below the defaults' a value are skipped
                // entirely, so their social state does not change this iteration.
                bool isStillStarting = agent._History._ActiveTime < _SimulationDefaults.a;
                if (isStillStarting)
                {
                    continue;
                }

                // Three-way split on status. Agents in the compared status may start an
                // interaction. Others have their status switched to that value when jx equals
                // aa.a(0). The rest log a socializing iteration and have jx decremented.
                if (agent._State._CurrentStatus == ab.j("", 58303))
                {
                    List<Melvofen_CA_AgentInstance> agentsInCell = groundCells[agent._State._CurrentLocation].kq;
                    // agent.b is consulted only when the cell's kq holds more agents than aa.a(1);
                    // a true result adds to the run-wide interaction total in simulationData.
                    bool hasCompany = agentsInCell.Count > aa.a(1);
                    if (hasCompany && agent.b(agentsInCell, _Environment, _SimulationDefaults))
                    {
                        simulationData._TotalSocialInteractions += aa.a(1);
                    }
                }
                else if (agent._State.jx == aa.a(0))
                {
                    agent._State._CurrentStatus = ab.j("", 58303);
                }
                else
                {
                    agent._History._TimeSocializing += aa.a(1);
                    agent._State.jx -= aa.a(1);
                }
            }
        }

        internal void UpdateReachedTargets(List<Melvofen_CA_AgentInstance> agents)
        {
            // Runs in parallel over agent indices, and each loop body touches only the agent at
            // its own index. Targets are consumed in list order: the first one is removed when the
            // agent's cell equals its ka.
            Parallel.For(aa.a(0), agents.Count, index =>
            {
                Melvofen_CA_AgentInstance agent = agents[index];
                bool reachedTarget = agent._State._CurrentLocation == agent._Characteristics._Targets[aa.a(0)].ka;
                if (reachedTarget)
                {
                    agent._Characteristics._Targets.RemoveAt(aa.a(0));
                }
            });
        }

        internal void MoveAgents(List<Melvofen_CA_AgentInstance> agents, bool showTrails, List<Eto.Drawing.Color> colors, int colorRange, int colorStep)
        {
            int index = aa.a(0);
            while (index < agents.Count)
            {
                Melvofen_CA_AgentInstance agent = agents[index];
                int location = agent._State._CurrentLocation;
                // agent.d receives the current cell's location for every agent, moving or not; the
                // rest of the step applies only to agents in the compared status.
                agent.d(_GroundCells[location]._Location);
                bool isMoving = agent._State._CurrentStatus == ab.j("", 58019);
                if (isMoving)
                {
                    _GroundCells[location].c(showTrails, colors, colorRange, colorStep, aa.d(0), (BellaNex.Templates.Melvofen_ComponentTemplate.ei)aa.a(4));
                    // The agent leaves the old cell before joining the next one, so if agent.a
                    // returns the same cell the agent still appears in that cell's kq exactly
                    // once.
                    _GroundCells[location].kq.Remove(agent);
                    // Keeps jy bounded: once its count exceeds aa.a(19), the entry at aa.a(0) is
                    // dropped before the cell just left is appended.
                    bool historyIsFull = agent._State.jy.Count > aa.a(19);
                    if (historyIsFull)
                    {
                        agent._State.jy.RemoveAt(aa.a(0));
                    }
                    agent._State.jy.Add(location);
                    // The cell's kq and the agent's _CurrentLocation are updated together, so the
                    // next iteration finds the agent in the cell its state names.
                    int nextLocation = agent.a(_GroundCells, _SimulationDefaults);
                    _GroundCells[nextLocation].kq.Add(agent);
                    agent._State._CurrentLocation = nextLocation;
                }

                index += aa.a(1);
            }
        }

        /// <summary>
        /// Each key's list is a release queue in which agent number iteration / _NewAgentsDelayTime
        /// is due. For example, with a delay of 5, iteration 10 points at index 2, and a cell with
        /// 3 agents has nothing pending from iteration 15 on, because 15 / 5 = 3 is not below 3. A
        /// zero delay throws DivideByZeroException.
        /// </summary>
        internal void AddNewAgents(Dictionary<int, List<Melvofen_CA_AgentInstance>> agentsByCell, List<Melvofen_CA_AgentInstance> allAgents, List<Melvofen_CA_AgentInstance> activeAgents, Dictionary<int, GroundCellClass> groundCells, int iteration, out bool hasPendingAgents)
        {
            hasPendingAgents = (aa.a(0) != 0);

            using (Dictionary<int, List<Melvofen_CA_AgentInstance>>.KeyCollection.Enumerator keyEnumerator = agentsByCell.Keys.GetEnumerator())
            while (keyEnumerator.MoveNext())
            {
                int cellIndex = keyEnumerator.Current;
                bool hasPending = iteration / _SimulationDefaults._NewAgentsDelayTime < agentsByCell[cellIndex].Count;
                if (hasPending)
                {
                    hasPendingAgents = (aa.a(1) != 0);
                    // The modulus check allows one release per cell per delay period, so an agent
                    // is added once instead of on every iteration that shares the same quotient.
                    if (iteration % _SimulationDefaults._NewAgentsDelayTime == aa.a(0))
                    {
                        Melvofen_CA_AgentInstance newAgent = agentsByCell[cellIndex][iteration / _SimulationDefaults._NewAgentsDelayTime];
                        newAgent._History._StartIteration = iteration;
                        if (iteration > aa.a(0))
                        {
                            // A late agent is padded with one entry per earlier iteration;
                            // released at iteration 10, it starts with 10 socialization entries
                            // and 10 Unset footpath points.
                            newAgent._History._SocializationData.AddRange(Enumerable.Repeat(ab.j("", 59536), iteration));
                            newAgent._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, iteration));
                        }
                        // Add agent to list and environment
                        allAgents.Add(newAgent);
                        // The caller's allAgents and activeAgents lists are changed in place,
                        // along with the cell's kq.
                        activeAgents.Add(newAgent);
                        groundCells[cellIndex].kq.Add(newAgent);
                    }
                }
            }
        }

        internal Melvofen_CA_Simulation Duplicate()
        {
            // Builds new per-cell lists under the same keys and in the same order, filled with
            // what c() returns for each agent.
            Dictionary<int, List<Melvofen_CA_AgentInstance>> clonedAgents = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
            using (Dictionary<int, List<Melvofen_CA_AgentInstance>>.Enumerator agentEnumerator = _AgentInstancesByCell.GetEnumerator())
                while (agentEnumerator.MoveNext())
                {
                    KeyValuePair<int, List<Melvofen_CA_AgentInstance>> entry = agentEnumerator.Current;
                    int cellIndex = entry.Key;
                    List<Melvofen_CA_AgentInstance> originalAgents = entry.Value;
                    List<Melvofen_CA_AgentInstance> agentCopies = new List<Melvofen_CA_AgentInstance>(originalAgents.Count);
                    for (int index = aa.a(0); index < _AgentInstancesByCell[cellIndex].Count; index += aa.a(1))
                    {
                        Melvofen_CA_AgentInstance original = _AgentInstancesByCell[cellIndex][index];
                        Melvofen_CA_AgentInstance copy = original.c();
                        agentCopies.Add(copy);
                    }
                    if ((clonedAgents.ContainsKey(cellIndex) ? 1 : 0) == aa.a(0))
                    {
                        clonedAgents.Add(cellIndex, agentCopies);
                    }
                    else
                    {
                        clonedAgents[cellIndex].AddRange(agentCopies);
                    }
                }

            Dictionary<int, GroundCellClass> clonedCells = new Dictionary<int, GroundCellClass>();
            using (Dictionary<int, GroundCellClass>.KeyCollection.Enumerator cellEnumerator = _GroundCells.Keys.GetEnumerator())
                while (cellEnumerator.MoveNext())
                {
                    int cellIndex = cellEnumerator.Current;
                    GroundCellClass originalCell = _GroundCells[cellIndex];
                    // Each cell is replaced under its key by the value its b() returns.
                    GroundCellClass cellCopy = originalCell.b();
                    clonedCells.Add(cellIndex, cellCopy);
                }

            Melvofen_CA_Environment clonedEnvironment = _Environment.d();
            List<Melvofen_CA_Program> clonedPrograms = new List<Melvofen_CA_Program>();
            foreach (Melvofen_CA_Program program in _Programs)
            {
                Melvofen_CA_Program programCopy = program.b();
                clonedPrograms.Add(programCopy);
            }

            // The clone goes through the full constructor, so its flat agent list is rebuilt from
            // the copied groups; _Seed and _SimulationDefaults are passed on as they are.
            Melvofen_CA_Simulation clone = new Melvofen_CA_Simulation(clonedCells, clonedAgents, clonedEnvironment, clonedPrograms, _Seed, _SimulationDefaults);
            return clone;
        }

        public override string ToString()
        {
            string description = ab.j("", 59579);
            return description;
        }

        [Obsolete]
        internal void MoveAgentsOnMesh(List<Melvofen_CA_AgentInstance> agents, Dictionary<int, GroundCellClass> groundCells, Mesh mesh, List<System.Drawing.Color> colors, int colorRange, int colorStep)
        {
            int index = aa.a(0);
            while (index < agents.Count)
            {
                Melvofen_CA_AgentInstance agent = agents[index];
                int location = agent._State._CurrentLocation;
                agent.d(groundCells[location]._Location);
                bool isMoving = agent._State._CurrentStatus == ab.j("", 61987);
                if (isMoving)
                {
                    groundCells[location].j(colors, colorRange, colorStep);
                    groundCells[location].kq.Remove(agent);
                    bool historyIsFull = agent._State.jy.Count > aa.a(19);
                    if (historyIsFull)
                    {
                        agent._State.jy.RemoveAt(aa.a(0));
                    }
                    agent._State.jy.Add(location);
                    int nextLocation = agent.a(groundCells, _SimulationDefaults);
                    groundCells[nextLocation].kq.Add(agent);
                    agent._State._CurrentLocation = nextLocation;
                }

                index += aa.a(1);
            }
        }
    }
}
