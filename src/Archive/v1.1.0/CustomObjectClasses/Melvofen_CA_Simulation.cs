/*
 * Holds the state of a cellular-automaton run: ground cells keyed by index, agents grouped by key,
 * the environment, programs, seed and defaults. It provides per-step operations over that state.
 * Moves keep each cell's Agents list matched to agents' _State._CurrentLocation by removing an
 * agent from the old cell before adding it to the new one. PartitionAgents retires agents standing
 * on their final target, and SpawnNewAgents releases queued agents on a fixed delay. DrawAgents
 * records footpaths, recolours cells and relocates agents, and CreateSnapshot deep-copies the
 * whole state.
 */
using Eto.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Templates;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_CA_Simulation
    {
        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_CA_AgentInstance> _AgentInstancesList;
        [CategoryTag(PersistMode.Always)]
        internal List<Melvofen_CA_Program> _Programs;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_CA_Environment _Environment;
        [CategoryTag(PersistMode.Always)]
        internal int _Seed;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_CA_SimulationDefaults _SimulationDefaults;
        internal bool IsInitialized;
        /// <summary>
        /// Cells keyed by face index; agent locations and target ranks are used as keys into this
        /// dictionary.
        /// </summary>
        internal Dictionary<int, GroundCellClass> GroundCells;
        /// <summary>
        /// Agents grouped by key; the constructor stores the caller's dictionary itself and
        /// flattens its lists into _AgentInstancesList.
        /// </summary>
        internal Dictionary<int, List<Melvofen_CA_AgentInstance>> AgentsByCell;

        public Melvofen_CA_Simulation()
        {
            this._AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
            IsInitialized = false;
        }

        /// <summary>
        /// Stores the passed dictionaries, lists and defaults by reference without copying them,
        /// which is why CreateSnapshot passes fresh copies here. IsInitialized ends up true.
        /// </summary>
        public Melvofen_CA_Simulation(Dictionary<int, GroundCellClass> groundDictionary, Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances, Melvofen_CA_Environment environment, List<Melvofen_CA_Program> programs, int seed, Melvofen_CA_SimulationDefaults defaults)
        {
            this._AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
            IsInitialized = false;
            this._Seed = seed;
            this.AgentsByCell = agentInstances;
            this._Environment = environment;
            IsInitialized = true;
            this.GroundCells = groundDictionary;
            this._SimulationDefaults = defaults;
            this._Programs = programs;

            // Flattening follows the dictionary's enumeration order, so each group's agents stay
            // together in _AgentInstancesList.
            foreach (int index in agentInstances.Keys)
            {
                this._AgentInstancesList.AddRange(agentInstances[index]);
            }
        }

        /// <summary>
        /// Splits agents by whether they stand on the Rank of their last target. Agents on that
        /// target are marked Inactive and removed from their cell's agent list. The rest go to the
        /// active list, and their _ActiveTime grows by one, counting the calls in which they were
        /// active. Every agent needs a non-empty target list, because Last throws on an empty
        /// sequence.
        /// </summary>
        internal void PartitionAgents(
            List<Melvofen_CA_AgentInstance> currentAgents,
            Dictionary<int, GroundCellClass> groundDictionary,
            out List<Melvofen_CA_AgentInstance> activeAgentsAfterFilter,
            out List<Melvofen_CA_AgentInstance> inactiveAgents
            )
        {
            List<Melvofen_CA_AgentInstance> active_agents = new List<Melvofen_CA_AgentInstance>();
            List<Melvofen_CA_AgentInstance> inactive_agents = new List<Melvofen_CA_AgentInstance>();

            for (int i = 0; i < currentAgents.Count; i++)
            {
                Melvofen_CA_AgentInstance a = currentAgents[i];

                bool first_iteration_check_on_destination = a._State._CurrentLocation == a._Characteristics._Targets.Last().Rank;
                if (first_iteration_check_on_destination)
                {
                    a._State._CurrentStatus = "Inactive";
                    groundDictionary[a._State._CurrentLocation].Agents.Remove(a);
                    inactive_agents.Add(a);
                    continue;
                }

                active_agents.Add(a);
                ++a._History._ActiveTime;
            }
            activeAgentsAfterFilter = active_agents;
            inactiveAgents = inactive_agents;
        }

        /// <summary>
        /// Skips agents whose _ActiveTime is still below _SimulationDefaults.MaxAgents. An Inactive
        /// agent may try to interact with the agents on its own cell, and each successful
        /// TryInteract adds one to the interaction total. For any other agent, ahu counts down by
        /// one per call while _TimeSocializing grows by one, and the agent becomes Inactive once
        /// ahu is 0.
        /// </summary>
        internal void RunSocialInteractions(List<Melvofen_CA_AgentInstance> activeAgents, Dictionary<int, GroundCellClass> groundDictionary, int currentIterationStep, Melvofen_CA_SimulationData simData)
        {
            for (int i = 0; i < activeAgents.Count; i++)
            {
                Melvofen_CA_AgentInstance activeAgent = activeAgents[i];

                if (activeAgent._History._ActiveTime < this._SimulationDefaults.MaxAgents)
                    continue;

                if (activeAgent._State._CurrentStatus == "Inactive")
                {
                    List<Melvofen_CA_AgentInstance> neighboringGroundCellsWithAgent =
                        groundDictionary[activeAgent._State._CurrentLocation].Agents;
                    bool nearbyGroundsHaveAgent = neighboringGroundCellsWithAgent.Count > 1;

                    //you can only socialize if there at least another person (+1) to interact with
                    if (nearbyGroundsHaveAgent)
                    {
                        bool isProbOn = activeAgent.TryInteract(neighboringGroundCellsWithAgent,
                            _Environment, _SimulationDefaults);
                        if (isProbOn)
                        {
                            simData._TotalSocialInteractions += 1;
                        }
                    }
                }
                else if (activeAgent._State.ahu == 0)
                    activeAgent._State._CurrentStatus = "Inactive";
                else
                {
                    activeAgent._State.ahu -= 1;
                    activeAgent._History._TimeSocializing += 1;
                }
            }
        }

        /// <summary>
        /// Drops the first target of every agent already standing on it. Each parallel iteration
        /// reads and edits only its own agent's target list. Targets must be non-empty, because
        /// index 0 is read unconditionally.
        /// </summary>
        internal void ProcessAgentsInParallel(List<Melvofen_CA_AgentInstance> activeAgents)
        {
            Parallel.For(0, activeAgents.Count, (index) =>
                {
                    Melvofen_CA_AgentInstance a = activeAgents[index];
                    bool check_on_reaching_destination =
                        a._State._CurrentLocation == a._Characteristics._Targets[0].Rank;

                    if (!check_on_reaching_destination)
                        return;
                    a._Characteristics._Targets.RemoveAt(0);
                }
            );
        }

        /// <summary>
        /// For each agent, appends the cell centre to its footpath and recolours the cell.
        /// colorAgents chooses proportional over stepped colouring, and row and col are passed as
        /// the visit range. The recolour runs once per agent, so a cell holding two agents is
        /// updated twice in one call.
        /// </summary>
        internal void DrawAgents(List<Melvofen_CA_AgentInstance> activeAgentsAfterFilter, bool colorAgents, List<Color> colorRGBColorsList, int row, int col)
        {
            for (int i = 0; i < activeAgentsAfterFilter.Count; i++)
            {
                Melvofen_CA_AgentInstance agentInstance = activeAgentsAfterFilter[i];
                int agentLocationIdx = agentInstance._State._CurrentLocation;
                bool isAgentInactive = (agentInstance._State._CurrentStatus == "Inactive");

                GroundCellClass cellG = GroundCells[agentLocationIdx];
                agentInstance.RecordFootpath(cellG._Location);
                GroundCells[agentLocationIdx].ApplyVisitColor(colorAgents, colorRGBColorsList, row, col,
                    ConstantSource.d(8), (Melvofen_ComponentTemplate.ComponentSettings)ConstantSource.a(4));

                // Only agents marked Inactive move on; the others stay on their cell this step.
                if (!isAgentInactive)
                    continue;

                GroundCells[agentLocationIdx].Agents.Remove(agentInstance);
                // The current cell is appended to b before SelectWeightedCell runs, and the oldest
                // entry is dropped only afterwards. The selection can therefore see one entry more
                // than the ConstantSource.a(45) limit.
                agentInstance._State.b.Add(agentLocationIdx);
                int nextLocationIdx = agentInstance.SelectWeightedCell(GroundCells, _SimulationDefaults);
                bool visitedListIsFull = agentInstance._State.b.Count > ConstantSource.a(45);
                if (visitedListIsFull)
                    agentInstance._State.b.RemoveAt(0);
                // Adding to the new cell together with updating _CurrentLocation keeps the agent's
                // location and the cell's list in step.
                GroundCells[nextLocationIdx].Agents.Add(agentInstance);
                agentInstance._State._CurrentLocation = nextLocationIdx;
            }
        }

        /// <summary>
        /// Releases one agent per key every _NewAgentsDelayTime steps, in list order. Example: with
        /// a delay of 5 and three agents under a key, steps 0, 5 and 10 release agents 0, 1 and 2.
        /// From step 15 on, 15 / 5 = 3 is no longer below 3, so that key stops keeping the run
        /// alive. simulationStillRunning is false only once every key has released all its agents,
        /// and the delay must be nonzero for the division and modulo.
        /// </summary>
        internal void SpawnNewAgents(Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances, List<Melvofen_CA_AgentInstance> agentInstancesListData, List<Melvofen_CA_AgentInstance> retiredAgentInstancesListData, Dictionary<int, GroundCellClass> activeGroundDictionary, int currentIterationStep, out bool simulationStillRunning)
        {
            simulationStillRunning = false;

            //iterating by agenttypes
            foreach (int agentPopulationType in agentInstances.Keys)
                //on each timeGate I load a new agent and check wether all agents of this given type have loaded
                if (currentIterationStep / _SimulationDefaults._NewAgentsDelayTime <
                    agentInstances[agentPopulationType].Count)
                {
                    simulationStillRunning = true;

                    //loading agent
                    if (currentIterationStep % _SimulationDefaults._NewAgentsDelayTime == 0)
                    {
                        Melvofen_CA_AgentInstance lastNewAgentInstance =
                            agentInstances[agentPopulationType][
                                currentIterationStep / this._SimulationDefaults._NewAgentsDelayTime];

                        // Set the StartIteration step for new agent
                        if (currentIterationStep > 0)
                            lastNewAgentInstance._History._StartIteration = currentIterationStep;

                        // Pads the footpath with Point3d.Unset and the socialisation record with
                        // empty strings, one entry per elapsed step, so entry n of every agent's
                        // history refers to step n.
                        lastNewAgentInstance._History._Footpath.AddRange(
                            Enumerable.Repeat(Point3d.Unset, currentIterationStep));
                        lastNewAgentInstance._History._SocializationData.AddRange(Enumerable.Repeat("", currentIterationStep));

                        agentInstancesListData.Add(lastNewAgentInstance);
                        retiredAgentInstancesListData.Add(lastNewAgentInstance);
                        // The agentInstances key also selects the ground cell that receives the
                        // new agent.
                        activeGroundDictionary[agentPopulationType].Agents.Add(lastNewAgentInstance);
                    }
                }
        }

        /// <summary>
        /// Builds an independent copy by cloning agents, duplicating cells and copying the
        /// environment and programs, then passes these to the constructor. _SimulationDefaults is
        /// passed as the same object. Duplicated cells start with empty Agents lists, so the cloned
        /// agents are not attached to any cell in the snapshot.
        /// </summary>
        internal Melvofen_CA_Simulation CreateSnapshot()
        {
            Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstancesCopy = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();

            foreach (KeyValuePair<int, List<Melvofen_CA_AgentInstance>> agentInstance in this.AgentsByCell)
            {
                int agentKey = agentInstance.Key;
                List<Melvofen_CA_AgentInstance> agentInstanceList = agentInstance.Value;

                List<Melvofen_CA_AgentInstance> newAgentInstanceList = new List<Melvofen_CA_AgentInstance>(agentInstanceList.Count);

                for (int i = 0; i < AgentsByCell[agentKey].Count; i++)
                {
                    Melvofen_CA_AgentInstance agentCopy = AgentsByCell[agentKey][i].Clone();

                    newAgentInstanceList.Add(agentCopy);
                }

                if (agentInstancesCopy.ContainsKey(agentKey) == false)
                {
                    agentInstancesCopy.Add(agentKey, newAgentInstanceList);
                }
                else
                {
                    agentInstancesCopy[agentKey].AddRange(newAgentInstanceList);
                }
            }

            Dictionary<int, GroundCellClass> groundDictionaryCopy = new Dictionary<int, GroundCellClass>();

            foreach (int groundIndex in GroundCells.Keys)
            {
                GroundCellClass thisGroundCell = GroundCells[groundIndex];
                GroundCellClass thisCopy = thisGroundCell.DuplicateCell();
                groundDictionaryCopy.Add(groundIndex, thisCopy);
            }

            Melvofen_CA_Environment environmentCopy = _Environment.Duplicate();

            List<Melvofen_CA_Program> programsCopyList = new List<Melvofen_CA_Program>();
            foreach (Melvofen_CA_Program _Program in _Programs)
            {
                Melvofen_CA_Program program = _Program.Clone();

                programsCopyList.Add(program);
            }

            Melvofen_CA_Simulation simCopy = new Melvofen_CA_Simulation(groundDictionaryCopy, agentInstancesCopy, environmentCopy,
                programsCopyList, this._Seed, _SimulationDefaults);

            return simCopy;
        }

        public override string ToString()
        {
            return ("Melvofen_CA_Simulation");
        }

        /// <summary>
        /// Variant of DrawAgents that recolours cells with stepped System.Drawing colours through
        /// ApplyVisitColors. It moves agents whose status is Socializing rather than Inactive, with
        /// the same trimming of the visited list b.
        /// </summary>
        [Obsolete]
        internal void DrawAgentsOnMesh(List<Melvofen_CA_AgentInstance> activeAgents, Dictionary<int, GroundCellClass> groundDictionary, Mesh floorMesh, List<System.Drawing.Color> colorRGBColorsList,
            int row, int col)
        {
            for (int i = 0; i < activeAgents.Count; i++)
            {
                Melvofen_CA_AgentInstance activeAgent = activeAgents[i];
                int CurrentLocation = activeAgent._State._CurrentLocation;
                bool isSocializing = activeAgent._State._CurrentStatus == "Socializing";

                activeAgent.RecordFootpath(groundDictionary[CurrentLocation]._Location);
                groundDictionary[CurrentLocation].ApplyVisitColors(colorRGBColorsList, row, col);

                if (!isSocializing)
                    continue;

                groundDictionary[CurrentLocation].Agents.Remove(activeAgent);
                activeAgent._State.b.Add(CurrentLocation);
                int targetCellToSocializeWith =
                    activeAgent.SelectWeightedCell(groundDictionary, _SimulationDefaults);
                bool visitedListIsFull = activeAgent._State.b.Count > ConstantSource.a(45);
                if (visitedListIsFull)
                    activeAgent._State.b.RemoveAt(0);
                groundDictionary[targetCellToSocializeWith].Agents.Add(activeAgent);
                activeAgent._State._CurrentLocation = targetCellToSocializeWith;
            }
        }
    }
}
