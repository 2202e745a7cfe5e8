/*
 * Stores what one agent gathers during a run: counters for its start iteration, active time and
 * socializing, text records of socialization, the agents it met and the points of its footpath.
 * All of these are marked for JSON serialization.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace BellaNex.CustomObjectClasses
{
	/// <summary summary="Melvofen_Network_AgentHistory.cs">
	/// 	Holds the history that an agent collects as it moves inside an environment at every iteration.
	/// </summary>
	public class Melvofen_Network_AgentHistory
	{
		#region Fields
		/// <summary>
		/// All counters start at zero for a new history.
		/// </summary>
		[JsonProperty] internal int _StartIteration = 0;
		[JsonProperty] internal int _ActiveTime = 0;
		[JsonProperty] internal int _SocialInteractions = 0;
		[JsonProperty] internal int _TimeSocializing = 0;

		[JsonProperty] internal List<string> _SocializationData = new List<string>();
		/// <summary>
		/// Holds references to other agent instances, so serializing this list also writes those
		/// agents.
		/// </summary>
		[JsonProperty] internal List<Melvofen_Network_AgentInstance> _PreviouslyInteractedAgents = new List<Melvofen_Network_AgentInstance>();

		[JsonProperty] internal List<Point3d> _Footpath = new List<Point3d>();
		#endregion

		#region Constructor
		public Melvofen_Network_AgentHistory() { }

		#endregion

		#region Update Methods
		internal Melvofen_Network_AgentHistory Duplicate()
		{
			return null;
		}

		public override string ToString()
		{
			return "Network Agent History";
		}
		#endregion
	}
}
