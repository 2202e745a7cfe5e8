/*
 * Runs the stepping of a cellular-automaton agent simulation on a dictionary of ground cells keyed
 * by integer ID, where each cell holds a list of the agents standing on it. The full constructor
 * takes the cell map, agents grouped by cell, environment, programs, seed and defaults, and
 * flattens the agent groups into one list. Per iteration, callers can release queued agents on a
 * delay schedule, split agents into stepping and retiring sets, drop reached targets, and move
 * each active agent to its next cell while drawing its visit. Every move keeps the agent's
 * _CurrentLocation and the cells' Agents lists in step, and Clone deep-copies agents, cells,
 * environment and programs into a new simulation.
 */
using Eto.Drawing;
using BellaNex.Defaults.CA;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;

using BellaNex.Domain.Common;

namespace BellaNex.Domain.CA
{
	public class Melvofen_CA_Simulation
	{
		[FieldKey(PersistMode2.Default2)] internal List<Melvofen_CA_AgentInstance> _AgentInstancesList;
		[FieldKey(PersistMode2.Default2)] internal List<Melvofen_CA_Program> _Programs;
		[FieldKey(PersistMode2.Default2)] internal Melvofen_CA_Environment _Environment;

		[FieldKey(PersistMode2.Default2)] internal int _Seed;
		[FieldKey(PersistMode2.Default2)] internal Melvofen_CA_SimulationDefaults _SimulationDefaults;

		/// <summary>
		/// Only the full constructor sets this true, so false marks an instance built empty.
		/// </summary>
		internal bool IsEnabled;

		internal Dictionary<int, GroundCellClass> GroundCells;
		internal Dictionary<int, List<Melvofen_CA_AgentInstance>> AgentsByCell;


		/// <summary>
		/// Leaves GroundCells, AgentsByCell, _Environment and _Programs null, so RenderAgents and
		/// Clone need an instance from the full constructor.
		/// </summary>
		public Melvofen_CA_Simulation()
		{
			_AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
			IsEnabled = false;
		}

		public Melvofen_CA_Simulation(Dictionary<int, GroundCellClass> groundDictionary,
			Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances,
			Melvofen_CA_Environment environment,
			List<Melvofen_CA_Program> programs,
			int seed,
			Melvofen_CA_SimulationDefaults defaults)
		{
			_AgentInstancesList = new List<Melvofen_CA_AgentInstance>();
			IsEnabled = true;

			_SimulationDefaults = defaults;

			// The passed dictionaries are stored by reference, so agents later moved between cells
			// change the caller's collections too.
			GroundCells = groundDictionary;
			AgentsByCell = agentInstances;

			_Environment = environment;
			_Programs = programs;

			_Seed = seed;

			// The flat list is filled in dictionary key order; every group is appended whole, so
			// an agent listed under two keys appears twice.
			foreach (var intValue in agentInstances.Keys)
            {
				_AgentInstancesList.AddRange(agentInstances[intValue]);
            }
		}

		//BUSINESS LOGIC

		internal void CollectArrivedAgents(
			List<Melvofen_CA_AgentInstance> agentInstances,
			Dictionary<int, GroundCellClass> groundCellDictionary,
			out List<Melvofen_CA_AgentInstance> agentSteppingCollection,
			out List<Melvofen_CA_AgentInstance> agentToRetireCollection)
        {
			List<Melvofen_CA_AgentInstance> agentSteppingList = new List<Melvofen_CA_AgentInstance>();
            
            List<Melvofen_CA_AgentInstance> agentRetiringList = new List<Melvofen_CA_AgentInstance>();

            for (int i = 0; i < agentInstances.Count; i++)
			{
				// Status is not checked here, so an agent with no targets is never retired by this
				// method and keeps stepping.
				var agentI = agentInstances[i];

				//An agent standing on its last target is retired
				if (agentI._Characteristics._Targets.Count > 0 && agentI._State._CurrentLocation == agentI._Characteristics._Targets.Last().Index)
				{
					// Retiring takes the agent off its cell, so it is not drawn or counted there
					// in later steps.
					groundCellDictionary[agentI._State._CurrentLocation].Agents.Remove(agentI);
					agentI._State._CurrentStatus = AgentStatus.Retired;

					agentRetiringList.Add(agentI);
					continue;
				}
				else
				{
					// Active time grows by one for every call in which the agent is not retired.
					agentI._History._ActiveTime++;
					agentSteppingList.Add(agentI);
				}
			}			
			agentSteppingCollection = agentSteppingList;
			agentToRetireCollection = agentRetiringList;
		}

		internal void AdvanceReachedTargets(List<Melvofen_CA_AgentInstance> agentInstances)
        {
			//Loops through the agents to check if the CurrentLocation == target[0]
			//if so, removes it from the target list
			for (int i = 0; i < agentInstances.Count; i++)
			{
				var agentI = agentInstances[i];

				// Only the front target is compared, so at most one target is removed per agent
				// per call, even if later targets share the same cell.
				if (agentI._Characteristics._Targets.Count <= 0 || agentI._State._CurrentLocation != agentI._Characteristics._Targets[0].Index)
				{
					continue;
				}
				else
				{
					agentI._Characteristics._Targets.RemoveAt(0);
				}
			}
        }

		internal void RenderAgents(List<Melvofen_CA_AgentInstance> agentInstances, bool showParticles, List<Eto.Drawing.Color> agentParticleColours, int particleRadius, int particleOpacity)
		{
			// The ARGB array is built once per call, and the colour dictionary starts empty on
			// each call and is shared by every ApplyVisit in this pass.
			int[] ParticleColoursArgbArray = GetArgbArray(agentParticleColours);
			Dictionary<int, System.Drawing.Color> particleColoursDictionary = new Dictionary<int, System.Drawing.Color>();

			for (int i = 0; i < agentInstances.Count; i++)
			{
				var agentI = agentInstances[i];

				// Queued or retired agents are skipped, so only agents already released and not
				// retired are drawn or moved.
				if (agentI._State._CurrentStatus != AgentStatus.Active)
				{
					continue;
				}

				//Checks the agent's current building block
				int currentLocationID = agentI._State._CurrentLocation;
				// Reads the GroundCells field, not a parameter, so the agent's location must be a
				// key of the map given to the constructor.
				GroundCellClass currentLocationGCC = GroundCells[currentLocationID];

				// The footpath point is recorded at the cell the agent stands on before it moves.
				agentI.RecordFootpath(currentLocationGCC._Location);

				//Draw Agent
				currentLocationGCC.ApplyVisit(showParticles,
					ParticleColoursArgbArray,
					particleColoursDictionary,
					particleRadius,
					particleOpacity,
					ConstantSource.d(8),
					Melvofen_ComponentTemplate.Choice.Fourth);

				//advance to next location
				int targetLocationID = agentI.ChooseNextLocation(GroundCells, _SimulationDefaults);

				//Remove and Add the Agents to the Building blocks
				currentLocationGCC.Agents.Remove(agentI);

				// VisitedGates works as a sliding window: the cell just left is appended, and once
				// the list exceeds the limit the oldest entry is dropped.
				List<int> visitedLocations = agentI._State.VisitedGates;
				visitedLocations.Add(currentLocationID);
				if (visitedLocations.Count > ConstantSource.a(45))
				{
					visitedLocations.RemoveAt(0);
				}

				// The agent is added to the target cell and its location updated only after it has
				// left the old cell, keeping each agent listed on exactly the cell in
				// _CurrentLocation.
				GroundCells[targetLocationID].Agents.Add(agentI);
				agentI._State._CurrentLocation = targetLocationID;
			}
		}

        //Helper method for RenderAgents()
        private static int[] GetArgbArray(List<Eto.Drawing.Color> agentParticleColours)
        {
			// A null or empty colour list gives an empty array rather than an error.
			if(agentParticleColours == null || agentParticleColours.Count == 0)
            {
				return Array.Empty<int>();
            }

			int[] ParticleColoursArgbArray = new int[agentParticleColours.Count];

			for (int i = 0; i < agentParticleColours.Count; i++)
            {
				// Each Eto colour is converted to a System.Drawing colour and packed into one ARGB
				// int.
				ParticleColoursArgbArray[i] = AppTheme.ToSystemColor(agentParticleColours[i]).ToArgb();
            }
			return ParticleColoursArgbArray;
        }

		internal void ReleaseDelayedAgents(
			Dictionary<int, List<Melvofen_CA_AgentInstance>> agentToSpawnCollection,
			List<Melvofen_CA_AgentInstance> agentInstances,
			List<Melvofen_CA_AgentInstance> agentSpawnedInThisIteration,
			Dictionary<int, GroundCellClass> groundCellDictionary,
			int iteration,
			out bool hasAgentsToSpawn)
        {
			hasAgentsToSpawn = false;

			// Each key is a spawn cell whose list is the queue of agents waiting there, and every
			// list needs at least one agent because the delay is read from its first element.
			foreach (int agentToSpawnGroundCellID in agentToSpawnCollection.Keys)
			{
				// The whole queue uses the first agent's gate delay; a delay of zero or less means
				// the cell never releases agents.
				int spawnRatio = agentToSpawnCollection[agentToSpawnGroundCellID][0]._Characteristics._Gate._AttributesDefaults._NewAgentsDelayTime;

				if (spawnRatio <= 0)
				{
					continue;
				}

				// Queue index is iteration / delay; with delay 3 and four agents, agents go out at
				// iterations 0, 3, 6 and 9, and from iteration 12 the index 4 is past the end, so
				// the cell is skipped.
				if(iteration / spawnRatio >= agentToSpawnCollection[agentToSpawnGroundCellID].Count)
				{
					continue;
				}

				// Set even on iterations that are not multiples of the delay, so the flag means
				// some cell still has agents to release, not that one was released now.
				hasAgentsToSpawn = true;

				if (iteration % spawnRatio == 0)
				{
					var agentToAdd = agentToSpawnCollection[agentToSpawnGroundCellID][iteration / spawnRatio];

					agentToAdd._History._StartIteration = iteration;
					
					// An agent released at iteration 6 gets six blank socialization strings and
					// six Point3d.Unset footpath points.
					if (iteration > 0)
					{
						//Pad the history collections of agents released after the first iteration
						//so that all agents have the same history length

						//Socialization data and Footpath
						agentToAdd._History._SocializationData.AddRange(
							Enumerable.Repeat("", iteration)
							);
						agentToAdd._History._Footpath.AddRange(
							Enumerable.Repeat<Point3d>(Point3d.Unset, iteration)
							);
					}
					agentInstances.Add(agentToAdd);
					agentSpawnedInThisIteration.Add(agentToAdd);

					// The agent starts on its spawn cell, which must be a key of the given cell
					// map.
					groundCellDictionary[agentToSpawnGroundCellID].Agents.Add(agentToAdd);
				}
			}
		}

		internal Melvofen_CA_Simulation Clone()
		{
			Dictionary<int, List<Melvofen_CA_AgentInstance>> clonedAgentDictionary = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
			Dictionary<int, GroundCellClass> clonedGroundCellDictionary;
			Melvofen_CA_Environment clonedMelvofenCAEnvironment;

			List<Melvofen_CA_Program> clonedMelvofenCAProgramList = new List<Melvofen_CA_Program>();			

			// Each agent is copied through its own Clone, so the new simulation does not share
			// agent objects with this one.
			foreach (KeyValuePair<int, List<Melvofen_CA_AgentInstance>> keyValuePair in AgentsByCell)
			{
				int nodeID = keyValuePair.Key;
				List<Melvofen_CA_AgentInstance> clonedAgentCollection = keyValuePair.Value;

				List<Melvofen_CA_AgentInstance> clonedCollection = new List<Melvofen_CA_AgentInstance>(clonedAgentCollection.Count);

				for (int j = 0; j < clonedAgentCollection.Count; j++)
				{
					Melvofen_CA_AgentInstance clonedAgent = clonedAgentCollection[j].Clone();
					clonedCollection.Add(clonedAgent);
				}

				if (!clonedAgentDictionary.ContainsKey(nodeID))
				{
					clonedAgentDictionary.Add(nodeID, clonedCollection);
				}
				else
				{
					clonedAgentDictionary[nodeID].AddRange(clonedCollection);
				}
			}

			//Create ground cell dictionary
			clonedGroundCellDictionary = new Dictionary<int, GroundCellClass>();
			// Cells are copied with Duplicate under the same IDs, so location IDs held by agents
			// still resolve in the copy.
			foreach (int id in GroundCells.Keys)
			{
				GroundCellClass gcClass = GroundCells[id];
				GroundCellClass clonedGcClass = gcClass.Duplicate();
				clonedGroundCellDictionary.Add(id, clonedGcClass);
			}

			//Create Environment
			clonedMelvofenCAEnvironment = _Environment.Clone();

			//Program
			foreach (var program in _Programs)
			{
				Melvofen_CA_Program clonedProgram = program.Clone();
				clonedMelvofenCAProgramList.Add(clonedProgram);
			}
            
            // Seed and defaults are passed as they are, so the copy shares the same defaults
            // object.
            Melvofen_CA_Simulation clonedSimulation = new Melvofen_CA_Simulation(
				clonedGroundCellDictionary,
				clonedAgentDictionary,
				clonedMelvofenCAEnvironment,
				clonedMelvofenCAProgramList,
				this._Seed,
				this._SimulationDefaults);
            
            return clonedSimulation;
		}

		public override string ToString()
        {
			return $"CA_Simulation_{_Seed}";
        }

		[Obsolete]
		internal void MoveAgentsToCells(List<Melvofen_CA_AgentInstance> agentInstances,
		Dictionary<int, GroundCellClass> groundCellDictionary,
		Rhino.Geometry.Mesh particleRepresentationDummyMesh,
		List<System.Drawing.Color> agentParticleColours,
		int particleRadius,
		int particleOpacity)
        {
			// Follows the same step as RenderAgents, but reads the cell map from its parameter and
			// draws with ApplyColorRange from System.Drawing colours.
			for (int i = 0;i < agentInstances.Count; i++)
            {
				var agentI = agentInstances[i];

				if (agentI._State._CurrentStatus != AgentStatus.Active)
				{
					continue;
				}

				//Checks the agent's current building block
				int locationID = agentI._State._CurrentLocation;
				GroundCellClass currentLocationGCC = groundCellDictionary[locationID];
				agentI.RecordFootpath(currentLocationGCC._Location);

				//Draw Agent
				groundCellDictionary[locationID].ApplyColorRange(agentParticleColours,
					particleRadius,
					particleOpacity);

				//advance to next location
				int targetLocationID = agentI.ChooseNextLocation(groundCellDictionary, _SimulationDefaults);

				groundCellDictionary[locationID].Agents.Remove(agentI);

				agentI._State.VisitedGates.Add(locationID);
				if (agentI._State.VisitedGates.Count > ConstantSource.a(45))
				{
					agentI._State.VisitedGates.RemoveAt(0);
				}

				groundCellDictionary[targetLocationID].Agents.Add(agentI);
				agentI._State._CurrentLocation = targetLocationID;
			}
        }
    }
}
