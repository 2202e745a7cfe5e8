using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Utilities;
using Plane = Rhino.Geometry.Plane;


namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    /// <summary>
    /// Represents an instance of an agent within a physics-based simulation environment. An agent is defined by its inherent characteristics, state, behavioral history, and a set of actions. Constructor requires an Agent Blueprint, a placement index, a network, and extensions. 
    /// </summary>
    public class Melvofen_Physics_AgentInstance
    {
        [PersistAttribute(PersistTarget.Always)] internal Melvofen_Physics_AgentCharacteristics _Characteristics = new();
        [PersistAttribute(PersistTarget.Always)] internal Melvofen_Physics_AgentState _State = new();
        [PersistAttribute(PersistTarget.Always)] internal Melvofen_Physics_AgentHistory _History = new();
        internal Melvofen_Character Character = new();
        internal int StuckStepCount = 0;

        /// <summary>
        /// Constructs an empty agent instance.
        /// </summary>
        public Melvofen_Physics_AgentInstance()
        {
        }

        /// <summary>
        /// Constructs an agent instance given a character, name, and other parameters.
        /// </summary>
        /// <param name="agentType"> An agent type defines the behavioral and attribute defaults of a given type. </param>
        /// <param name="globalSeed"> A global seed determines the level of global randomness, which determines the random generation of other components. </param>
        /// <param name="i">Agent count index.</param>
        /// <param name="j">Agent type count index.</param>
        /// <param name="pathNetwork">A weighted graph network representing the paths which we may acquire origins and destinations.</param> 
        public Melvofen_Physics_AgentInstance(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j, Melvofen_PathNetwork pathNetwork)
        {
            //Load defaults.
            _Characteristics = new Melvofen_Physics_AgentCharacteristics(agentType, globalSeed, i, j);
            bool L = agentType._BehaviorDefaults._AgentCharacter.IsEnabled;

            //Assign State.
            _State = new Melvofen_Physics_AgentState(_Characteristics._Gate._Location);
            if (L)
            {
                Character = agentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();
                _State.Orientation = Character._Plane;
            }
        }


        /// <summary>
        /// Checks an agent's remaining distance to their target node. 
        /// </summary>
        /// <param name="a"> A remaining distance to evaluate, in meters. </param>
        /// <returns> Returns True if agent has a remaining distance lesser than or equal to the provided value.</returns>
        internal bool HasReachedDestination(double a)
        {
            List<Point3d> c = _Characteristics.TrailPoints;
            double b = _State._CurrentLocation.DistanceTo(c.Last());
            bool d = b <= a ? true : false;

            return !d ? false : true;
        }


        /// <summary>
        /// Checks if an agent is within the arrival buffer of their destination and how its velocity relates to the direction of the destination.
        /// </summary>
        /// <param name="a"> An arrival buffer. Larger values are more permissive. </param>
        /// <returns> Returns True if the agent is within the buffer and its velocity projected on the direction to the destination falls below the threshold. </returns>
        internal bool IsHeadingTowardTarget(double a)
        {
            Point3d b = _State._CurrentLocation;
            Point3d c = _State.Destination;
            double d = b.DistanceTo(c);

            //Arrival Logic
            bool flag1 = d <= a ? true : false;
            if (!flag1)
                return false;

            Vector3d e = _State._CurrentVelocity;
            Vector3d f = c - b;
            bool flag2 = Vector3d.Multiply(e, f) < ValueHelper.GetDouble(8);

            if (flag2)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Determines the direction of movement for the agent based on a variety of factors.
        /// </summary>
        /// <param name="a">Agent population.</param>
        /// <param name="b">Environment.</param>
        /// <param name="c">Program space archetypes.</param>
        /// <param name="d">Simulation default values.</param>
        /// <returns> A 3D vector representing the direction of movement of the agent. </returns>
        internal Vector3d ComputeSteeringVelocity(SpatialGrid<Melvofen_Physics_AgentInstance> a, Melvofen_Physics_Environment b, List<Melvofen_Physics_Program> c, Melvofen_Physics_SimulationDefaults d)
        {
            //***VARIABLES***/
            //Fields.
            List<Point3d> path = _Characteristics.TrailPoints;
            double pSpace = _Characteristics._PersonalSpace;
            Point3d cLoc = _State._CurrentLocation;
            double baseVel = _Characteristics._BaseVelocity;
            Point3d destination = _State.Destination;
            double cMass = _Characteristics._Mass;
            double cHeight = _Characteristics._Height;
            double cAge = _Characteristics._Age;

            //Calculations.
            Vector3d runningDoD;
            Vector3d seek;
            Vector3d random;
            Vector3d alignment;
            Vector3d programAttraction;
            double milieuCoef;

            //Avoidance radius is defined by an agent loosely.
            double awareness = ValueHelper.GetDouble(44) * pSpace;
            //Bounding box enclosing the sphere used for avoidance detection.
            var boundingBox = new BoundingBox(cLoc - new Vector3d(awareness, awareness, awareness), cLoc + new Vector3d(awareness, awareness, awareness));
            //List of indexes of obstacles within the avoidance radius.
            List<int> obstaclesFound = new List<int>();

            //Vector of movement for agent after accounting for obstacles.
            Vector3d avoidanceVector;
            //Ray to check if avoidance or movement crosses obstacle boundary.
            Ray3d ray;
            //Array of points crossing the boundary of a target obstacle.
            Point3d[] intersections;
            //Surface representation of impacting obstacle.
            Surface obstacleSrf;
            //Curve representation of impacting obstacle.
            Curve obstacleCrv;
            //Normal vector of curved obstacle surface from agent's perspective.
            Vector3d normal;


            //***CALCULATIONS***/
            //Collect obstacles within the avoidance radius.
            b.SurfaceIndex.Search(boundingBox, (sender, e) => obstaclesFound.Add(e.Id));

            //Seek Force.
            seek = Melvofen_Formulas.ScaledDirection(cLoc, destination, baseVel);

            //Alignment Force.
            alignment = AlignmentForce(a);

            //Program Attraction Force.
            programAttraction = ProgramAttractionForce(b.AgentIndex, c, d);

            //Random Force.
            random = RandomForce(d);

            //Running Degree of Difficulty.
            runningDoD = Vector3d.Zero;
            if (path.Count != 1 || cLoc.DistanceTo(path.Last()) > ValueHelper.GetDouble(19) * d._TargetTolerance)
                runningDoD = RunningDegreeOfDifficultyForce(b, obstaclesFound);


            //Sum all previous forces.
            Vector3d movementForce = seek + alignment + runningDoD + programAttraction + random;

            //Apply informants to the movement force.
            milieuCoef = CurveMath2.ProductCurve(cAge, cMass, cHeight, d._AgeInfluence, d._MassInfluence, d._HeightInfluence);
            movementForce *= milieuCoef;

            //Location reached by the movement force.
            Point3d projectedLocation = cLoc + movementForce;


            //True if the movement force clears every obstacle found.
            bool conditionals = true;
            //Index of the obstacle blocking the movement.
            int blockingIndex = -1;

            //Obstacle Avoidance Logic
            for (int i = 0; i < obstaclesFound.Count; i++)
            {
                ray = new Ray3d(cLoc, movementForce);
                obstacleCrv = b._Obstacles[obstaclesFound[i]];
                obstacleSrf = b.Surfaces[obstaclesFound[i]];
                intersections = Intersection.RayShoot(ray, new List<GeometryBase>() { obstacleSrf }, 1);

                //Movement force reaches the obstacle surface.
                if (intersections.Length > 0 && movementForce.Length >= cLoc.DistanceTo(intersections[0]))
                {
                    conditionals = false;
                    blockingIndex = obstaclesFound[i];
                    break;
                }

                //Check if destination is inside an obstacle.
                PointContainment containment = obstacleCrv.Contains(projectedLocation, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                if (containment == PointContainment.Inside || (int)containment == ValueHelper.GetInt(15) || containment == PointContainment.Unset)
                {
                    conditionals = false;
                    blockingIndex = obstaclesFound[i];
                    break;
                }
            }

            avoidanceVector = movementForce;

            //Agent makes the choice to avoid an obstacle.
            if (conditionals == false)
            {
                obstacleSrf = b.Surfaces[blockingIndex];
                obstacleCrv = b._Obstacles[blockingIndex];

                //Find differentiation in movement vector and surface normal.
                if (obstacleCrv.ClosestPoint(cLoc, out double param))
                {
                    normal = obstacleCrv.TangentAt(param);
                    normal.Unitize();

                    //Make sure normal is defined from the same direction as approach.
                    if (Vector3d.Multiply(normal, movementForce) < ValueHelper.GetDouble(8))
                        normal.Reverse();


                    avoidanceVector = Vector3d.Multiply((movementForce * normal), normal);
                    ray = new Ray3d(cLoc, avoidanceVector);

                    intersections = Intersection.RayShoot(ray, new List<GeometryBase>() { obstacleSrf }, 1);
                    if (intersections.Length > 0)
                    {
                        //Implement Termination Criteria (3): Whether or not the agent's vector of movement would cross a curved boundary of an obstacle.
                        if (movementForce.Length >= cLoc.DistanceTo(intersections[0]))
                            avoidanceVector = Vector3d.Zero;
                    }
                }
                else
                    avoidanceVector = Vector3d.Zero;

                StuckStepCount += 1;
            }
            //Obstacles not blocking. Success is resetting to zero.
            else
                StuckStepCount = 0;


            _State._CurrentVelocity = avoidanceVector;
            return avoidanceVector;
        }


        /// <summary>
        /// Determines if agent should socialize with other agents passing by.
        /// </summary>
        /// <param name="a">Agents to consider.</param>
        /// <param name="b">Environment.</param>
        /// <param name="c">Simulation default values.</param>
        /// <returns>Returns True if the agent starts an interaction, otherwise returns False.</returns>
        internal bool TryInteractWithNeighbours(List<Melvofen_Physics_AgentInstance> a, Melvofen_Physics_Environment b, Melvofen_Physics_SimulationDefaults c)
        {
            //ID of This Agent
            Tuple<int, int> iD = _Characteristics._ID;
            double age = _Characteristics._Age;
            double cSocialAbility = _Characteristics._Sociability;
            Melvofen_Physics_AgentInstance agentInArray;
            double ageRange = c._AgeInfluence;
            double minAge = ValueHelper.GetDouble(0);
            double maxAge = ValueHelper.GetDouble(8);
            double minAgeTolerance = ValueHelper.GetDouble(34);
            double maxAgeTolerance = ValueHelper.GetDouble(29);
            double tSocialAbility;
            bool socialTolerance;

            //Chance of socializing in the current milieu.
            double accentedSocialAbility = CurveMath2.EvaluateCurve(b._Sociability, b._MilieuDefaults._TimeOfDay, b._MilieuDefaults._Month, b._NoiseLevel, c._TimeMonthInfluence);


            for (int i = 0; i < a.Count; i++)
            {
                //Detecting Agent with Same Index.
                agentInArray = a[i];
                if (agentInArray._Characteristics._ID == iD)
                    continue;

                //Previously Socialized.
                if (_History._PreviouslyInteractedAgents.Contains(agentInArray))
                    continue;

                //Termination Criteria (0): Age similarity.
                double ageDelta = Math.Abs(age - agentInArray._Characteristics._Age);
                if (ageDelta > EasingMapper.Map(ageRange, minAge, maxAge, minAgeTolerance, maxAgeTolerance, EasingMapper.Linear))
                    continue;


                //Collect Variables
                tSocialAbility = CurveMath2.Identity(cSocialAbility);

                //Termination Criteria (1): Sociability Tolerance.
                double dSocialAbility = Math.Abs(tSocialAbility - agentInArray._Characteristics._Sociability);
                socialTolerance = dSocialAbility < c._SociabilityTolerance;

                if (socialTolerance)
                {
                    if (_Characteristics.RandomSource.NextDouble() < accentedSocialAbility)
                    {
                        DialogicPhase(agentInArray, c);
                        return true;
                    }
                }
            }

            return false;
        }
        

        /// <summary>
        /// Creates a deep copy of agent.
        /// </summary>
        internal Melvofen_Physics_AgentInstance CreateCopy()
        {
            Melvofen_Physics_AgentInstance copy = new Melvofen_Physics_AgentInstance
            {
                _Characteristics = _Characteristics.Clone(),
                _State = _State.Clone(),
            };

            if (Character.IsEnabled)
            {
                copy.Character = Character.DuplicateCharacter();
                copy._State.Orientation = _State.Orientation;
            }

            return copy;
        }


        /// <summary>
        /// Records the current location, velocity and status of an agent into its history.
        /// </summary>
        internal void RecordHistory()
        {
            _History._Footpath.Add(_State._CurrentLocation);
            _History._VelocityData.Add(_State._CurrentVelocity);
            _History._SocializationData.Add(_State._CurrentStatus);
        }


        /// <summary>
        /// Finds the agents within the personal space of this agent.
        /// </summary>
        /// <param name="a">Agent population.</param>
        /// <returns>Agents found near this agent.</returns>
        internal List<Melvofen_Physics_AgentInstance> FindNeighbours(SpatialGrid<Melvofen_Physics_AgentInstance> a)
        {
            List<Melvofen_Physics_AgentInstance> foundAgents = a.GetNearby(this, _Characteristics._PersonalSpace);

            return foundAgents;
        }


        /// <summary>
        /// Assigns the placement plane of an agent and performs a transformation on the geometry matching the current orientation of an agent.
        /// </summary>
        internal void AlignPlaneToVelocity()
        {
            //Local Transformation
            if (Character.IsEnabled)
            {
                Vector3d x = _State._CurrentVelocity;

                if (x.IsZero == true)
                    return;

                Vector3d y = Vector3d.CrossProduct(x, Vector3d.ZAxis);

                Plane plane = new Plane(_State._CurrentLocation, y, x);
                Transform transform = Transform.PlaneToPlane(_State.Orientation, plane);

                foreach (var item in Character._Geometry)
                {
                    item.Transform(transform);
                }

                _State.Orientation = plane;
            }
        }


        //RULE #1: PROGRAM ATTRACTION
        private Vector3d ProgramAttractionForce(RTree a, List<Melvofen_Physics_Program> b, Melvofen_Physics_SimulationDefaults c)
        {
            double pSpace = _Characteristics._PersonalSpace;
            double baseVel = _Characteristics._BaseVelocity;
            Point3d cLoc = _State._CurrentLocation;

            //Vector of attraction toward nearby programs.
            Vector3d forces = new Vector3d();

            //Attraction radius is defined by an agent loosely.
            double attractionMagnitude = ValueHelper.GetDouble(34) * pSpace;

            //Bounding box enclosing the sphere used for program detection.
            var boundingBox = new BoundingBox(cLoc - new Vector3d(attractionMagnitude, attractionMagnitude, attractionMagnitude), cLoc + new Vector3d(attractionMagnitude, attractionMagnitude, attractionMagnitude));

            //List of indexes of programs within the attraction radius.
            List<int> programsFound = new List<int>();
            a.Search(boundingBox, (sender, e) => programsFound.Add(e.Id));

            foreach (int i in programsFound)
            {
                Melvofen_Physics_Program program = b[i];
                Point3d programLocation = program._Location;
                double distance = cLoc.DistanceTo(programLocation);

                if (distance < ValueHelper.GetDouble(34) * pSpace)
                {
                    Vector3d pull = programLocation - cLoc;
                    pull.Unitize();
                    pull *= baseVel * program._Sociability;
                    forces += pull;
                }
            }

            return forces;
        }


        //RULE #2: AGENT ALIGNMENT
        private Vector3d AlignmentForce(SpatialGrid<Melvofen_Physics_AgentInstance> a)
        {
            //ID of this agent.
            Tuple<int, int> iD = _Characteristics._ID;
            double baseVel = _Characteristics._BaseVelocity;
            double pSpace = _Characteristics._PersonalSpace;
            //The algorithm detects objects within a radius relative to the size of the agent.
            Vector3d force = new();

            //Check avoidance radius.
            var foundAgents = a.GetNearby(this, ValueHelper.GetDouble(19) * pSpace);

            if (foundAgents.Count > 0)
            {
                for (int i = 0; i < foundAgents.Count; i++)
                {
                    //Detecting Agent with Same ID.
                    if (foundAgents[i]._Characteristics._ID == iD)
                        continue;

                    Point3d obsLocation = foundAgents[i]._State._CurrentLocation;
                    force += Melvofen_Formulas.ScaledReverseDirection(_State._CurrentLocation, obsLocation, baseVel, pSpace / ValueHelper.GetDouble(19));
                }
            }

            return force;
        }
        

        //RULE #3: AVOID OBSTACLES [Run if within radius of obstacle]
        private Vector3d RunningDegreeOfDifficultyForce(Melvofen_Physics_Environment a, List<int> b)
        {
            double pSpace = _Characteristics._PersonalSpace;
            double baseVel = _Characteristics._BaseVelocity;

            //Vector of movement for agent after accounting for obstacles.
            Vector3d forces = new Vector3d();


            //Checking the obstacles found within the avoidance radius.
            foreach (int i in b)
            {
                Curve obsCrv = a._Obstacles[i];
                //Finds the closest point on the obstacle within the search distance.
                if (obsCrv.ClosestPoint(_State._CurrentLocation, out double normalParam, ValueHelper.GetDouble(19) * pSpace))
                {
                    Point3d nearestPoint = obsCrv.PointAt(normalParam);

                    //Calculate neighbor force based on obstacle location.
                    var Force = Melvofen_Formulas.ScaledReverseDirection(_State._CurrentLocation, nearestPoint, baseVel, pSpace);
                    forces += Force;
                }
            }

            return forces;
        }


        //RULE #4: RANDOMNESS
        private Vector3d RandomForce(Melvofen_Physics_SimulationDefaults a)
        {
            Random random = _Characteristics.RandomSource;
            double Vel = _Characteristics._BaseVelocity;

            Double x = random.NextDouble() * 2.0 - 1.0;
            Double y = random.NextDouble() * 2.0 - 1.0;

            Vector3d direction = new(x, y, ValueHelper.GetDouble(8));
            Vector3d rsltDirection = direction;

            rsltDirection.Unitize();
            rsltDirection *= (Vel * _Characteristics._Randomness);

            return rsltDirection;
        }


        private void DialogicPhase(Melvofen_Physics_AgentInstance a, Melvofen_Physics_SimulationDefaults b)
        {
            //Both agents enter the interaction.
            _State._CurrentStatus = TextLookup.Get("", 60604);
            a._State._CurrentStatus = TextLookup.Get("", 60604);
            _History._SocialInteractions += 1;
            a._History._SocialInteractions += 1;

            //Interaction length shared by both agents.
            int interactionTime = _Characteristics.RandomSource.Next((int)b._InteractionTime.Min, (int)b._InteractionTime.Max);
            _State.GroupId = interactionTime;
            a._State.GroupId = interactionTime;

            _History._PreviouslyInteractedAgents.Add(a);
            a._History._PreviouslyInteractedAgents.Add(this);
        }

        
        public override string ToString() 
        {
            return "Physics Agent";
        }


    }
}
