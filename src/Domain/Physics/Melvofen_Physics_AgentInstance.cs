using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Algorithms;
using Rhino.Geometry;

namespace BellaNex.Domain.Physics;

// Defines a class representing a pedestrian agent instance within the physics simulation
public class Melvofen_Physics_AgentInstance
{
    // Initializes agent characteristics
    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_Physics_AgentCharacteristics _Characteristics = new Melvofen_Physics_AgentCharacteristics();
    
    // Initializes agent state
    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_Physics_AgentState _State = new Melvofen_Physics_AgentState();
    
    // Initializes agent history
    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_Physics_AgentHistory _History = new Melvofen_Physics_AgentHistory();

    // Initializes agent behavior character
    internal Melvofen_Character character = new Melvofen_Character();

    // Initializes agent seed offset
    internal int SeedOffset = (0);

    // Constructor defining the pedestrian agent
    public Melvofen_Physics_AgentInstance()
    {

    }

    // Constructor defining the pedestrian agent
    public Melvofen_Physics_AgentInstance(Melvofen_Physics_AgentType agentType, int globalSeed, int i, int j) : this(agentType, default, globalSeed, i, j)
    {

    }

    // Constructor defining the pedestrian agent with a starting position
    internal Melvofen_Physics_AgentInstance(Melvofen_Physics_AgentType agentType, Position2D position, int globalSeed, int i, int j)
    {
        // Requests whether agent has behavior characteristics defined by character object
        bool characterEnabled = agentType._BehaviorDefaults._AgentCharacter.IsEnabled;

        // Creates agent characteristics
        _Characteristics = new Melvofen_Physics_AgentCharacteristics(agentType, position, globalSeed, i, j);

        // Sets up agent state with its gate (of departure) position
        _State = new Melvofen_Physics_AgentState(_Characteristics._Gate._Location);

        // Checks whether agent has behavior characteristics defined by character object
        if (characterEnabled)
        {
            // Duplicates selected behavior character (from object)
            character = agentType._BehaviorDefaults._AgentCharacter.DuplicateCharacter();

            // Sets character's plane to agent's current plane
            _State.Orientation = character._Plane;
        }
    }

    // Classifies a ratio into one of three levels
    private static int ClassifyRatio(double value)
    {
        // Clamps given value between zero and one
        double ratio = Math.Max(0.0, Math.Min(1.0, value));

        // Checks whether ratio reaches the upper cutoff
        if (ratio >= ConstantSource.d(41))
        {
            return 0;
        }

        // Checks whether ratio lies under the lower cutoff
        if (ratio < ConstantSource.d(26))
        {
            return 2;
        }

        // Returns the middle level otherwise
        return 1;
    }

    // Classifies a ratio into a path category
    private static PathCategory ClassifyPath(double value)
    {
        // Clamps given value between zero and one
        double ratio = Math.Max(0.0, Math.Min(1.0, value));

        // Checks whether ratio reaches the upper cutoff
        if (ratio >= ConstantSource.d(41))
        {
            return PathCategory.None;
        }

        // Checks whether ratio reaches the second cutoff
        if (ratio >= ConstantSource.d(42))
        {
            return PathCategory.Tertiary;
        }

        // Checks whether ratio reaches the third cutoff
        if (ratio >= ConstantSource.d(43))
        {
            return PathCategory.Primary;
        }

        // Checks whether ratio lies under the lower cutoff
        if (ratio < ConstantSource.d(26))
        {
            return PathCategory.None;
        }

        // Returns the remaining category otherwise
        return PathCategory.Secondary;
    }

    // Checks whether agent has reached the last point of its path
    internal bool IsArrivedAtWaypoint(double tolerance)
    {
        // Requests agent's path
        List<Point3d> path = _Characteristics.Path;

        // Treats a missing or empty path as arrived
        if (path == null || path.Count == 0)
        {
            return true;
        }

        // Computes distance from current location to the end of the path
        double distance = _State._CurrentLocation.DistanceTo(path.Last());

        // Checks whether the end of the path lies within given distance
        return distance <= tolerance;
    }

    // Checks whether agent is within range of its destination but moving away from it
    internal bool IsLeavingRange(double range)
    {
        // Requests current location and destination
        Point3d location = _State._CurrentLocation;
        Point3d destination = _State.Destination;

        // Computes distance from current location to destination
        double distance = location.DistanceTo(destination);

        // Checks whether destination is out of range
        if (!(distance <= range))
        {
            return false;
        }

        // Requests current velocity and direction towards destination
        Vector3d velocity = _State._CurrentVelocity;
        Vector3d toDestination = destination - location;

        // Checks whether velocity points away from destination
        return Vector3d.Multiply(velocity, toDestination) < 0.0;
    }

    // Computes agent's movement for one step from the forces acting on it and stores it as its velocity
    internal Vector3d UpdateLocation(SpatialHashGrid<Melvofen_Physics_AgentInstance> grid, Melvofen_Physics_Environment environment, List<Melvofen_Physics_Program> programs, Melvofen_Physics_SimulationDefaults defaults)
    {
        // Requests agent's location and traits
        Point3d location = _State._CurrentLocation;
        double range = 2.0 * _Characteristics._PersonalSpace;

        // Collects obstacles whose bounds overlap the search box around the agent
        BoundingBox searchBox = new BoundingBox(location - new Vector3d(range, range, range), location + new Vector3d(range, range, range));
        List<int> obstacleIndices = new List<int>();
        for (int index = 0; index < environment._Obstacles.Count; index++)
        {
            if (BoxesOverlap(GetSurfaceBounds(environment, index), searchBox))
            {
                obstacleIndices.Add(index);
            }
        }

        // Seeks current destination
        Vector3d seek = Melvofen_Formulas.ScaledDirection(location, _State.Destination, _Characteristics._BaseVelocity);

        // Sums seek, separation, obstacle avoidance, program attraction and wander
        Vector3d movement = seek + ComputeSeparation(grid) + ComputeObstacleAvoidance(environment, obstacleIndices) + ComputeProgramAttraction(environment.PointIndex, programs, defaults) + ComputeWander(defaults);

        // Weights movement by agent's age, mass and height
        movement *= CurveMath.CombineTriple(_Characteristics._Age, _Characteristics._Mass, _Characteristics._Height, defaults._AgeInfluence, defaults._MassInfluence, defaults._HeightInfluence);

        // Finds an obstacle the movement would end in
        int blocking = FindBlockingObstacle(environment, obstacleIndices, location + movement);

        // Slides along a blocking obstacle, or stops when sliding is blocked too
        if (blocking >= 0)
        {
            Curve obstacle = environment._Obstacles[blocking];
            if (obstacle.ClosestPoint(location, out double parameter))
            {
                Vector3d tangent = obstacle.TangentAt(parameter);
                tangent.Unitize();
                movement = tangent * (movement * tangent);

                if (FindBlockingObstacle(environment, obstacleIndices, location + movement) >= 0)
                {
                    movement = Vector3d.Zero;
                }
            }
            else
            {
                movement = Vector3d.Zero;
            }

            // Counts blocked steps
            SeedOffset += 1;
        }
        else
        {
            SeedOffset = 0;
        }

        _State._CurrentVelocity = movement;
        return movement;
    }

    // Returns index of the first obstacle that contains given point, or -1
    private static int FindBlockingObstacle(Melvofen_Physics_Environment environment, List<int> obstacleIndices, Point3d point)
    {
        foreach (int index in obstacleIndices)
        {
            // Skips obstacles whose bounds don't hold the point
            if (!IsPointInBox(GetSurfaceBounds(environment, index), point))
            {
                continue;
            }

            PointContainment containment = GetPolygonContainment(GetObstaclePolyline(environment, index), point, environment.AbsoluteTolerance);
            if (containment == PointContainment.Inside || containment == PointContainment.Coincident)
            {
                return index;
            }
        }

        return -1;
    }

    // Requests bounding box of a surface of the environment
    private static BoundingBox GetSurfaceBounds(Melvofen_Physics_Environment environment, int index)
    {
        // Sets default bbox for result
        BoundingBox bounds;

        // Requests whether specified bbox is available
        bool available = environment.SurfaceBounds != null && index >= 0 && index < environment.SurfaceBounds.Count;

        // Returns specified bbox, if available
        if (available)
        {
            bounds = environment.SurfaceBounds[index];
            return bounds;
        }

        // Returns unset bbox otherwise
        bounds = BoundingBox.Unset;
        return bounds;
    }

    // Checks whether two bounding boxes overlap
    private static bool BoxesOverlap(BoundingBox first, BoundingBox second)
    {
        // Treats invalid bboxes as overlapping
        if (!first.IsValid || !second.IsValid)
        {
            return true;
        }

        // Compares extents of both bboxes on each axis
        return first.Min.X <= second.Max.X
            && first.Max.X >= second.Min.X
            && first.Min.Y <= second.Max.Y
            && first.Max.Y >= second.Min.Y
            && first.Min.Z <= second.Max.Z
            && first.Max.Z >= second.Min.Z;
    }

    // Checks whether a point lies within a bounding box
    private static bool IsPointInBox(BoundingBox box, Point3d point)
    {
        // Treats an invalid bbox as containing the point
        if (!box.IsValid)
        {
            return true;
        }

        // Compares point coordinates with bbox extents
        return point.X >= box.Min.X
            && point.X <= box.Max.X
            && point.Y >= box.Min.Y
            && point.Y <= box.Max.Y
            && point.Z >= box.Min.Z
            && point.Z <= box.Max.Z;
    }

    // Requests vertices of an obstacle polyline of the environment
    private static Point3d[] GetObstaclePolyline(Melvofen_Physics_Environment environment, int index)
    {
        // Sets default vertices for result
        Point3d[] vertices;

        // Requests whether specified polyline is available
        bool available = environment.ObstaclePolylines != null && index >= 0 && index < environment.ObstaclePolylines.Count;

        // Returns specified polyline, if available
        if (available)
        {
            vertices = environment.ObstaclePolylines[index];
            return vertices;
        }

        // Returns no polyline otherwise
        vertices = null;
        return vertices;
    }

    // Computes containment of a point in a closed polygon
    private static PointContainment GetPolygonContainment(Point3d[] polygon, Point3d point, double tolerance)
    {
        // Checks whether polygon has enough vertices
        if (polygon == null || polygon.Length < 4)
        {
            return PointContainment.Unset;
        }

        // Squares tolerance for distance comparisons
        double squaredTolerance = tolerance * tolerance;

        // Counts polygon vertices
        int length = polygon.Length;

        // Leaves out last vertex when it coincides with the first one
        int count = IsWithinSquaredDistance(polygon[0], polygon[length - 1], squaredTolerance) ? length - 1 : length;

        // Checks whether enough distinct vertices remain
        if (count < 3)
        {
            return PointContainment.Unset;
        }

        // Tracks whether point lies inside (by ray crossing parity)
        bool inside = false;

        // Walks polygon edges
        for (int current = 0, previous = count - 1; current < count; previous = current, current++)
        {
            // Requests edge end points
            Point3d start = polygon[previous];
            Point3d end = polygon[current];

            // Reports point lying on the edge
            if (IsNearSegment(point, start, end, squaredTolerance))
            {
                return PointContainment.Coincident;
            }

            // Checks whether edge spans the point's Y coordinate
            if ((start.Y > point.Y) != (end.Y > point.Y))
            {
                // Computes X coordinate where the edge crosses the point's Y coordinate
                double crossingX = (end.X - start.X) * (point.Y - start.Y) / (end.Y - start.Y) + start.X;

                // Flips parity when the crossing lies right of the point
                if (point.X < crossingX)
                {
                    inside = !inside;
                }
            }
        }

        // Reports containment result
        return inside ? PointContainment.Inside : PointContainment.Outside;
    }

    // Checks whether a point lies within squared distance of a segment (in plan)
    private static bool IsNearSegment(Point3d point, Point3d start, Point3d end, double squaredTolerance)
    {
        // Computes segment direction and squared length
        double dx = end.X - start.X;
        double dy = end.Y - start.Y;
        double squaredLength = dx * dx + dy * dy;

        // Treats a very short segment as a single point
        if (squaredLength <= squaredTolerance)
        {
            return IsWithinSquaredDistance(point, start, squaredTolerance);
        }

        // Projects point onto the segment line
        double parameter = ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / squaredLength;

        // Checks against segment start when projection lies before it
        if (parameter < 0.0)
        {
            return IsWithinSquaredDistance(point, start, squaredTolerance);
        }

        // Checks against segment end when projection lies past it
        if (parameter > 1.0)
        {
            return IsWithinSquaredDistance(point, end, squaredTolerance);
        }

        // Computes closest point on the segment
        double closestX = start.X + parameter * dx;
        double closestY = start.Y + parameter * dy;

        // Checks squared distance to the closest point
        double offsetX = point.X - closestX;
        double offsetY = point.Y - closestY;
        return offsetX * offsetX + offsetY * offsetY <= squaredTolerance;
    }

    // Checks whether two points lie within squared distance of each other (in plan)
    private static bool IsWithinSquaredDistance(Point3d first, Point3d second, double squaredTolerance)
    {
        // Computes coordinate differences
        double dx = first.X - second.X;
        double dy = first.Y - second.Y;

        // Compares squared distance with tolerance
        return dx * dx + dy * dy <= squaredTolerance;
    }

    // Searches neighbors for a compatible agent and starts an interaction with it
    internal bool TryInteractWithNeighbors(List<Melvofen_Physics_AgentInstance> neighbors, Melvofen_Physics_Environment environment, Melvofen_Physics_SimulationDefaults defaults, HashSet<Melvofen_Physics_AgentInstance> available)
    {
        // Requests agent's own traits
        Tuple<int, int> id = _Characteristics._ID;
        double sociability = _Characteristics._Sociability;
        double age = _Characteristics._Age;

        // Computes environment influence on interaction
        double milieuFactor = CurveMath.ComputeEased(environment._Sociability, environment._MilieuDefaults._TimeOfDay, environment._MilieuDefaults._Month, environment._NoiseLevel, defaults._TimeMonthInfluence);

        // Walks neighbors
        for (int index = 0; index < neighbors.Count; index++)
        {
            Melvofen_Physics_AgentInstance other = neighbors[index];

            // Omits self
            if (other._Characteristics._ID == id)
            {
                continue;
            }

            // Omits neighbors that are unavailable or not walking
            if (!available.Contains(other) || other._State._CurrentStatus != AgentStatus.Walking)
            {
                continue;
            }

            // Omits neighbors already met
            if (_History._PreviouslyInteractedAgents.Contains(other))
            {
                continue;
            }

            // Omits neighbors whose age differs too much
            double ageDifference = Math.Abs(age - other._Characteristics._Age);
            if (ageDifference > EasingMapper.Map(defaults._AgeInfluence, 1.0, 0.0, ConstantSource.d(34), ConstantSource.d(29), EasingMapper.Linear))
            {
                continue;
            }

            // Omits neighbors whose sociability differs too much
            double ownSociability = CurveMath.Identity(sociability);
            double otherSociability = other._Characteristics._Sociability;
            double sociabilityDifference = Math.Abs(ownSociability - otherSociability);
            if (!(sociabilityDifference < defaults._SociabilityTolerance))
            {
                continue;
            }

            // Computes interaction probability
            double averageSpread = (_Characteristics.SpeedSpread + other._Characteristics.SpeedSpread) / 2.0;
            double probability = ResponseCalculator.ClampWeight(milieuFactor, averageSpread);

            // Starts interaction by chance
            if (_Characteristics.Random.NextDouble() < probability)
            {
                BeginInteraction(other, defaults);

                // Returns successful interaction
                return true;
            }
        }

        // Returns that no interaction took place
        return false;
    }

    // Creates a copy of the agent
    internal Melvofen_Physics_AgentInstance Clone()
    {
        // Copies characteristics and state
        Melvofen_Physics_AgentInstance copy = new Melvofen_Physics_AgentInstance {
            _Characteristics = _Characteristics.Clone(),
            _State = _State.Clone()
        };

        // Copies behavior character when it is in use
        if (character.IsEnabled)
        {
            // Duplicates behavior character
            copy.character = character.DuplicateCharacter();

            // Copies orientation plane
            copy._State.Orientation = _State.Orientation;
        }

        return copy;
    }

    // Records current location, velocity and status in agent history
    internal void RecordHistory()
    {
        _History._Footpath.Add(_State._CurrentLocation);
        _History._VelocityData.Add(_State._CurrentVelocity);
        _History._SocializationData.Add(StateTextExtensions.ToDisplayText(_State._CurrentStatus));
    }

    // Finds neighbors within agent's personal space
    internal List<Melvofen_Physics_AgentInstance> FindNeighbors(SpatialHashGrid<Melvofen_Physics_AgentInstance> grid)
    {
        // Characterizes agent's neighbors
        List<Melvofen_Physics_AgentInstance> reducedNeighbors;

        // Finds agents within personal space
        reducedNeighbors = grid.GetNearby(this, _Characteristics._PersonalSpace);

        // Returns neighbors
        return reducedNeighbors;
    }

    // Aligns agent to its current velocity
    internal void Advance()
    {
        AlignToVelocity(_State._CurrentVelocity);
    }

    // Turns behavior character geometry towards given direction
    private void AlignToVelocity(Vector3d direction)
    {
        // Skips agents without behavior character
        if (!character.IsEnabled)
        {
            return;
        }

        // Computes horizontal axis perpendicular to direction
        Vector3d axis = Vector3d.CrossProduct(direction, Vector3d.ZAxis);

        // Skips zero direction
        if (direction.IsZero)
        {
            return;
        }

        // Sets plane at agent location facing direction
        Plane plane = new Plane(_State._CurrentLocation, axis, direction);

        // Computes transformation from previous orientation to new plane
        Transform xform = Transform.PlaneToPlane(_State.Orientation, plane);

        // Moves character geometry
        foreach (GeometryBase geometry in character._Geometry)
        {
            geometry.Transform(xform);
        }

        // Stores new orientation
        _State.Orientation = plane;
    }

    // Turns agent towards given point
    private void FaceTowards(Point3d target)
    {
        // Stores heading when agent is not yet active
        if (!_State.IsActive)
        {
            _State.IsActive = true;
            _State.Heading = _State._CurrentVelocity;
        }

        // Computes horizontal direction towards target
        Vector3d direction = target - _State._CurrentLocation;
        direction.Z = 0.0;

        // Skips when direction can't be normalized
        if (!direction.Unitize())
        {
            return;
        }

        // Keeps stored speed, or base speed when none is stored
        double speed = _State.Heading.IsZero ? _Characteristics._BaseVelocity : _State.Heading.Length;

        // Sets velocity towards target
        _State._CurrentVelocity = direction * speed;

        // Aligns agent to new velocity
        Advance();
    }

    // Restores stored velocity after an interaction
    internal void RestoreVelocity()
    {
        // Sets agent walking again
        _State._CurrentStatus = AgentStatus.Walking;

        // Skips agents without stored heading
        if (!_State.IsActive)
        {
            return;
        }

        // Restores stored velocity
        _State._CurrentVelocity = _State.Heading;
        _State.IsActive = false;

        // Aligns agent to restored velocity
        Advance();
    }

    // Computes separation from nearby agents
    private Vector3d ComputeSeparation(SpatialHashGrid<Melvofen_Physics_AgentInstance> grid)
    {
        // Requests agent's traits
        Tuple<int, int> id = _Characteristics._ID;
        double baseVelocity = _Characteristics._BaseVelocity;
        double personalSpace = _Characteristics._PersonalSpace;

        // Finds agents within twice the personal space
        List<Melvofen_Physics_AgentInstance> neighbors = grid.GetNearby(this, 2.0 * personalSpace);

        // Initializes resulting vector
        Vector3d separation = default(Vector3d);

        // Returns zero vector when no agents are nearby
        if (!(neighbors.Count > 0))
        {
            return separation;
        }

        // Adds repulsion from each other agent
        for (int index = 0; index < neighbors.Count; index++)
        {
            if (neighbors[index]._Characteristics._ID == id)
            {
                continue;
            }

            Point3d other = neighbors[index]._State._CurrentLocation;
            Vector3d repulsion = Melvofen_Formulas.RepulsionVector(_State._CurrentLocation, other, baseVelocity, personalSpace / 2.0);
            separation += repulsion;
        }

        return separation;
    }

    // Computes avoidance from nearby obstacles
    private Vector3d ComputeObstacleAvoidance(Melvofen_Physics_Environment environment, List<int> obstacleIndices)
    {
        // Requests agent's traits
        double personalSpace = _Characteristics._PersonalSpace;
        double baseVelocity = _Characteristics._BaseVelocity;

        // Initializes resulting vector
        Vector3d avoidance = default(Vector3d);

        // Adds repulsion from each obstacle close enough
        foreach (int index in obstacleIndices)
        {
            Curve obstacle = environment._Obstacles[index];

            // Finds closest point within twice the personal space
            if (obstacle.ClosestPoint(_State._CurrentLocation, out double parameter, 2.0 * personalSpace))
            {
                Point3d closest = obstacle.PointAt(parameter);
                Vector3d repulsion = Melvofen_Formulas.RepulsionVector(_State._CurrentLocation, closest, baseVelocity, personalSpace);
                avoidance += repulsion;
            }
        }

        return avoidance;
    }

    // Computes attraction towards nearby programs
    private Vector3d ComputeProgramAttraction(RTree tree, List<Melvofen_Physics_Program> programs, Melvofen_Physics_SimulationDefaults defaults)
    {
        // Requests agent's traits
        double personalSpace = _Characteristics._PersonalSpace;
        double baseVelocity = _Characteristics._BaseVelocity;

        // Initializes resulting vector
        Vector3d attraction = default(Vector3d);

        // Sets search range around agent
        double range = ConstantSource.d(34) * personalSpace;
        BoundingBox searchBox = new BoundingBox(_State._CurrentLocation - new Vector3d(range, range, range), _State._CurrentLocation + new Vector3d(range, range, range));

        // Collects programs within search box
        List<int> hits = new List<int>();
        tree.Search(searchBox, (sender, args) => hits.Add(args.Id));

        // Adds pull towards each program within range
        foreach (int index in hits)
        {
            Melvofen_Physics_Program program = programs[index];
            Point3d location = program._Location;
            double distance = _State._CurrentLocation.DistanceTo(location);

            if (distance < ConstantSource.d(34) * personalSpace)
            {
                Vector3d pull = location - _State._CurrentLocation;
                pull.Unitize();
                pull *= baseVelocity * program._Sociability;
                attraction += pull;
            }
        }

        return attraction;
    }

    // Computes a random wander vector in plan
    private Vector3d ComputeWander(Melvofen_Physics_SimulationDefaults defaults)
    {
        // Requests agent's random generator and base velocity
        Random random = _Characteristics.Random;
        double baseVelocity = _Characteristics._BaseVelocity;

        // Draws random horizontal direction
        double x = random.NextDouble() * 2.0 - 1.0;
        double y = random.NextDouble() * 2.0 - 1.0;
        Vector3d wander = new Vector3d(x, y, 0.0);
        wander.Unitize();

        // Scales direction by base velocity and randomness
        wander *= baseVelocity * _Characteristics._Randomness;

        return wander;
    }

    // Starts an interaction between agent and another agent
    private void BeginInteraction(Melvofen_Physics_AgentInstance other, Melvofen_Physics_SimulationDefaults defaults)
    {
        // Sets both agents socializing
        _State._CurrentStatus = AgentStatus.Socializing;
        other._State._CurrentStatus = AgentStatus.Socializing;

        // Counts interaction for both agents
        _History._SocialInteractions += 1;
        other._History._SocialInteractions += 1;

        // Draws interaction duration
        int duration = _Characteristics.Random.Next((int)defaults._InteractionTime.Min, (int)defaults._InteractionTime.Max);
        _State.Index = duration;
        other._State.Index = duration;

        // Remembers both agents as met
        _History._PreviouslyInteractedAgents.Add(other);
        other._History._PreviouslyInteractedAgents.Add(this);

        // Turns agents towards each other
        FaceTowards(other._State._CurrentLocation);
        other.FaceTowards(_State._CurrentLocation);
    }

    // Converts string data
    public override string ToString()
    {
        return "Vacuum: " + "Provided function: ";
    }

    // Holds neighbor lookups of agents
    internal class NeighborCache
    {
        internal Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> PointNeighbors { get; set; } = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();

        internal List<Melvofen_Physics_AgentInstance> Agents { get; set; } = new List<Melvofen_Physics_AgentInstance>();

        internal bool Flagged { get; set; }
    }
}
