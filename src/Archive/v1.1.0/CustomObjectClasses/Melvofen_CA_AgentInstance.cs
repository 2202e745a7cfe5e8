/*
 * Models one agent in a cell-based simulation. The constructor derives the characteristics from
 * the agent type, ground mesh, seed and indices, then places the starting state at the
 * characteristics' gate cell. SelectWeightedCell picks the next cell from the current cell's
 * neighbours, using distances, a bias on the waypoint nearest the first target, a reach factor and
 * dice rolls. TryInteract scans a neighbourhood, and on the first match ResolveInteraction updates
 * both agents' state and history. RecordFootpath logs position and status into the history, and
 * Clone copies characteristics and state but starts with an empty history.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino.Geometry;

using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Utilities;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Instance class representing an Agent, storing their information and tracking behavior.
    /// </summary>
    public partial class Melvofen_CA_AgentInstance {
        /// <summary>
        /// Characteristics, state and history are kept as separate objects, so Clone can copy the
        /// first two and leave the history empty; the initializers give a parameterless instance
        /// non-null parts.
        /// </summary>
        [Persist(PersistTarget.Default)] internal Melvofen_CA_AgentCharacteristics _Characteristics = new Melvofen_CA_AgentCharacteristics();
        [Persist(PersistTarget.Default)] internal Melvofen_CA_AgentState _State = new Melvofen_CA_AgentState();
        [Persist(PersistTarget.Default)] internal Melvofen_CA_AgentHistory _History = new Melvofen_CA_AgentHistory();

        public Melvofen_CA_AgentInstance() { }

        public Melvofen_CA_AgentInstance(Melvofen_CA_AgentType agentType, Mesh groundMesh, int globalSeed, int i, int j) {
            this._Characteristics = new Melvofen_CA_AgentCharacteristics(agentType, groundMesh, globalSeed, i, j);
            // The state is built after the characteristics because its starting cell and first
            // visited gate come from the characteristics' gate.
            this._State = new Melvofen_CA_AgentState(this._Characteristics._Gate._CellIndex);
        } 

        /* Agent Methods */

        internal int SelectWeightedCell(Dictionary<int, GroundCellClass> _CellDataDict, Melvofen_CA_SimulationDefaults simulationDefaults) {

            // The agent's own random source drives the shuffle and every roll below, so all of its
            // choices draw on one sequence.
            var random = this._Characteristics.Random;
            int currentTarget = this._State._CurrentLocation;

            // Candidates are the keys of the current cell's neighbour map; a current location
            // missing from the dictionary throws KeyNotFoundException.
            List<int> possibleTargets = new List<int>(_CellDataDict[currentTarget].NeighbourMap.Keys);

            // GetPossibleTargetDistances fills the two out values, and they become the two range
            // bounds passed to NormalizeClamped for every candidate distance.
            double cellDistanceLimit, agentDistancePreference, distanceToTarget, distanceChanceLocal;

            // Shuffle the possible targets
            CurveOperations.Shuffle(possibleTargets, random);

            // Store distances
            Dictionary<int, double> targetChances = this.GetPossibleTargetDistances(_CellDataDict, possibleTargets, simulationDefaults, out cellDistanceLimit, out agentDistancePreference);

            // Weight the waypoint closest to the agent's target
            this.UpdateWaypointList(_CellDataDict, targetChances, possibleTargets, simulationDefaults);

            // Define reach depending upon Age, Mass, and Height
            double reach = CurveMath2.ProductCurve(this._Characteristics._Age, this._Characteristics._Mass, this._Characteristics._Height,
                simulationDefaults._AgeInfluence, simulationDefaults._MassInfluence, simulationDefaults._HeightInfluence);

            // Calculate Chances based on distance
            for (int i = 0; i < targetChances.Keys.Count; i++) {

                // Each key is fetched by index with ElementAt, so its value can be overwritten
                // without an open enumerator on the dictionary. Each value ends as the clamped
                // normalized distance times reach: for example, 0.5 times a reach of 0.8 gives
                // 0.4.
                int key = targetChances.Keys.ElementAt(i);
                distanceToTarget = targetChances[key];

                // Normalize the value within the distance range
                distanceChanceLocal = CurveOperations.NormalizeClamped(distanceToTarget, agentDistancePreference, cellDistanceLimit);

                // Modify according to reach
                targetChances[key] = distanceChanceLocal * reach;
            }

            // Pick a target
            foreach (var waypoint in targetChances.Keys) {

                // Roll Dice for each target
                double dice = random.NextDouble();

                // Each candidate gets its own roll, and the first success returns at once, so keys
                // earlier in the dictionary's order get more chances. NextDouble lies in [0, 1),
                // so a chance of 1 or more always succeeds and one of 0 or less never does.
                if (dice < targetChances[waypoint]) {
                    return waypoint; // Exit function as soon as a target is found
                }
            }

            // When every roll fails, or the neighbour map was empty, the agent stays on its
            // current cell.
            return this._State._CurrentLocation; // Or return current location as last case
        }

        internal bool TryInteract(List<Melvofen_CA_AgentInstance> neighborhood, Melvofen_CA_Environment neighborhoodData, Melvofen_CA_SimulationDefaults simulationDefaults) {

            var thisID = this._Characteristics._ID;
            var thisAge = this._Characteristics._Age;
            var sociability = this._Characteristics._Sociability;

            // Chance of social affinity in the current environment
            var affinityChance = CurveMath2.EvaluateCurve(neighborhoodData._Sociability,
                neighborhoodData._MilieuDefaults._TimeOfDay, neighborhoodData._MilieuDefaults._Month,
                neighborhoodData._NoiseLevel, simulationDefaults._TimeMonthInfluence);

            double currentSociability;

            for (int i = 0; i < neighborhood.Count; i++) {
                // Skip if item is self
                var currentAgent = neighborhood[i];
                // Agents are matched by ID, not by reference, so any entry carrying this agent's
                // ID is skipped.
                if (currentAgent._Characteristics._ID == thisID) {
                    continue;
                }

                // Skip if desired interaction history
                if (this._History._PreviouslyInteractedAgents.Contains(currentAgent)) {
                    // ResolveInteraction adds each partner to both histories, so a pair that has
                    // met is not matched again from either side.
                    continue;
                }

                // Skip if outside an Age Range determined by Agent Age and Age Influence defined in Simulation Parameters
                var ageDifference = Math.Abs(thisAge - currentAgent._Characteristics._Age);
                var ageLimit = simulationDefaults._AgeInfluence;
                // The allowed age gap comes only from the simulation's age influence, mapped by
                // EasingMapper.Map with the bounds 0, 72, 1 and 0.3, and not from this agent's
                // age; a larger gap skips the neighbour.
                if (ageDifference > EasingMapper.Map(ageLimit, 0, 72, 1, 0.3, EasingMapper.Linear)) {
                    continue;
                }

                // Determine absolute difference between Agent Sociability and the other Agent's Sociability
                currentSociability = CurveMath2.Identity(sociability);
                var currentSociabilityRelativeLvl = currentAgent._Characteristics._Sociability;
                var socialityDiff = Math.Abs(currentSociability - currentSociabilityRelativeLvl);
                // Only neighbours within the sociability tolerance get a roll against the
                // environment's affinity chance. The first success resolves the interaction and
                // ends the scan, so at most one interaction starts per call.
                if (socialityDiff < simulationDefaults._SociabilityTolerance) {
                    var diceChance = this._Characteristics.Random.NextDouble();
                    if (diceChance < affinityChance) {
                        ResolveInteraction(currentAgent, simulationDefaults);
                        return true;
                    }
                }
            }
            // False means that no neighbour passed every filter and roll, and that no agent's
            // state was changed.
            return false; // Or return false as last case
        }

        /* * * * * * */
        internal Melvofen_CA_AgentInstance Clone() {

            // Get characteristics of current agent
            var characteristics = this._Characteristics.Clone();
            // The copy keeps the empty history from the field initializer, so the footpath,
            // interaction partners and counts are not carried over.
            var state = this._State.Clone();

            // Return instance as copy of current agent
            return new Melvofen_CA_AgentInstance() {
                _Characteristics = characteristics,
                _State = state
            };
        }

        internal void RecordFootpath(Point3d newMovement)
        {
            // Each call adds one entry to both lists, so the position and the status at the same
            // index describe the same recorded step.
            this._History._Footpath.Add(newMovement);
            this._History._SocializationData.Add(this._State._CurrentStatus);
        }

        public override string ToString() {
            return "Melvofen_CA_AgentInstance";
        }

        /* Aux methods */

        private void UpdateWaypointList(Dictionary<int, GroundCellClass> totalData, Dictionary<int, double> targetChances, List<int> waypointList, Melvofen_CA_SimulationDefaults simulationDefaults)  {
            Point3d targetLocation, cellLocation;
            double closestDistance, distanceToWaypoint;
            // The value -1 means no waypoint was found, which happens when the list is empty.
            int possibleWaypointID = -1;

            closestDistance = double.MaxValue;
            // Only the first target is used; an empty target list, or a target cell missing from
            // totalData, throws.
            targetLocation = totalData[this._Characteristics._Targets[0]._CellIndex]._Location;

            for (int i = 0; i < waypointList.Count; i++) {
                // Calculate distance
                cellLocation = totalData[waypointList[i]]._Location;
                distanceToWaypoint = targetLocation.DistanceTo(cellLocation);

                // Keep the waypoint closest to the target
                if (distanceToWaypoint < closestDistance) {
                    // Strict less-than keeps the earliest of equally close cells, and the list was
                    // shuffled beforehand, so ties fall randomly.
                    closestDistance = distanceToWaypoint;
                    possibleWaypointID = waypointList[i];
                }
            }

            // The stored value is the candidate's distance, which is scaled here before
            // SelectWeightedCell normalizes it. The factor comes from awareness via
            // EasingMapper.Map with the bounds 72, 0, 0 and 1, and ContainsKey guards against a
            // neighbour the distance dictionary lacks.
            if (possibleWaypointID != -1 && targetChances.ContainsKey(possibleWaypointID)) {
                // Calculate waypoint influence with awareness
                var valueToModify = targetChances[possibleWaypointID];
                var citizenAwareness = this._Characteristics._Awareness;
                var raw = EasingMapper.Map(citizenAwareness, 72, 0, 0, 1, EasingMapper.Linear);

                targetChances[possibleWaypointID] = valueToModify * raw;
            }
        }

        private void ResolveInteraction(Melvofen_CA_AgentInstance otherAgent, Melvofen_CA_SimulationDefaults simulationDefaults) {
            // Get times and status
            var interactionTime = this._Characteristics.Random.Next((int)simulationDefaults._InteractionTime.Min, (int)simulationDefaults._InteractionTime.Max);
            var interaction = "Interacting";

            // Update interaction for both agents
            this._State.InteractionDuration = interactionTime;
            this._State._CurrentStatus = interaction;
            this._History._PreviouslyInteractedAgents.Add(otherAgent);
            this._History._SocialInteractions += 1;

            // The partner gets the same duration, status and history updates, which keeps the pair
            // symmetric for later TryInteract checks.
            otherAgent._State.InteractionDuration = interactionTime;
            otherAgent._State._CurrentStatus = interaction;
            otherAgent._History._PreviouslyInteractedAgents.Add(this);
            otherAgent._History._SocialInteractions += 1;
        }
    }
}
