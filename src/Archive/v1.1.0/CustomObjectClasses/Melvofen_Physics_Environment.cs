/*
 * Models a walkable site as a boundary curve, obstacle outlines converted from mixed geometry, and
 * a ground mesh remeshed from the boundary minus those outlines. BuildNeighbourMap samples points
 * around offset obstacles, adds program locations, extrudes the obstacles into raycast surfaces
 * kept in Surfaces, and links every pair of points whose straight line is not blocked.
 * CloneWithIndexes copies the environment and builds spatial RTrees over those Surfaces and the
 * program locations, so it reflects the surfaces left by the latest BuildNeighbourMap call.
 * BuildGridCells lays a square grid over the boundary's bounding box and sets GridOrigin.
 * AssignAgentToCell depends on that grid, so BuildGridCells must run first.
 */
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Defaults.Network;
using BellaNex.Utilities;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using DocObjects = Rhino.DocObjects;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Data;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Melvofen_Physics_Environment
    {
        //Public Variables
        [CategoryTag(PersistMode.Always)]
        internal double _Sociability;
        /// <summary>
        /// Stays 0 until SeedNoise runs; clones copy whatever value it holds.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal double _NoiseLevel;
        /// <summary>
        /// Holds the curves converted by the constructor; BuildNeighbourMap uses only the closed
        /// ones.
        /// </summary>
        [CategoryTag(PersistMode.Always)]
        internal List<Curve> _Obstacles = new List<Curve>();
        [CategoryTag(PersistMode.Always)]
        internal Curve _Boundary;
        [CategoryTag(PersistMode.Always)]
        internal Mesh _GroundSurface;
        [CategoryTag(PersistMode.Always)]
        internal Melvofen_Physics_MilieuDefaults _MilieuDefaults;
        /// <summary>
        /// Only set on clones made by CloneWithIndexes, where each entry's id is the surface's
        /// position in Surfaces; null on environments built by the constructors.
        /// </summary>
        internal RTree SurfaceIndex;
        /// <summary>
        /// Only set by CloneWithIndexes; it holds program locations keyed by their position in the
        /// programs list given to that method.
        /// </summary>
        internal RTree AgentIndex;
        /// <summary>
        /// Replaced wholesale by each BuildNeighbourMap call with one extruded surface per closed
        /// obstacle that extruded successfully.
        /// </summary>
        internal List<Surface> Surfaces = new List<Surface>();
        /// <summary>
        /// Used as a divisor in BuildGridCells and AssignAgentToCell, so it must be positive; cells
        /// are GridCellSize by GridCellSize squares.
        /// </summary>
        internal double GridCellSize = 1.00;
        /// <summary>
        /// Set by BuildGridCells to the lower-left corner of the boundary's bounding box; agent
        /// positions are measured from it.
        /// </summary>
        internal Point3d GridOrigin;
        #region Optimization Temporary

        /// <summary>
        /// Null until BuildGridCells runs; Tuple keys compare by value, so a new Tuple(2, 3) finds
        /// the cell stored under (2, 3).
        /// </summary>
        internal Dictionary<Tuple<int, int>, GridCellClass> GridCells;
        #endregion

        //Constructors
        public Melvofen_Physics_Environment()
        {

        }
        public Melvofen_Physics_Environment(double sociability, List<GeometryBase> obstacleGeometry, Curve boundary, Melvofen_Physics_MilieuDefaults milieuDefaults)
        {
            // Set sociability parameter of the environment
            _Sociability = sociability;

            // Set the environment Milieu Settings
            _MilieuDefaults = milieuDefaults;

            // Set the boundary of the environment
            _Boundary = boundary;

            // Set the obstacles of the environment
            for (int counter = 0; counter < obstacleGeometry.Count; counter++)
            {
                GeometryBase geoObstacle = obstacleGeometry[counter];
                // Breps are tried first, then meshes, curves, SubDs and extrusions in that order;
                // geometry matching none of these types is skipped.
                Brep brpObstacle = geoObstacle as Brep;
                Curve crvObstacle;
                if (brpObstacle != null){crvObstacle = CurveGeometry.GeometryToCurve(brpObstacle);}
                else
                {
                    //Check Other Types
                    Mesh? meshObstacle = geoObstacle as Mesh;
                    Curve? curveObstacle = geoObstacle as Curve;
                    SubD? subDObstacle = geoObstacle as SubD;
                    Extrusion? extrusionObstacle = geoObstacle as Extrusion;
                    if (meshObstacle != null) { crvObstacle = CurveGeometry.GeometryToCurve(meshObstacle); }
                    else if (curveObstacle != null) { crvObstacle = CurveGeometry.GeometryToCurve(curveObstacle); }
                    else if (subDObstacle != null) { crvObstacle = CurveGeometry.GeometryToCurve(subDObstacle); }
                    else if (extrusionObstacle != null) { crvObstacle = CurveGeometry.GeometryToCurve(extrusionObstacle); }
                    else continue;
                }

                // A conversion that yields null is dropped, so _Obstacles can end up with fewer
                // curves than obstacleGeometry.
                if (crvObstacle != null)
                {
                    _Obstacles.Add(crvObstacle);
                }
            }

            // The ground mesh is the boundary with the obstacle outlines cut out, built with the
            // milieu grid size as its third argument, so it depends on the obstacles gathered
            // above.
            _GroundSurface = CurveGeometry.RemeshBooleanDifference(boundary, _Obstacles, milieuDefaults._GridSize);
        }

        //Methodologies
        //Delegated Methodologies
        internal Dictionary<Point3d, List<Point3d>> BuildNeighbourMap(List<Melvofen_Physics_Program> programs, double nodeDensity)
        {
            // Generate Uniformly Distributed Control Points
            object syncLock = new object();
            List<Point3d> controlPoints = new List<Point3d>();
            List<Surface> raycastSurfaces = new List<Surface>();
            Dictionary<int, List<Point3d>> concurrentControlPoints = new Dictionary<int, List<Point3d>>();
            Dictionary<int, Surface> obstacleSurfaces = new Dictionary<int, Surface>();

            // Each obstacle is handled on its own thread. Results are stored under the obstacle's
            // index so their order can be restored after the loop. The two shared dictionaries are
            // only touched inside syncLock.
            Parallel.For(0, _Obstacles.Count, index =>
            {
                // Only closed obstacles are processed
                if (_Obstacles[index].IsClosed)
                {
                    // The original obstacle is kept for the extrusion
                    Curve originalObstacle = _Obstacles[index];
                    
                    // Create a potentially filleted curve
                    Curve? offsetObstacle = CurveGeometry.FilletCorners(originalObstacle, nodeDensity / 2);
                    // Falls back to the unfilleted curve when FilletCorners returns null.
                    Curve boundaryCurve = offsetObstacle != null ? offsetObstacle : originalObstacle;

                    // Calculate the area centroid
                    AreaMassProperties center = AreaMassProperties.Compute(boundaryCurve);
                    Point3d boundingBoxCenter = center.Centroid;
                    // The centroid's containment picks the offset sign. With nodeDensity 2, a
                    // centroid inside the curve gives -2 and one outside gives +2, because a
                    // negative distance flips the side toward the direction point.
                    PointContainment containmentResult = boundaryCurve.Contains(boundingBoxCenter, Plane.WorldXY,
                        RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    bool inward = containmentResult == PointContainment.Inside;
                    double offsetDistance;
                    if (inward) { offsetDistance = -nodeDensity; }
                    else { offsetDistance = nodeDensity; }
                    Curve[] offsetCurves = boundaryCurve.Offset(boundingBoxCenter,
                        Vector3d.ZAxis, offsetDistance,
                        RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Sharp);

                    // Offset can split one outline into several curves; points from all of them
                    // are gathered under the same obstacle index.
                    for (int index1 = 0; index1 < offsetCurves.Length; index1++)
                    {
                        // Check if the offset curve is null
                        if (offsetCurves[index1] != null)
                        {
                            // Generate the points along the curve for the resulting offset curve
                            List<Point3d> Discontinuities = SamplePointsAlongCurve(offsetCurves[index1]);

                            // Evaluate the points and create a list of points within the domain of the bounds
                            List<Point3d> tempPoints = new List<Point3d>();
                            foreach (Point3d point in Discontinuities)
                            {
                                // Only points strictly inside the site boundary become control
                                // points; points lying on the boundary are dropped as well as
                                // those outside.
                                PointContainment containment = _Boundary.Contains(point, Plane.WorldXY,
                                    RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                                bool isInsideBoundary = containment == PointContainment.Inside;
                                if (isInsideBoundary)
                                {
                                    tempPoints.Add(point);
                                }
                            }

                            lock (syncLock)
                            {
                                if (!concurrentControlPoints.ContainsKey(index))
                                {
                                    concurrentControlPoints.Add(index, tempPoints);
                                }
                                else
                                {
                                    concurrentControlPoints[index].AddRange(tempPoints);
                                }
                            }
                        }
                    }

                    // Create an extrusion (for bidirectional raycasting)
                    Surface? originalSurface = Surface.CreateExtrusion(originalObstacle, 1 * Vector3d.ZAxis);
                    // The extrusion grows one unit upward from the curve and is then shifted down
                    // one unit, so the surface spans from one unit below the curve's plane up to
                    // that plane.
                    originalSurface?.Transform(Transform.Translation(-Vector3d.ZAxis * 1));
                    lock (syncLock)
                    {
                        // Check if Extrusion was Created
                        if (originalSurface != null)
                        {
                            // Add surface from the original curve to the list of obstacle surfaces
                            obstacleSurfaces.Add(index, originalSurface);
                        }
                    }
                }
            });

            // Flattening in obstacle-index order makes the control point order independent of
            // thread scheduling.
            controlPoints = concurrentControlPoints
                .OrderBy(entry => entry.Key)
                .SelectMany(entry => entry.Value)
                .ToList();

            raycastSurfaces = obstacleSurfaces
                .OrderBy(entry => entry.Key)
                .Select(entry => entry.Value)
                .ToList();
            // Kept on the instance so CloneWithIndexes can later copy and index these surfaces.
            Surfaces = raycastSurfaces;

            // Add the program locations as control points
            foreach (var program in programs)
            {
                // Contains compares Point3d values exactly, so a program is only skipped when its
                // location matches an existing point coordinate for coordinate.
                if (!controlPoints.Contains(program._Location))
                {
                    controlPoints.Add(program._Location);
                }
            }
            Dictionary<Point3d, List<Point3d>> networkNodes = new Dictionary<Point3d, List<Point3d>>();

            #region OptimizationCode

            Dictionary<Point3d, List<Point3d>> visibleNodes = new Dictionary<Point3d, List<Point3d>>();
            
            // Every point is tested against every other point, so n control points cost up to
            // n×(n−1) ray shots.
            Parallel.For(0, controlPoints.Count, index =>
            {
                List<Point3d> nodesDirectional = new List<Point3d>();
                Vector3d raycastVector;
                for (int index1 = 0; index1 < controlPoints.Count; index1++)
                {
                    Point3d origin = controlPoints[index];
                    Point3d target = controlPoints[index1];
                    double distance = origin.DistanceTo(target);
                    // Skips the point itself and any point within model tolerance of it.
                    if (distance <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                    {
                        continue;
                    }

                    raycastVector = new Vector3d(target.X - origin.X,
                        target.Y - origin.Y, target.Z - origin.Z);
                    Ray3d Ray = new Ray3d(origin, raycastVector);
                    // With one reflection allowed, the returned array holds the first surface hit,
                    // or is empty if the ray misses every obstacle surface.
                    Point3d[] PrimaryIntersection =
                        Intersection.RayShoot(Ray, raycastSurfaces, 1);
                    // A target counts as visible when nothing is hit, or when the first hit lies
                    // beyond it. With the target 5 away, a hit at 8 keeps it and a hit at 3 blocks
                    // it.
                    if (PrimaryIntersection.Length == 0)
                    {
                        nodesDirectional.Add(target);
                    }
                    else if (distance < origin.DistanceTo(PrimaryIntersection[0]))
                    {
                        nodesDirectional.Add(target);
                    }
                }

                // Identical control points share one key, so their neighbour lists are merged with
                // AddRange rather than replaced.
                lock (visibleNodes)
                {
                    if (!visibleNodes.ContainsKey(controlPoints[index]))
                    {
                        visibleNodes.Add(controlPoints[index], new List<Point3d>(nodesDirectional));
                    }
                    else
                    {
                        visibleNodes[controlPoints[index]].AddRange(nodesDirectional);
                    }
                }
            });

            networkNodes = visibleNodes;

            #endregion

            // Return the evaluated network nodes
            return networkNodes;
        }
        internal void BuildGridCells()
        {
            // Create the global bounding domain for the point evaluation algorithm
            BoundingBox boundingDomain = _Boundary.GetBoundingBox(Plane.WorldXY);

            // Prepare the dimensions for the spatial grid
            double spatialLowerLimitX = boundingDomain.Min.X;
            double spatialUpperLimitX = boundingDomain.Max.X;
            // Ceiling covers any partial strip at the edge. A width of 10.5 with cell size 1 gives
            // 11 columns, reaching 11 units from the origin.
            int spatialGridCellCountX = (int)Math.Ceiling((spatialUpperLimitX - spatialLowerLimitX) / GridCellSize);
            double spatialLowerLimitY = boundingDomain.Min.Y;
            double spatialUpperLimitY = boundingDomain.Max.Y;
            int spatialGridCellCountY = (int)Math.Ceiling((spatialUpperLimitY - spatialLowerLimitY) / GridCellSize);

            // Update the Milieu Datastructure
            GridOrigin = new Point3d(spatialLowerLimitX, spatialLowerLimitY, 500.00);

            // Create the grid dictionary
            Dictionary<Tuple<int, int>, GridCellClass> grid = new Dictionary<Tuple<int, int>, GridCellClass>();

            // Cells are added row by row, but the dictionary is looked up by key, so insertion
            // order does not matter to callers.
            for (int gridPositionY = 0; gridPositionY < spatialGridCellCountY; gridPositionY++)
            {
                for (int gridPositionX = 0; gridPositionX < spatialGridCellCountX; gridPositionX++)
                {
                    // Each cell is placed at its lower-left corner, at the fixed height 500 also
                    // used for GridOrigin.
                    double cPosX = spatialLowerLimitX + (gridPositionX * GridCellSize);
                    double cPosY = spatialLowerLimitY + (gridPositionY * GridCellSize);
                    Tuple<int, int> gridIndices = new Tuple<int, int>(gridPositionX, gridPositionY);
                    Point3d cPosPt = new Point3d(cPosX, cPosY, 500.00);
                    grid.Add(gridIndices, new GridCellClass(cPosPt));
                }
            }

            // Set the updated grid to the broader physics environment
            GridCells = grid;
        }
        internal void AssignAgentToCell(Melvofen_Physics_AgentInstance agent)
        {
            Point3d sPosPt = agent._State._CurrentLocation;

            // The int cast truncates toward zero. An offset of 2.7 cells gives column 2, and
            // offsets between −1 and 0 also give column 0.
            int gridPositionX = (int)((sPosPt.X - GridOrigin.X) / GridCellSize);
            int gridPositionY = (int)((sPosPt.Y - GridOrigin.Y) / GridCellSize);
            Tuple<int, int> GridIndices = new Tuple<int, int>(gridPositionX, gridPositionY);
            if (ReferenceEquals(agent._State._GridCellKey, GridIndices))
            {
                return;
            }

            // Move the agent from its previous cell to the current cell
            GridCells[agent._State._GridCellKey]._Agents.Remove(agent);
            // The indexer throws on a missing key, so both the agent's previous key and the new
            // key must already exist in GridCells. The agent is removed from the old cell before
            // its key is overwritten.
            agent._State._GridCellKey = GridIndices;
            GridCells[GridIndices]._Agents.Add(agent);
        }
        internal Dictionary<int, Mirivel_Physics_GroundCell> BuildGroundCells()
        {
            // Prepare the Dictionary
            Dictionary<int, Mirivel_Physics_GroundCell> melvofenGroundCells = new Dictionary<int, Mirivel_Physics_GroundCell>();

            // Create the Melvofen Ground Cells
            for (int index = 0; index < _GroundSurface.Faces.Count; index++)
            {
                // Create the Ground Cell
                Mirivel_Physics_GroundCell melvofenGroundCell = new Mirivel_Physics_GroundCell(_GroundSurface, index);
                // Each ground cell is keyed by its face index in the ground mesh, from 0 to face
                // count minus 1.
                melvofenGroundCells.Add(index, melvofenGroundCell);
            }

            // Return the Ground Cells
            return melvofenGroundCells;
        }
        /// <summary>
        /// The clone gets its own copies of the boundary, ground mesh, obstacles and surfaces.
        /// _MilieuDefaults is shared by reference, and the grid and GridOrigin are not carried
        /// over.
        /// </summary>
        internal Melvofen_Physics_Environment CloneWithIndexes(List<Melvofen_Physics_Program> programs)
        {
            //Prepare the Environment
            Melvofen_Physics_Environment duplicate = new Melvofen_Physics_Environment
            {
                _Sociability = this._Sociability,
                _NoiseLevel = this._NoiseLevel,
                _Obstacles = new List<Curve>(),
                Surfaces = new List<Surface>(),
                _Boundary = this._Boundary.DuplicateCurve(),
                _GroundSurface = this._GroundSurface.DuplicateMesh(),
                GridCellSize = this.GridCellSize,
                _MilieuDefaults = this._MilieuDefaults
            };
            foreach (var curve in this._Obstacles) { duplicate._Obstacles.Add(curve.DuplicateCurve()); }
            // Each surface's Duplicate result is cast back to Surface, keeping duplicate.Surfaces
            // in the same order as Surfaces.
            foreach (var surface in this.Surfaces) { duplicate.Surfaces.Add(surface.Duplicate() as Surface); }
            RTree srfObstacleShortKey = new RTree();
            for (int index = 0; index < this.Surfaces.Count; index++)
            {
                // Bounding boxes come from this instance's Surfaces. Since the copies keep the
                // same order, each stored index also addresses the matching surface in
                // duplicate.Surfaces.
                BoundingBox worldEvaluation = Surfaces[index].GetBoundingBox(false);
                srfObstacleShortKey.Insert(worldEvaluation, index);
            }

            duplicate.SurfaceIndex = srfObstacleShortKey;
            RTree wayPtShortKey = new RTree();
            for (int index = 0; index < programs.Count; index++)
            {
                // Program locations are inserted as points; the stored id is the program's index
                // in the list passed in, not a reference to the program.
                wayPtShortKey.Insert(programs[index]._Location, index);
            }
            duplicate.AgentIndex = wayPtShortKey;

            //Return the duplicate
            return duplicate;
        }
        //Helper Methodologies
        internal List<Point3d> SamplePointsAlongCurve(Curve curve)
        {
            //Get Actual Points on Curve
            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;
            // The curve start is always the first sample. Each further parameter is the next place
            // where the tangent breaks, so a polyline yields its start and its corner vertices.
            List<double> Params = new List<double> { t0 };
            bool segmentExists = true;
            while (segmentExists)
            {
                // Each search begins at the last break found, so the loop advances along the curve
                // and stops when GetNextDiscontinuity reports no more breaks before t1.
                segmentExists = curve.GetNextDiscontinuity(Continuity.C1_locus_continuous, t0, t1, out double t2);
                if (segmentExists)
                {
                    Params.Add(t2);
                    t0 = t2;
                }
            }

            // Prepare the Points
            List<Point3d> points = new List<Point3d>();

            // One point is evaluated per collected parameter, in parameter order.
            for (int counter = 0; counter < Params.Count; counter++)
            {
                Point3d boundaryPoint = curve.PointAt(Params[counter]);
                points.Add(boundaryPoint);
            }

            // Return the Points
            return points;
        }
        //Drafting Code
        internal void SeedNoise(int seed)
        {
            // Create a static seeding methodology
            Random seedGen = new Random(seed);
            // ParameterAt maps the random fraction onto the noise domain. For a domain of 2 to 6,
            // a draw of 0.25 gives 3, and the same seed always yields the same noise level.
            _NoiseLevel = _MilieuDefaults._NoiseDomain.ParameterAt(seedGen.NextDouble());
        }

        //Utility Methodologies
        public override string ToString()
        {
            return "";
        }
    }
}
