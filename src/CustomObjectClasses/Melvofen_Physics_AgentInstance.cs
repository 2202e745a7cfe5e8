/*
 * Models one walking agent in the simulation, holding its fixed characteristics, its changing
 * state, its recorded history and an optional character geometry. UpdateVelocity adds target,
 * neighbour, obstacle, program and random steering, scales the sum, and cuts or slides it when an
 * obstacle lies in the way. It stores the result in _State._CurrentVelocity, which
 * HasReachedWaypoint and OrientCharacter then read. TryInteract and StartInteraction pair two
 * agents and change the state and history of both. Every random draw comes from the one Random in
 * _Characteristics.lz, so the order of calls decides the sequence an agent gets.
 */
using Grasshopper.Kernel.Types;
using BellaNex.DefaultParameters;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino;
using BellaNex.Utilities;
using BellaNex.CustomObjectSorter;
using static Grasshopper.Kernel.Special.GH_NumberSlider;
namespace BellaNex.CustomObjectClasses
{
    public class Melvofen_Physics_AgentInstance
    {

        /// <summary>
        /// Created in the field initializer so an instance from the parameterless constructor, such
        /// as the copy in Duplicate, never holds a null here.
        /// </summary>
        internal Melvofen_Physics_AgentCharacteristics _Characteristics = new Melvofen_Physics_AgentCharacteristics();
        internal Melvofen_Physics_AgentState _State = new Melvofen_Physics_AgentState();
        /// <summary>
        /// Duplicate does not set this field, so a copy starts with the empty history made here.
        /// </summary>
        internal Melvofen_Physics_AgentHistory _History = new Melvofen_Physics_AgentHistory();

        /// <summary>
        /// A default character whose isItAgent flag gates all geometry work in the constructor,
        /// Duplicate and OrientCharacter.
        /// </summary>
        internal Melvofen_Character _Character = new Melvofen_Character();
        /// <summary>
        /// Counts consecutive steps in which UpdateVelocity found the way blocked; a clear step
        /// resets it to zero.
        /// </summary>
        internal int _BlockedSteps = 0;

        public Melvofen_Physics_AgentInstance() { }
        public Melvofen_Physics_AgentInstance(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j, Melvofen_PathNetwork pathNetwork)
        {

            // The characteristics are derived from the agent type, the global seed and the two
            // indices i and j.
            this._Characteristics = new Melvofen_Physics_AgentCharacteristics(agentType, globalSeed, i, j);
            // The state starts at the gate location of the new characteristics, so the
            // characteristics must be built first.
            this._State = new Melvofen_Physics_AgentState(this._Characteristics._Gate._Location);

            if (agentType._BehaviorDefaults._AgentCharacter.isItAgent)
            {
                // The character is duplicated so that OrientCharacter can transform this agent's
                // geometry without moving that of other agents of the same type.
                this._Character = agentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();
                // mg records the plane the character geometry sits on; OrientCharacter maps from
                // this plane to the new one.
                this._State.mg = _Character._Plane;
            }

        }


        // Check if agent has reached target
        internal bool HasReachedTarget(double tolerance)
        {
            // The final target is the last point of mb, so an empty mb makes Last throw.
            List<Point3d> path = this._Characteristics.mb;
            var distance =  this._State._CurrentLocation.DistanceTo(path.Last());
            var reached = (distance <= tolerance) ? true : false;

            if (reached)
            { return true; }
            else
            { return false; }
        }

        // Check if agent has reached next waypoint
        internal bool HasReachedWaypoint(double tolerance)
        {
            Point3d location = this._State._CurrentLocation;
            // d is the current waypoint, the same point UpdateVelocity steers toward.
            Point3d waypoint = this._State.d;
            var distance = location.DistanceTo(waypoint);
            var withinTolerance = (distance <= tolerance) ? true :  false;
            Vector3d velocity;
  

            if (withinTolerance == true) { return true; }
            else 
            {
                velocity = this._State._CurrentVelocity;
                // The dot product of velocity and the vector to the waypoint is negative once the
                // agent moves away from it. For example, location (0,0,0), waypoint (5,0,0) and
                // velocity (-1,0,0) give -5, so the waypoint counts as passed; a zero velocity
                // gives 0 and does not.
                var passed = ((velocity * (waypoint-location))<0.0)?true:false;
                if (passed == true) { return true; }
                else
                { return false; }
            }
        }

        // Go towards next target
        internal Vector3d UpdateVelocity(r<Melvofen_Physics_AgentInstance> agentTree, Melvofen_Physics_Environment environment, List<Melvofen_Physics_Program> programs, Melvofen_Physics_SimulationDefaults defaults)
        {

            double baseVelocity = this._Characteristics._BaseVelocity;
            Point3d location = this._State._CurrentLocation;
            Point3d waypoint = this._State.d;
            List<Point3d> path = this._Characteristics.mb;

            // Melvofen_Formulas.a receives the location, the waypoint and the base velocity and
            // returns the steering toward the waypoint.
            Vector3d targetSteering = Melvofen_Formulas.a(location,waypoint ,baseVelocity);
            Vector3d neighborSteering = this.NeighborSteering(agentTree);


            // The obstacle search box is a cube reaching five personal spaces from the agent on
            // each side; a personal space of 0.5 gives a reach of 2.5.
            double searchRadius = this._Characteristics._PersonalSpace * 5.0;
            BoundingBox searchBox = new BoundingBox(location - new Vector3d(searchRadius, searchRadius, searchRadius), location + new Vector3d(searchRadius, searchRadius, searchRadius));

            List<int> nearbyObstacles = new List<int>();


            // The ids found in mh are used as indices into both mj and _Obstacles, so these three
            // must share indexing.
            environment.mh.Search(searchBox, (sender, args)=> nearbyObstacles.Add(args.Id));
            Vector3d obstacleSteering = new Vector3d();
            // Within three target tolerances of the final target, obstacle steering is left out,
            // although the blocking test below still runs.
            var nearFinalTarget = (location.DistanceTo(path.Last()) <= defaults._TargetTolerance * 3.0) ? true:false;
            if (nearbyObstacles.Count > 0 & ( nearFinalTarget==false) )
            {
                obstacleSteering = this.ObstacleSteering(environment, nearbyObstacles);
            }

            // Each of the five steering terms is in velocity units, so the sum is the step taken
            // before scaling.
            Vector3d velocity = targetSteering + neighborSteering + obstacleSteering + this.ProgramSteering(environment.mi, programs, defaults) + this.RandomSteering(defaults);


            // t.d takes age, mass and height with their influence weights; the vector is
            // multiplied by its result.
            double factor = t.d(this._Characteristics._Age, this._Characteristics._Mass, this._Characteristics._Height, defaults._AgeInfluence, defaults._MassInfluence, defaults._HeightInfluence);

            velocity *= factor;


            Point3d nextLocation = location + velocity;
            bool isClear =true;
            int blockingIndex = -1;

            // Tests each nearby obstacle in turn and stops at the first that blocks, so
            // blockingIndex names only that one.
            for (int u = 0; u < nearbyObstacles.Count; u++)
            {

                Surface obstacleSurface = environment.mj[nearbyObstacles[u]];
                Curve obstacleCurve = environment._Obstacles[nearbyObstacles[u]];

                Ray3d ray3 = new Ray3d(location, velocity);
                // The ray runs along the velocity, and a hit blocks only when it is no farther
                // than one step, the velocity's length.
                Point3d[] ray3Hits = Rhino.Geometry.Intersect.Intersection.RayShoot(ray3, new List<GeometryBase>() { obstacleSurface }, 1);


                bool hit = (ray3Hits.Length > 0);
                if (hit)
                {
                    var vec_length = velocity.Length;
                    var dist_to_hit = location.DistanceTo(ray3Hits[0]);
                    if (vec_length >= dist_to_hit)
                    {
                        isClear = false;
                        blockingIndex = nearbyObstacles[u];
                        break;
                    }
                }


                // Any result other than Outside, including a point on the curve, counts as
                // blocked.
                PointContainment containment = obstacleCurve.Contains(nextLocation, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                if (containment != PointContainment.Outside)
                {
                    isClear = false;
                    blockingIndex = nearbyObstacles[u];
                    break;
                }



            }

            Vector3d adjustedVelocity = velocity;
            if (isClear == false)
            {
                Surface blockingSurface = environment.mj[blockingIndex];
                Curve blockingCurve = environment._Obstacles[blockingIndex];

                // With a closest point, the step slides along the obstacle's tangent there;
                // without one the agent stops.
                if (blockingCurve.ClosestPoint(location, out double parameter))
                {

                    Vector3d tangent = blockingCurve.TangentAt(parameter);
                    tangent.Unitize();

                    // Reverses the tangent when it points against the velocity, so the slide keeps
                    // the forward part of the motion.
                    if (Vector3d.Multiply(tangent, velocity) < 0.0)
                    {
                        tangent.Reverse();
                    }

                    // Projects the velocity onto the unit tangent. For example, velocity (2,1,0)
                    // and tangent (1,0,0) give (2,0,0).
                    adjustedVelocity = Vector3d.Multiply(velocity * tangent, tangent);

                    Ray3d ray3 = new Ray3d(location, adjustedVelocity);
                    Point3d[] ray3Hits = Rhino.Geometry.Intersect.Intersection.RayShoot(ray3, new List<GeometryBase> { blockingSurface }, 1);

                    bool hit = (ray3Hits.Length > 0);
                    if (hit)
                    {
                        var vec_length = velocity.Length;
                        var dist_to_hit = location.DistanceTo(ray3Hits[0]);

                        // This compares the original velocity length, not the slide length, with
                        // the distance to the hit.
                        if (vec_length >= dist_to_hit)
                        {
                            adjustedVelocity = new Vector3d(0.0, 0.0, 0.0);
                        }

                    }

                }
                else
                {
                    adjustedVelocity = new Vector3d(0.0, 0.0, 0.0);

                }



                // Counted whether the agent slid or stopped.
                this._BlockedSteps += 1;

            }
            else { this._BlockedSteps = 0; }


            // Stored as the current velocity so that HasReachedWaypoint and OrientCharacter see
            // the adjusted step.
            this._State._CurrentVelocity = adjustedVelocity;

            return adjustedVelocity;

        }

        // Interact with other agents
        internal bool TryInteract(List<Melvofen_Physics_AgentInstance> nearbyAgents, Melvofen_Physics_Environment environment, Melvofen_Physics_SimulationDefaults defaults)
        {


            Tuple<int, int> id = this._Characteristics._ID;
            double sociability = this._Characteristics._Sociability;
            double age = this._Characteristics._Age;

            // The chance is computed once per call from the environment's sociability, time of
            // day, month and noise level, and is shared by every candidate.
            double chance = t.a(environment._Sociability, environment._MilieuDefaults._TimeOfDay, environment._MilieuDefaults._Month, environment._NoiseLevel, defaults._TimeMonthInfluence);
            Random random = this._Characteristics.lz;

            for (int j = 0; j < nearbyAgents.Count; j++)
            {
                Melvofen_Physics_AgentInstance other = nearbyAgents[j];

                bool isSelf = other._Characteristics._ID == id;
                if (isSelf==true)
                {
                    continue;
                }
                else
                {
                    // The memory filled by StartInteraction keeps two agents from interacting
                    // twice.
                    bool alreadyMet = this._History._PreviouslyInteractedAgents.Contains(other);
                    if (alreadyMet == true)
                    {
                        continue;
                    }
                    else
                    {
                            double ageDifference = Math.Abs(age - other._Characteristics._Age);

                        // AgeInfluence from 0 to 1 is mapped linearly to an allowed age gap from 0
                        // to 5; an influence of 0.4 allows a gap of 2.0.
                        bool similarAge = ageDifference <= EasingMapper.Map(defaults._AgeInfluence, 0.0, 1.0, 0.0, 5.0, EasingMapper.Linear);
                        if ( similarAge == false)
                        {
                            continue;
                        }
                        else
                        {
                            // t.b is evaluated again for each candidate that passes the age test.
                            double currentSociability = t.b(sociability);



                            double sociabilityDifference = Math.Abs(currentSociability - other._Characteristics._Sociability);

                            bool compatible = sociabilityDifference < defaults._SociabilityTolerance;
                        if (compatible == true)
                        {
                            // The first compatible candidate that wins the random draw ends the
                            // loop, so one call starts at most one interaction.
                            if (this._Characteristics.lz.NextDouble() < chance)
                            {
                                this.StartInteraction(other, defaults);
                                return true;
                            }
                        }



                        }
                    }

                }


            }


            return false;
        }
        internal Melvofen_Physics_AgentInstance Duplicate()
        {
            // Characteristics and state are copied through m() and a(); history and _BlockedSteps
            // start fresh from their initializers.
            Melvofen_Physics_AgentInstance copy = new Melvofen_Physics_AgentInstance
            {
                _Characteristics = _Characteristics.m(),
                _State = _State.a()
            };


            // Without an agent character the copy keeps the default one from the field initializer
            // and its mg is left as a() set it.
            if (_Character.isItAgent != false)
            {

                copy._Character = _Character.DuplicateCharacter();
                copy._State.mg = this._State.mg;
            }


            return copy;

        }

        internal void RecordHistory()
        {

            // The three history lists each grow by one entry per call, so the same index refers to
            // the same step in all of them.
            this._History._SocializationData.Add(this._State._CurrentStatus);
            this._History._VelocityData.Add(this._State._CurrentVelocity);
            this._History._Footpath.Add(this._State._CurrentLocation);

        }

        internal List<Melvofen_Physics_AgentInstance> GetNeighbors(r<Melvofen_Physics_AgentInstance> agentTree)
        {
            // The neighbours come from agentTree.c, given this agent and a radius of one personal
            // space.
            List<Melvofen_Physics_AgentInstance> neighbors = agentTree.c(this, this._Characteristics._PersonalSpace);
            return neighbors;

        }
        internal void OrientCharacter()
        {
            if (this._Character.isItAgent == false)
            {
                return;
            }

            Vector3d velocity = this._State._CurrentVelocity;

            // With a zero velocity no heading can be derived, so the geometry and plane stay as
            // they are.
            if (!velocity.IsZero)
            {

                // Variables for transformation
                Vector3d side = Vector3d.CrossProduct(velocity, Vector3d.ZAxis);
                // The new plane has the velocity as its Y axis and the horizontal side direction
                // as its X axis, so the character faces its direction of travel.
                Plane plane = new Plane(this._State._CurrentLocation, side, velocity);
                Transform transform = Transform.PlaneToPlane(this._State.mg, plane);

                // Transform Geometry
                foreach (var geometry in this._Character._Geometry)
                {
                    // Each step transforms from the stored plane to the new one, so the geometry
                    // turns by the change of heading and not from a fixed origin.
                    geometry.Transform(transform);
                }

                // Update Plane
                this._State.mg = plane;
            }

        }

        // Steering from neighbouring agents
        private Vector3d NeighborSteering(r<Melvofen_Physics_AgentInstance> agentTree)
        {
          

            Tuple<int, int> id = this._Characteristics._ID;
            double baseVel = this._Characteristics._BaseVelocity;
            double persSpace = this._Characteristics._PersonalSpace;
            // Neighbours are searched within three personal spaces, wider than in GetNeighbors.
            List<Melvofen_Physics_AgentInstance> neighbors = agentTree.c(this, 3d * persSpace);
            Vector3d sum = new Vector3d();

            if (neighbors.Count > 0)
            {
                for (int i = 0; i < neighbors.Count; i++)
                {
                    if (neighbors[i]._Characteristics._ID == id)
                        continue;

                    Point3d otherPos = neighbors[i]._State._CurrentLocation;
                    // Melvofen_Formulas.b is passed a third of the personal space here, while
                    // ObstacleSteering passes the full personal space.
                    Vector3d steering = Melvofen_Formulas.b(this._State._CurrentLocation, otherPos, baseVel, persSpace / 3);
                    sum += steering;
                }
            }

            return sum;
        }

        // Avoidance steering
        private Vector3d ObstacleSteering(Melvofen_Physics_Environment environment, List<int> obstacleIds)
        {
            double personalSpace = this._Characteristics._PersonalSpace;
            double baseVelocity = this._Characteristics._BaseVelocity;


            Vector3d steering = new Vector3d();

            foreach (int i in obstacleIds)
            {

                Curve obstacle = environment._Obstacles[i];

               // The maximum distance makes ClosestPoint return false for obstacles more than
               // three personal spaces away, so these add no push.
               bool found = obstacle.ClosestPoint(this._State._CurrentLocation, out double parameter, 3*personalSpace);
                if (found)
                {

                    Point3d closestPoint = obstacle.PointAt(parameter);



                    Vector3d push = Melvofen_Formulas.b(this._State._CurrentLocation, closestPoint, baseVelocity, personalSpace);

                    steering += push;

                }



            }

            return steering;
        }

        // Attraction to nearby programs
        private Vector3d ProgramSteering(RTree programTree, List<Melvofen_Physics_Program> programs, Melvofen_Physics_SimulationDefaults defaults)
        {
            double personalSpace = this._Characteristics._PersonalSpace;
            double baseVelocity = this._Characteristics._BaseVelocity;


            List<int> ids = new List<int>();
            // The box reaches 21 personal spaces on each side; the distance test below trims its
            // corners to a sphere. A personal space of 0.5 gives a reach of 10.5.
            BoundingBox bbox = new BoundingBox(this._State._CurrentLocation - (new Vector3d(personalSpace * 21, personalSpace * 21, personalSpace * 21)), this._State._CurrentLocation + (new Vector3d(personalSpace * 21, personalSpace * 21, personalSpace * 21)));
            programTree.Search(bbox, (sender, args) => ids.Add(args.Id));

            Vector3d accum = new Vector3d();

            foreach (int i in ids)
            {
                Melvofen_Physics_Program agt = programs[i];


                Vector3d toward = agt._Location - this._State._CurrentLocation;
                double dist = this._State._CurrentLocation.DistanceTo(agt._Location);


                bool inRange = dist < personalSpace * 21;
                if (inRange)
                {
                    toward.Unitize();
                    // Each program in range pulls with base velocity times its own sociability,
                    // whatever its distance. A program exactly at the agent's location gives a
                    // zero vector that Unitize cannot scale, so it adds nothing.
                    toward *= (baseVelocity * agt._Sociability);
                    accum += toward;
                }



            }


            return accum;
        }

        // Randomness steering
        private Vector3d RandomSteering(Melvofen_Physics_SimulationDefaults defaults)
        {
            double baseVelocity = this._Characteristics._BaseVelocity;

            // X and Y are drawn uniformly from -1 to 1 and Z stays 0, so random steering stays in
            // the horizontal plane.
            Vector3d direction = new Vector3d
            {
                X = this._Characteristics.lz.NextDouble() * 2.0 - 1.0,
                Y = this._Characteristics.lz.NextDouble() * 2.0 - 1.0,
                Z = 0.0
            };
            // After unitizing, the length is base velocity times randomness; if both draws are
            // zero, Unitize fails and the vector stays zero.
            direction.Unitize();
            direction *= (baseVelocity * this._Characteristics._Randomness);

            return direction;
        }

        private void StartInteraction(Melvofen_Physics_AgentInstance other, Melvofen_Physics_SimulationDefaults defaults)
        {

            // Random.Next excludes its upper bound, so Min 10 and Max 20 give durations from 10 to
            // 19.
            int duration = this._Characteristics.lz.Next((int)defaults._InteractionTime.Min, (int)defaults._InteractionTime.Max);

            this._State.c = duration;
            other._State.c = duration;




            // Assign status
            this._State._CurrentStatus = "Socializing";
            other._State._CurrentStatus = "Socializing";



            // Add to social interactions
            this._History._SocialInteractions += 1;
            other._History._SocialInteractions += 1;

            // Add each other to memory
            this._History._PreviouslyInteractedAgents.Add(other);
            // Both agents record each other, so neither picks the other again in TryInteract.
            other._History._PreviouslyInteractedAgents.Add(this);

        }



        public override string ToString()
        {
            return "Melvofen Agent";
        }

    }
}
