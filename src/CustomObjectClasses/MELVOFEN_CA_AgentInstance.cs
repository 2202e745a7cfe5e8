/*
 * Agent that moves between ground cells in a grid lookup and can pair with other agents to
 * socialize. Its characteristics are built from the agent type, ground mesh, seed, i and j, and
 * its state is built from the characteristics' gate index. ChooseDestination picks the next cell,
 * DecideToMeet looks for a partner, and UpdateHistory records status and position. Every random
 * draw in this class uses the Random held in the characteristics.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using SixLabors.ImageSharp;
using static System.Collections.Specialized.BitVector32;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using BellaNex.Utilities;
using BellaNex.DefaultParameters;
using static Rhino.UI.Controls.ListSelectorBoard;
using BellaNex.CustomObjectClasses;

namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_CA_AgentInstance
    {
        #region Class Methods

        internal Melvofen_CA_AgentCharacteristics _Characteristics = new Melvofen_CA_AgentCharacteristics();

        internal Melvofen_CA_AgentState _State = new Melvofen_CA_AgentState();

        internal Melvofen_CA_AgentHistory _History = new Melvofen_CA_AgentHistory();
        #endregion

        #region Constructors

        public Melvofen_CA_AgentInstance() { }

        public Melvofen_CA_AgentInstance(Melvofen_CA_AgentType agentType, Rhino.Geometry.Mesh groundMesh, int globalSeed, int i, int j)
        {
            _Characteristics = new Melvofen_CA_AgentCharacteristics(agentType, groundMesh, globalSeed, i, j);

            // The state must be created after the characteristics, because it is given their gate
            // index.
            _State = new Melvofen_CA_AgentState(_Characteristics._Gate._Index);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the key of a neighboring cell, or the current location when no draw succeeds.
        /// Attraction values are fetched for the shuffled neighbors and the one nearest the first
        /// target is boosted. Each value is then normalized between the min and max reported before
        /// that boost and scaled by the age, mass and height influence. Keys are tried in
        /// dictionary order and each is accepted when a fresh draw falls below its value. For
        /// example, with values 0.2 then 0.5, draws of 0.3 then 0.4 pick the second key.
        /// </summary>
        internal int ChooseDestination(Dictionary<int, GroundCellClass> gridLookup, Melvofen_CA_SimulationDefaults simulationDefaults)
        {
            var random = _Characteristics._Random;
            int currentIndex = _State._CurrentLocation;
            var currentCell = gridLookup[currentIndex];
            var neighbors = new List<int>(currentCell._Neighbors.Keys);
            neighbors.Shuffle(random);

            double age = _Characteristics._Age;
            double mass = _Characteristics._Mass;
            double height = _Characteristics._Height;
            double averageInfluence = NumericalOperations.AIF(age, mass, height, simulationDefaults._AgeInfluence, simulationDefaults._MassInfluence, simulationDefaults._HeightInfluence);

            var attractionDict = GetAttractionValuesFromGround(gridLookup, neighbors, simulationDefaults, out var maxAttraction, out var minAttraction);
            GetAttractionDictionaryFromGround(gridLookup, attractionDict, neighbors, simulationDefaults);

            // Walking the keys by position avoids enumerating the Keys collection while values are
            // reassigned through the indexer.
            for (int i = 0; i < attractionDict.Keys.Count; i++)
            {
                var key = attractionDict.Keys.ElementAt(i);
                double normalizedAttraction = NumericalOperations.Normalize(attractionDict[key], minAttraction, maxAttraction);
                attractionDict[key] = normalizedAttraction * averageInfluence;
            }

            foreach (var key in attractionDict.Keys)
            {
                var randomNumber = random.NextDouble();

                if (randomNumber < attractionDict[key])
                    return key;
            }

            // Reached when every trial fails or the dictionary is empty, so the agent stays where
            // it is.
            return _State._CurrentLocation;


        }

        /// <summary>
        /// Scans movingAgents in list order and starts an interaction with the first acceptable
        /// partner, returning true, or returns false if there is none. A candidate is skipped if it
        /// shares this agent's ID or was met before. It is also skipped if the age gap exceeds a
        /// limit derived from _AgeInfluence, or if it differs from the preferred sociability by at
        /// least the tolerance. Each candidate left gets a draw against the milieu sociability,
        /// which is computed once per call.
        /// </summary>
        internal bool DecideToMeet(List<Melvofen_CA_AgentInstance> movingAgents, Melvofen_CA_Environment environment, Melvofen_CA_SimulationDefaults simulationDefaults)
        {
            
            var currentPosition = _Characteristics._ID;
            var currentAge = _Characteristics._Age;
            var currentSociability = _Characteristics._Sociability;

            var milieuSociable = NumericalOperations.ATP(environment._Sociability, environment._MilieuDefaults._TimeOfDay, environment._MilieuDefaults._Month, environment._NoiseLevel, simulationDefaults._TimeMonthInfluence);

            for (var i =0; i < movingAgents.Count; i++)
            {
                var movingAgent = movingAgents[i];

                if (movingAgent._Characteristics._ID == currentPosition) continue;

                // Previous partners are matched by reference, so a clone of a former partner does
                // not count as met.
                if (_History._PreviouslyInteractedAgents.Contains(movingAgent)) continue;

                var ageDifference = Math.Abs(currentAge - movingAgent._Characteristics._Age);

                if (ageDifference > EasingMapper.Map(simulationDefaults._AgeInfluence, ConstantSource.d(0), ConstantSource.d(8), ConstantSource.d(34), ConstantSource.d(29), EasingMapper.Linear)) continue;

                var currentPreferedSociability = NumericalOperations.SIV(currentSociability);

                var movingAgentSociability = movingAgent._Characteristics._Sociability;

                var preferenceDifference = Math.Abs(currentPreferedSociability - movingAgentSociability);

                if (preferenceDifference >= simulationDefaults._SociabilityTolerance) continue;

                var randomNumber = _Characteristics._Random.NextDouble();

                if (randomNumber < milieuSociable)
                {
                    InteractWithAgent(movingAgent, simulationDefaults);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Characteristics and state are copied through their own Clone methods, but the history is
        /// not. The clone keeps the new history from the field initializer.
        /// </summary>
        internal Melvofen_CA_AgentInstance Clone()
        {
            var newAgent = new Melvofen_CA_AgentInstance
            {
                _Characteristics = this._Characteristics.Clone(),
                _State = this._State.Clone()
            };
            return newAgent;
        }

        /// <summary>
        /// Adds one status and one position per call, so the two lists grow in step and entry n of
        /// each belongs to the same call.
        /// </summary>
        internal void UpdateHistory(Rhino.Geometry.Point3d position)
        {
            _History._SocializationData.Add(_State._CurrentStatus);
            _History._Footpath.Add(position);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Finds the neighbor whose cell lies nearest to the first target's cell. Its attraction is
        /// multiplied by a factor mapped linearly from awareness with range arguments 0, 1 and 1,
        /// 21. The method needs at least one target. With no neighbors nothing changes, and because
        /// the distance test is strict, ties keep the earlier neighbor in the shuffled order.
        /// </summary>
        private void GetAttractionDictionaryFromGround(Dictionary<int, GroundCellClass> gridLookup, Dictionary<int, double> attractionDict, List<int> neighbors, Melvofen_CA_SimulationDefaults simulationDefaults)
        {
            // Step 1:  Calculate the base attraction value for the closest point.
            Point3d currentLocation = gridLookup[_Characteristics._Targets[0]._Index]._Location;
            // Starts the running minimum distance above any expected distance, so the first
            // neighbor always replaces it.
            double maxValue = int.MaxValue;
            int closestPoint = -1;

            for (int i = 0; i < neighbors.Count; i++)
            {
                Point3d temporaryLocation = gridLookup[neighbors[i]]._Location;
                double calculatedValue = currentLocation.DistanceTo(temporaryLocation);

                if (calculatedValue < maxValue)
                {
                    maxValue = calculatedValue;
                    closestPoint = neighbors[i];
                }
            }

            // If no valid point is found, exit
            if (closestPoint == -1)
                return;

            // Step 2: Adjust attraction values based on awareness.
            if (attractionDict.ContainsKey(closestPoint))
            {
                attractionDict[closestPoint] *= EasingMapper.Map(_Characteristics._Awareness, 0, 1, 1, 21, EasingMapper.Linear);
            }
        }

        /// <summary>
        /// Pairs both agents symmetrically: the same duration, the "socializing" status, a record
        /// of each other in their histories and a raised interaction counter. Random.Next excludes
        /// its upper bound, so an interval of 5 to 10 yields 5 through 9. The bounds are truncated
        /// to int, and Min must not exceed Max.
        /// </summary>
        private void InteractWithAgent(Melvofen_CA_AgentInstance agent, Melvofen_CA_SimulationDefaults simulationDefaults)
        {
            var randomAmount = _Characteristics._Random.Next((int)simulationDefaults._InteractionTime.Min, (int)simulationDefaults._InteractionTime.Max);
            _State._CurrentStatusDuration = randomAmount;
            agent._State._CurrentStatusDuration = randomAmount;
            _State._CurrentStatus = "socializing";
            agent._State._CurrentStatus = "socializing";

            _History._PreviouslyInteractedAgents.Add(agent);
            agent._History._PreviouslyInteractedAgents.Add(this);
            _History._SocialInteractions += 1;   
            agent._History._SocialInteractions += 1;
        }
        #endregion

        /// <summary>
        /// The text form shows only the population taken from the characteristics.
        /// </summary>
        public override string ToString()
        {
            return $"Population:{_Characteristics._Population}";
        }
    }
}
