/*
 * Holds the agents, ground cells, programs and environment of one physics run, and advances them
 * one iteration at a time. CreateANewAgentPerNode releases waiting agents into a working list.
 * CreateBrutePointCloudCollider marks finished agents, drops them from that list and builds a
 * collider over them. UpdateAgentsTargets advances each agent's target. UpdateAgentTrajectory then
 * uses the collider to move agents and records their velocities on nearby ground cells.
 * DuplicateSimulation copies the agents, cells, programs and environment for another run, while
 * sharing the path network and defaults.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using BellaNex.DefaultParameters;
using System.Threading.Tasks;
using System.Linq;
using BellaNex.Templates;
using BellaNex.Utilities;
using Eto.Drawing;

namespace BellaNex.CustomObjectClasses {
  public class Melvofen_Physics_Simulation {
    /// <summary>
    /// Leaves the environment, programs, ground cells, path network and defaults null, so methods
    /// that read _SimulationDefaults or _GroundDictionary need an instance from the full
    /// constructor.
    /// </summary>
    public Melvofen_Physics_Simulation() {
      _AgentInstancesList = new List<Melvofen_Physics_AgentInstance>();
      isOptimizeAgentsNeigh = false;
      _Category = Melvofen_ComponentTemplate.ComponentCategory.Simulation;
      these_Points = new SpatialPointCloud();
    }

    public Melvofen_Physics_Simulation(Melvofen_PathNetwork pathNetwork, Dictionary<int, Mirivel_Physics_GroundCell> groundDictionary,
      Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances, Melvofen_Physics_Environment environment,
      List<Melvofen_Physics_Program> programs, int seed, Melvofen_Physics_SimulationDefaults defaults) {
      _AgentInstancesList = new List<Melvofen_Physics_AgentInstance>();
      isOptimizeAgentsNeigh = true;
      _Category = Melvofen_ComponentTemplate.ComponentCategory.Simulation;

      // Flattens every start node's agents into one list in dictionary enumeration order; the same
      // instances stay referenced from _AgentInstances.
      foreach (var key in agentInstances.Keys) {
        _AgentInstancesList.AddRange(agentInstances[key]);
      }

      _Environment = environment;
      _GroundDictionary = groundDictionary;
      _AgentInstances = agentInstances;
      _Programs = programs;
      _PathNetwork = pathNetwork;
      _SimulationDefaults = defaults;
      _Seed = seed;
      // The cloud holds cell locations in the order of _GroundDictionary.Values.
      // UpdateAgentTrajectory uses the indices it returns as dictionary keys, so each key needs to
      // equal its cell's position in that order.
      these_Points = new SpatialPointCloud(_GroundDictionary.Values.Select(cell => cell._Location).ToList());
    }
    internal List<Melvofen_Physics_AgentInstance> _AgentInstancesList;
    internal List<Melvofen_Physics_Program> _Programs;
    internal Melvofen_Physics_Environment _Environment;
    internal int _Seed;
    internal Melvofen_Physics_SimulationDefaults _SimulationDefaults;
    internal Melvofen_PathNetwork _PathNetwork;
    /// <summary>
    /// False from the parameterless constructor and true from the full one.
    /// </summary>
    internal bool isOptimizeAgentsNeigh;
    internal Melvofen_ComponentTemplate.ComponentCategory _Category;
    internal Dictionary<int, Mirivel_Physics_GroundCell> _GroundDictionary;
    internal SpatialPointCloud these_Points;
    /// <summary>
    /// Agents grouped by start node location; DuplicateSimulation copies these groups one list at a
    /// time.
    /// </summary>
    internal Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> _AgentInstances;

    /// <summary>
    /// Builds a fresh collider for this iteration and, as a side effect, prunes the working list it
    /// is given.
    /// </summary>
    internal BrutePointCloudCollider<Melvofen_Physics_AgentInstance> CreateBrutePointCloudCollider(List<Melvofen_Physics_AgentInstance> pointsCollection) {
      BrutePointCloudCollider<Melvofen_Physics_AgentInstance> pointCloud = new BrutePointCloudCollider<Melvofen_Physics_AgentInstance>(_SimulationDefaults.TargetTolerance);
      pointCloud.Clear();

      // Walks backwards so RemoveAt(i) only shifts entries that were already visited.
      for (int i = pointsCollection.Count - 1; i >= 0; i--) {
        Melvofen_Physics_AgentInstance agentInstance = pointsCollection[i];

        // An agent counts as finished when it is in its destination or when _ExitIteration is zero
        // or above; only agents with a negative _ExitIteration can still be active.
        if (agentInstance.IsInDestination(_SimulationDefaults._TargetTolerance) ||
            !(agentInstance._ExitIteration < 0)) {
          agentInstance._State._CurrentStatus = "Vulnerable";
          pointsCollection.RemoveAt(i);
        } else {
          agentInstance._History._ActiveTime += 1;
        }

        // Every visited agent is added to the collider, including one just removed from the
        // working list.
        pointCloud.AddPoint(agentInstance);
      }
      return pointCloud;
    }

    internal void UpdateAgentsTargets(List<Melvofen_Physics_AgentInstance> pointsCollection) {
      // Each parallel iteration reads and writes only the agent at its own index, so the list
      // needs distinct instances. A reached agent takes the head of _TargetLocations as its next
      // target and drops it from the queue, so the queue needs an entry at that point.
      Parallel.For(0, pointsCollection.Count, i => {
        Melvofen_Physics_AgentInstance agentInstance = pointsCollection[i];
        if (!agentInstance.IsTargetReached(_SimulationDefaults._TargetTolerance)) {
          return;
        }
        agentInstance._State._NextTargetLocation = pointsCollection[i]._Characteristics._TargetLocations[0];
        agentInstance._Characteristics._TargetLocations.RemoveAt(0);
      });
    }

    /// <summary>
    /// Both out lists are built locally and assigned at the end. Agents whose status is
    /// "Vulnerable" are moved and their new location goes to the first list; every other agent's
    /// unchanged location goes to the second.
    /// </summary>
    internal void UpdateAgentTrajectory(List<Melvofen_Physics_AgentInstance> pointsCollection, BrutePointCloudCollider<Melvofen_Physics_AgentInstance> pointCloud, bool visibilityRadiusState, bool pedestrianUpdateCanvas,
      List<Color> pedestrianUpdateCanvas_InfluenceUpdateColors, int influenceUpdateInterval, int influenceRadius,
      out List<Point3d> agentsInDestination, out List<Point3d> agentsNotInDestination) {

      var ags_InDestination = new List<Point3d>();
      var ags_NotInDestination = new List<Point3d>();

      for (int i = 0; i < pointsCollection.Count; i++) {
        Melvofen_Physics_AgentInstance agentInstance = pointsCollection[i];
        agentInstance.ResetCurrentNeighborhood();
        if (visibilityRadiusState) {
          // Finds the ground cells within the agent's personal space around its current location.
          these_Points.FindNaighborsPoints(
              agentInstance._State._CurrentLocation, 
              agentInstance._Characteristics._PersonalSpace, 
              out List<int> indexList);
          bool neigh_not_empty = indexList.Count > 0;
          if (neigh_not_empty) {
            foreach (int i_index in indexList) {
              this._GroundDictionary[i_index].AgentsVelocity.Add(agentInstance._State._CurrentVelocity);

              // Maps distance linearly from 0..personal space onto 1..0. For example, with a
              // personal space of 2, a cell 0.5 away gets 0.75, and a cell at the edge gets 0.
              double easingValue = EasingMapper.Map(
                agentInstance._State._CurrentLocation.DistanceTo(_GroundDictionary[i_index]._Location),
                0, agentInstance._Characteristics._PersonalSpace, 1, 0, EasingMapper.Linear
              );
              _GroundDictionary[i_index].UpdateAgentsColorBasedAgentsAverageVelocity(
                pedestrianUpdateCanvas,
                pedestrianUpdateCanvas_InfluenceUpdateColors,
                influenceUpdateInterval,
                influenceRadius,
                easingValue
              );
            }
          }
        }
        if (agentInstance._State._CurrentStatus == "Vulnerable") {
          // Stores the location before the step, so the previous and current locations describe
          // this iteration's move.
          agentInstance._State._PreviousLocation = new Point3d(agentInstance._State._CurrentLocation);
          // EnvironmentBehave returns a displacement that is added to the location; the result is
          // then passed to EncapsulateCurrentLocation.
          agentInstance._State._CurrentLocation += agentInstance.EnvironmentBehave(pointCloud, _Environment, _Programs, _SimulationDefaults);
          agentInstance.EncapsulateCurrentLocation();
          ags_InDestination.Add(agentInstance._State._CurrentLocation);
        } else {
          ags_NotInDestination.Add(agentInstance._State._CurrentLocation);
        }
      }
      agentsInDestination = ags_InDestination;
      agentsNotInDestination = ags_NotInDestination;
    }
    /// <summary>
    /// A node whose list still holds unreleased agents sets _IsAgentCreated even in iterations that
    /// release nothing; the flag stays false only once every node's list is used up.
    /// </summary>
    internal void CreateANewAgentPerNode(Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances, List<Melvofen_Physics_AgentInstance> agentInstancesList, List<Melvofen_Physics_AgentInstance> pointsCollection, int iterationCounter, out bool _IsAgentCreated) {
      _IsAgentCreated = false;
      foreach (var startNode in agentInstances.Keys) {
          // Integer division picks which agent is due. With a delay of 3 and two agents at a node,
          // iteration 0 releases agent 0 and iteration 3 releases agent 1. Iterations 0 to 5
          // report true, and from 6 on, 6/3=2 is not below 2. A delay of zero throws
          // DivideByZeroException.
          Boolean isNewAgentToCreate = (iterationCounter / _SimulationDefaults._NewAgentsDelayTime) < agentInstances[startNode].Count;
          if (isNewAgentToCreate) {
            _IsAgentCreated = true;
          if ((iterationCounter % _SimulationDefaults._NewAgentsDelayTime) == 0) {
            Melvofen_Physics_AgentInstance startAgent = agentInstances[startNode][iterationCounter / _SimulationDefaults._NewAgentsDelayTime];

            startAgent._History._StartIteration = iterationCounter;

            // Pads the history with one placeholder per elapsed iteration, so an agent released
            // late still has entries aligned with iteration numbers.
            if (iterationCounter > 0) {
              startAgent._History._SocializationData.AddRange(Enumerable.Repeat("Indiferent", iterationCounter));
              startAgent._History._Footpath.AddRange(Enumerable.Repeat(Point3d.Unset, iterationCounter));
            }
            // The agent joins both the full list and the working list before its location is
            // encapsulated.
            agentInstancesList.Add(startAgent);
            pointsCollection.Add(startAgent);
            startAgent.EncapsulateCurrentLocation();
          }
        }
      }
    }
    /// <summary>
    /// Copies agents, ground cells and programs one by one through their own duplicate methods.
    /// </summary>
    internal Melvofen_Physics_Simulation DuplicateSimulation() {
      Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentInstances = new();
      foreach (var entry in _AgentInstances) {
        var location = entry.Key;
        var startAgents = entry.Value;
        var startCopiedAgents = new List<Melvofen_Physics_AgentInstance>(startAgents.Count);
        for (int z = 0; z < startAgents.Count; z++) {
          Melvofen_Physics_AgentInstance copiedAgentsInstance = startAgents[z].DuplicateAgentInstance();
          startCopiedAgents.Add(copiedAgentsInstance);
        }
        if ((agentInstances.ContainsKey(location)) == false) {
          agentInstances.Add(location, startCopiedAgents);
        } else {
          agentInstances[location].AddRange(startCopiedAgents);
        }
      }

      Dictionary<int, Mirivel_Physics_GroundCell> newGroundCells = new ();
      foreach (var key in this._GroundDictionary.Keys) {
        var currentCell = this._GroundDictionary[key];
        var newCell = currentCell.DuplicateCell();
        newGroundCells.Add(key, newCell);
      }

      List<Melvofen_Physics_Program> copiedProgramList = new List<Melvofen_Physics_Program>();
      for (int i = 0; i < _Programs.Count; i++) {
        var _program = _Programs[i];
        var copiedProgram = _program.DuplicateProgramme();
        copiedProgramList.Add(copiedProgram);
      }

      // The environment is duplicated with the copied programs, so it refers to the new programs
      // and not to this simulation's.
      Melvofen_Physics_Environment _copiedEnvironment = _Environment.DuplicateEnvironment(copiedProgramList);

      // The path network and defaults are passed by reference and stay shared. The full
      // constructor rebuilds the flat agent list and the point cloud from the copies.
      Melvofen_Physics_Simulation newSimulation = new Melvofen_Physics_Simulation(
        this._PathNetwork,
        newGroundCells,
        agentInstances, //copia agente
        _copiedEnvironment,
        copiedProgramList,
        this._Seed,
        this._SimulationDefaults
      );

      return newSimulation;
    }
    public override string ToString() {
      return "MelvofenSimulation";
    }
    /// <summary>
    /// Moves "Vulnerable" agents like UpdateAgentTrajectory, but does not reset neighborhoods,
    /// touch ground cells or store _PreviousLocation.
    /// </summary>
    [Obsolete]
    internal void MoveAgents(List<Melvofen_Physics_AgentInstance> pointsCollection, BrutePointCloudCollider<Melvofen_Physics_AgentInstance> pointCloud,
      out List<Point3d> agentsInDestination, out List<Point3d> agentsNotInDestination) {

      var ags_InDestination = new List<Point3d>();
      var ags_NotInDestination = new List<Point3d>();

      for (int i = 0; i < pointsCollection.Count; i++) {
        Melvofen_Physics_AgentInstance agentInstance = pointsCollection[i];
        bool isActive = agentInstance._State._CurrentStatus == "Vulnerable";
        if (isActive) {
          agentInstance._State._CurrentLocation += agentInstance.EnvironmentBehave(pointCloud, _Environment, _Programs, _SimulationDefaults);
          agentInstance.EncapsulateCurrentLocation();
          ags_InDestination.Add(agentInstance._State._CurrentLocation);
        } else {
          ags_NotInDestination.Add(agentInstance._State._CurrentLocation);
        }
      }
      agentsInDestination = ags_InDestination;
      agentsNotInDestination = ags_NotInDestination;
    }
  }
}
