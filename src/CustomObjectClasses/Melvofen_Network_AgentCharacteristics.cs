/*
 * Builds one agent's randomized traits from an agent type. Every value is drawn from a single
 * System.Random seeded from the global seed and the agent's two indices, so the same inputs give
 * the same gate, targets and numbers; only the Guid is new each time. The constructor fixes the
 * order of the draws: gate, target shuffle, sociability, age, personal space, base velocity, then
 * awareness. Reordering those calls changes every later value for a given seed. Duplicate builds a
 * deep copy of the traits and the route.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace BellaNex.CustomObjectClasses
{
	/// <summary summary="Melvofen_Network_AgentCharacteristics">
	/// 	Holds the characteristics of an agent, generated from its agent type and a reproducible seed.
	/// </summary>
	public class Melvofen_Network_AgentCharacteristics
	{
		#region Fields
		[JsonProperty] internal string _AgentType;
        /// <summary>
        /// Holds the two indices passed to the constructor, which also feed the seed.
        /// </summary>
        [JsonProperty] internal Tuple<int, int> _ID;
        [JsonProperty] internal Guid _Guid;
        
        [JsonProperty] internal Melvofen_Network_Program _Gate;
        [JsonProperty] internal List<Melvofen_Network_Program> _Targets = new List<Melvofen_Network_Program>();
        /// <summary>
        /// Not marked for JSON, so it is neither written nor read, and the constructor leaves it
        /// empty.
        /// </summary>
        internal DataTree<Point3d> _Route = new DataTree<Point3d>();
        [JsonProperty] internal double _Sociability;
		[JsonProperty] internal int _Age;
        [JsonProperty] internal double _PersonalSpace;
        [JsonProperty] internal double _BaseVelocity;
		[JsonProperty] internal double _Awareness;
		/// <summary>
		/// These three are not serialized either, so a deserialized instance has a zero seed and a
		/// null generator.
		/// </summary>
		internal int _Seed;
		internal System.Random _Random_AgentCharacteristics;
		internal int _JourneyLength;
		#endregion
		#region Constructors
		public Melvofen_Network_AgentCharacteristics() {}
		public Melvofen_Network_AgentCharacteristics(Melvofen_Network_AgentType agentType, int globalSeed, int i, int j)
		{
			this._AgentType = agentType._Name;
			this._ID = new Tuple<int, int>(i, j);
			this._Guid = Guid.NewGuid();
			this._JourneyLength = agentType._JourneyLength;
			this._Seed = generateSeed(globalSeed, i, j);
			this._Random_AgentCharacteristics = new System.Random(_Seed);
			this._Gate = generateGate(agentType);
			this._Targets = generateTargets(agentType, this._Gate);
			this._Sociability = generateSociability(agentType);
            this._Age = generateAge(agentType);
			this._PersonalSpace = generatePersonalSpace(agentType);
			this._BaseVelocity = generateBaseVelocity(agentType);
			this._Awareness = generateAwareness(agentType);
		}
		#endregion
		#region Generation Functions

		/// <summary>
		/// Example: globalSeed 5, i 1 and j 2 give (5 + 73) ^ (2 + 123123) = 78 ^ 123125 = 123067.
		/// </summary>
		int generateSeed(int a, int b, int c)
		{
			// This is my seed generation that guarantees the same seed every time.
			return (a + b * 73) ^ (c + 123123);
		} // End of Method

		Melvofen_Network_Program generateGate(Melvofen_Network_AgentType agentType)
		{
			List<Melvofen_Network_Program> picked = agentType._Gates;
			// Needs at least one gate: with an empty list Next(0, 0) returns 0 and the indexing
			// throws.
			var rand = this._Random_AgentCharacteristics.Next(0, agentType._Gates.Count);
			var output = picked[rand];

			return output;
		} // End of Method

		private List<Melvofen_Network_Program> generateTargets(Melvofen_Network_AgentType agentType, Melvofen_Network_Program gate)
		{
			var output = new List<Melvofen_Network_Program>();
			// Shuffling a copy leaves the agent type's own list in its original order for the
			// other agents.
			var pickedTargets = new List<Melvofen_Network_Program>(agentType._Targets);

			pickedTargets.Shuffle(this._Random_AgentCharacteristics);

			// If the gate is among the targets and every target is needed, one target less is picked.
			int journeyLength = (pickedTargets.Contains(gate) && pickedTargets.Count == agentType._JourneyLength) ? agentType._JourneyLength - 1 : agentType._JourneyLength;

			// Example for the length above: 4 targets, a journey length of 4 and the gate among
			// them give 3 picks. Targets at the gate's location are skipped, so the walk can run
			// past the end of the shuffled list. The exception that follows is swallowed, and the
			// shorter list gathered so far is returned.
			try
			{
				int attempt = 0;
				while(output.Count < journeyLength)
				{
					var picked = pickedTargets[attempt];

					// Ignores the targets that are on the same level as the gate, as moving to the gate is done beforehand.
					if (picked._Location != gate._Location) output.Add(picked);
					attempt++;
				}
			}
			catch {}

			return output;
		} // End of Method


		private int generateAge(Melvofen_Network_AgentType agentType)
		{
			// ParameterAt maps the draw in [0, 1) linearly onto the domain, and the floor keeps
			// the integer part: a domain of 20 to 60 and a draw of 0.5 give 40.
			var output = (int)Math.Floor(agentType._SociabilityDefaults._AgeDomain.ParameterAt(this._Random_AgentCharacteristics.NextDouble()));

			return output;
		} // End of Method

		private double generateSociability(Melvofen_Network_AgentType agentType)
		{
			var output = agentType._Sociability.ParameterAt(this._Random_AgentCharacteristics.NextDouble());

			return output;
		}  // End of Method

		private double generateBaseVelocity(Melvofen_Network_AgentType agentType)
		{
			var output = agentType._BehaviorDefaults._BaseVelocityDomain.ParameterAt(this._Random_AgentCharacteristics.NextDouble());

			return output;
		}

		private double generatePersonalSpace(Melvofen_Network_AgentType agentType)
		{
			var output = agentType._SociabilityDefaults._PersonalSpaceDomain.ParameterAt(this._Random_AgentCharacteristics.NextDouble());

			return output;
		}

		private double generateAwareness(Melvofen_Network_AgentType agentType)
		{
			// Rounded to one decimal place, so a value of 0.47 becomes 0.5.
			var output = Math.Round(agentType._BehaviorDefaults._Awareness.ParameterAt(this._Random_AgentCharacteristics.NextDouble()), 1);

			return output;
		} // End of Method
		#endregion
		#region Service
		internal Melvofen_Network_AgentCharacteristics Duplicate()
		{
			// The copy gets a new generator from the stored seed, which restarts the sequence
			// instead of continuing the original's position.
			var output = new Melvofen_Network_AgentCharacteristics()
			{
				_AgentType = this._AgentType,
				_ID = this._ID,
				_Guid = this._Guid,

				_Gate = new Melvofen_Network_Program(this._Gate.Duplicate()),
				_Targets = new List<Melvofen_Network_Program>(),
				_JourneyLength = this._JourneyLength,
				_Route = new DataTree<Point3d>(),
				_Sociability = this._Sociability,
				_Age = this._Age,
				_PersonalSpace = this._PersonalSpace,
				_BaseVelocity = this._BaseVelocity,
                _Seed = this._Seed,
                _Random_AgentCharacteristics = new System.Random(_Seed),
                _Awareness = this._Awareness,
			};

			// Each branch is re-added under the path {i} for its index, so the original path
			// labels are lost: a branch at index 0 with path {3;1} comes back as {0}.
			for (int i = 0; i < this._Route.BranchCount; i++)
			{
				for (int j = 0; j < this._Route.Branch(i).Count; j++)
				{
					output._Route.Add(new Point3d(this._Route.Branch(i)[j]), new GH_Path(i));
				}
			}

			// Each target is duplicated, so the copy does not share target objects with the
			// original.
			foreach (var i in this._Targets)
			{
				output._Targets.Add(i.Duplicate());
			}

			return output;
		} // End of Method

		public override string ToString()
		{
			return "Network Agent Characteristics";
		} // End of Method
		#endregion
	} // End of Service
}
