/*
 * Models a flat site made of a boundary curve, obstacles reduced to curves, a quad ground mesh,
 * rulesets and external data. The main constructor converts each obstacle, meshes the ground
 * around the converted obstacles and caches obstacle polylines, in that order.
 * BuildPointNeighbours builds a visibility graph between points offset around closed obstacles and
 * program locations. It tests sight lines against extruded obstacle walls and against the
 * boundary, and as a side effect it refills Surfaces. CloneWithIndexes deep-copies the geometry
 * and builds RTree indexes over Surfaces and program locations. A clone taken before
 * BuildPointNeighbours has run therefore gets an empty surface index.
 */
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Special;
using BellaNex.Domain.Common;
using BellaNex.Domain.Network;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using BellaNex.Infrastructure.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.GUI.Base;
using BellaNex.Defaults.Physics;

namespace BellaNex.Domain.Physics
{
    public class Melvofen_Physics_Environment
    {
        [FieldKey(PersistMode2.Default2)]internal double _Sociability;
        [FieldKey(PersistMode2.Default2)]internal double _NoiseLevel;
        [FieldKey(PersistMode2.Default2)]internal Curve _Boundary;
        [FieldKey(PersistMode2.Default2)]internal Mesh _GroundSurface;
        [FieldKey(PersistMode2.Default2)]internal Melvofen_Physics_MilieuDefaults _MilieuDefaults;
        /// <summary>
        /// Neither constructor sets this; CloneWithIndexes builds it with ids equal to positions in
        /// Surfaces.
        /// </summary>
        internal RTree SurfaceIndex;
        /// <summary>
        /// Ids are positions in the programTypes list passed to CloneWithIndexes, so a hit must be
        /// resolved against that same list in the same order.
        /// </summary>
        internal RTree PointIndex;
        [FieldKey(PersistMode2.Default2)]internal List<Curve> _Obstacles = new List<Curve>();
        [FieldKey(PersistMode2.Default2)]internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();
        [FieldKey(PersistMode2.Default2)]internal List<Melvofen_ExternalData> _ExternalData = new List<Melvofen_ExternalData>();
        /// <summary>
        /// One slot per obstacle, null where the obstacle is open or its extrusion failed, so
        /// positions match _Obstacles.
        /// </summary>
        internal List<Surface> Surfaces = new();
        /// <summary>
        /// Parallel to Surfaces, holding BoundingBox.Unset for each null slot so positions still
        /// line up.
        /// </summary>
        internal List<BoundingBox> SurfaceBounds = new();
        /// <summary>
        /// One entry per obstacle, null for curves that are not closed polylines.
        /// </summary>
        internal List<Point3d[]> ObstaclePolylines = new();
        internal double AbsoluteTolerance = ConstantSource.d(11);
        internal double AngleTolerance = ConstantSource.d(12);

        public Melvofen_Physics_Environment() { }
        /// <summary>
        /// The model tolerances replace the field initialisers. Null rulesets or external data
        /// become empty lists, so later loops need no null checks.
        /// </summary>
        public Melvofen_Physics_Environment(double sociability, List<GeometryBase> obstacleGeometry, Curve boundary, Melvofen_Physics_MilieuDefaults milieuDefaults, double modelAbsoluteTolerance, double modelAngleToleranceRadians, List<Melvofen_Ruleset> rulesets = null, List<Melvofen_ExternalData> externalData = null)
        {
            _Sociability = sociability;
            AbsoluteTolerance = modelAbsoluteTolerance;
            _Boundary = boundary;
            AngleTolerance = modelAngleToleranceRadians;
            _MilieuDefaults = milieuDefaults;
            _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
            _ExternalData = externalData ?? new List<Melvofen_ExternalData>();

            for (int i = 0; i < obstacleGeometry.Count; i++)
            {
                GeometryBase geo1 = obstacleGeometry[i];
                GeometryBase geo2 = null;

                Brep brepTest = geo1 as Brep;
                Mesh meshTest = geo1 as Mesh;
                Curve curveTest = geo1 as Curve;
                SubD subDTest = geo1 as SubD;
                Extrusion ExtrusionTest = geo1 as Extrusion;

                // Each supported type goes to its own conversion overload, with mesh and SubD also
                // taking the tolerance. Any other type, and any null conversion result, leaves
                // that obstacle out.
                switch (geo1)
                {
                    case Brep when brepTest != null:
                        geo2 = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(brepTest);
                        break;
                    case Mesh when meshTest != null:
                        geo2 = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(meshTest, modelAbsoluteTolerance);
                        break;
                    case Curve when curveTest != null:
                        geo2 = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(curveTest);
                        break;
                    case SubD when subDTest != null:
                        geo2 = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(subDTest, modelAbsoluteTolerance);
                        break;
                    case Extrusion when ExtrusionTest != null:
                        geo2 = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(ExtrusionTest);
                        break;
                    default:
                        geo2 = null;
                        break;
                }
                if (geo2 != null)
                    _Obstacles.Add(geo2 as Curve);
            }
            // Has to run after the loop, because the ground mesh is cut from the boundary together
            // with the converted obstacles at the defaults' grid size.
            _GroundSurface = GeometryHelpers2.CurveToQuadMesh(boundary, _Obstacles, milieuDefaults._GridSize, modelAbsoluteTolerance);
            // Also follows the loop, since the cache gets one entry for each curve in _Obstacles.
            CachePolylines();
        }

        /// <summary>
        /// Collects candidate points: the corners of offsets around each closed obstacle, plus
        /// program locations inside the boundary. It then links every pair that can see each other
        /// past the obstacle walls without crossing the boundary. Each point maps to its visible
        /// partners.
        /// </summary>
        internal Dictionary<Point3d, List<Point3d>> BuildPointNeighbours
            (List<Melvofen_Physics_Program> programTypes, double distanceFromObstacle)
        {
            // Guards the two dictionaries below, which the parallel obstacle loop writes into.
            var rm = new object();
            Dictionary<int, Surface> surfaceByIndex = new Dictionary<int, Surface>();
            Dictionary<int, List<Point3d>> indexNakeDict = new Dictionary<int, List<Point3d>>();

            // Obstacles are processed in parallel and results are keyed by obstacle index, so they
            // can be put back in order afterwards. Open obstacles contribute neither a wall nor
            // points.
            Parallel.For(0, _Obstacles.Count, j =>
            {
                Curve obstacle = _Obstacles[j];
                if (obstacle.IsClosed == true)
                {
                    // Extrudes the curve 9 units up and then moves it down 6. A curve lying at z =
                    // 0 therefore gives a wall from z = -6 to z = 3, which straddles the
                    // obstacle's plane for the ray tests below.
                    var testSurf = Surface.CreateExtrusion(obstacle, 9 * Vector3d.ZAxis);
                    //fixes the height top
                    if (testSurf != null)
                    {
                        testSurf.Transform(Transform.Translation(-Vector3d.ZAxis * 6));
                        lock (rm)
                        { surfaceByIndex[j] = testSurf; }
                    }

                    //get offset curve 
                    Curve blownOffCrv = GeometryHelpers2.FilletCurveCorners(obstacle, distanceFromObstacle / 1.25, AbsoluteTolerance, AngleTolerance);
                    //in case something went wrong
                    var tempCurve = blownOffCrv != null ? blownOffCrv : obstacle;
                    // Corners were first rounded with radius distanceFromObstacle / 1.25, so 2.0
                    // gives 1.6, falling back to the raw curve if that failed. If area properties
                    // cannot be computed, the obstacle adds no points, although its wall is kept.
                    var blownOffCrvAreaProps = AreaMassProperties.Compute(tempCurve);
                    if (blownOffCrvAreaProps != null)
                    {
                        var blownOffCrvCentreProps = blownOffCrvAreaProps.Centroid;
                        // The sign of the offset distance depends on whether the centroid falls
                        // inside the curve. This flips which side of the centroid the offset lands
                        // on, because the centroid is also passed as the direction point.
                        PointContainment pointContainment = tempCurve.Contains(blownOffCrvCentreProps, Plane.WorldXY, AbsoluteTolerance);
                        int invertABoolean;
                        if (pointContainment == PointContainment.Inside) invertABoolean = 1; else invertABoolean = 0;
                        double distance;
                        if (invertABoolean == 1) distance = -distanceFromObstacle; else distance = distanceFromObstacle;
                        // The offset may split into several curves; each is sampled, and all of
                        // them add to the same obstacle index.
                        var offsetCurve = tempCurve.Offset(blownOffCrvCentreProps, Vector3d.ZAxis,
                         distance, AbsoluteTolerance, CurveOffsetCornerStyle.Sharp);
                        if (offsetCurve != null && offsetCurve.Length > 0)
                        {
                            foreach (var curve in offsetCurve)
                            {
                                if (curve != null)
                                {
                                    // Keeps the start and each kink of the offset curve, and drops
                                    // any that lie outside the boundary.
                                    var outputLocations = SampleCurvePoints(curve);
                                    List<Point3d> outputBakedLocations = new List<Point3d>();
                                    foreach (var outputLocation in outputLocations)
                                    {
                                        if (_IsInBoundary(outputLocation) is true) outputBakedLocations.Add(outputLocation);
                                    }

                                    lock (rm)
                                    {
                                        if (indexNakeDict.ContainsKey(j) != true)
                                            { indexNakeDict.Add(j, outputBakedLocations); }
                                        else { indexNakeDict[j].AddRange(outputBakedLocations); }
                                    }
                                }
                            }
                        }
                    }
                }
            });

            // Sort and extract both the offset points and the obstacle surfaces
            var sortedKeys = indexNakeDict
                .OrderBy(kvp => kvp.Key) // Ensure sorted order
                .SelectMany(kvp => kvp.Value)
                .ToList();

            // Only the walls that exist are kept here, in obstacle order; ray shooting needs no
            // index alignment.
            var sortedNakes = surfaceByIndex
                .OrderBy(kvp => kvp.Key) // Ensure sorted order
                .Select(kvp => kvp.Value) // Extract Surface values
                .ToList();

            // Unlike sortedNakes, this keeps a null for each obstacle without a wall, so positions
            // match _Obstacles; CloneWithIndexes later uses those positions as RTree ids.
            Surfaces = Enumerable.Range(0, _Obstacles.Count)
                .Select(i => surfaceByIndex.TryGetValue(i, out Surface surface) ? surface : null)
                .ToList();

            // Add the unique agent locations inside the boundary
            foreach (var program in programTypes)
            {
                // Program locations outside the boundary are left out. The duplicate check is
                // exact Point3d equality, so two nearly equal locations are both added.
                if (_IsInBoundary(program._Location) == false) continue;
                if (sortedKeys.Contains(program._Location) == false)
                    sortedKeys.Add(program._Location);
            }

            Dictionary<Point3d, List<Point3d>> pointDictionary = new Dictionary<Point3d, List<Point3d>>();

            // Each point gets its own neighbour list and lock, because one parallel iteration
            // writes to both ends of a pair.
            int pointCount = sortedKeys.Count;
            List<Point3d>[] neighbours = new List<Point3d>[pointCount];
            object[] locks = new object[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                neighbours[i] = new List<Point3d>();
                locks[i] = new object();
            }

            // Iteration i only pairs with later points, so each unordered pair is tested once; 100
            // points give 4950 tests. Neighbour order within a list depends on thread scheduling.
            Parallel.For(0, pointCount, i =>
            {
                Point3d originNake = sortedKeys[i];
                for (int sum = i + 1; sum < pointCount; sum++)
                {
                    Point3d nodeNake = sortedKeys[sum];
                    double distance = originNake.DistanceTo(nodeNake);
                    // Two points within AbsoluteTolerance of each other get no edge.
                    bool nakeBool = distance <= AbsoluteTolerance;
                    if (nakeBool == false)
                    {
                        Vector3d directionNake = new Vector3d(
                            nodeNake.X - originNake.X, nodeNake.Y - originNake.Y, nodeNake.Z - originNake.Z
                        );
                        Ray3d rayCheck = new Ray3d(originNake, directionNake);
                        // Shoots from the origin toward the other point against the walls. The
                        // pair stays visible if nothing is hit, or if the first hit lies farther
                        // away than the target: with a target 5 away, a hit at 7 keeps the pair,
                        // while a hit at 3 drops it.
                        Point3d[] intersection = Intersection.RayShoot(rayCheck, sortedNakes, 1);

                        bool chk = intersection.Length == 0 ? true : (distance < originNake.DistanceTo(intersection[0])) ? true : false;
                        if (chk == false) { continue; }
                        // A pair that passes the wall test must also not cross the boundary.
                        if (_CanNakeReach(originNake, nodeNake) == false) { continue; }

                        lock (locks[i]) { neighbours[i].Add(nodeNake); }

                        lock (locks[sum]) { neighbours[sum].Add(originNake); }
                    }
                }
            });

            // If the same point appears twice in sortedKeys, the later list replaces the earlier
            // one in the dictionary.
            for (int i = 0; i < pointCount; i++)
                pointDictionary[sortedKeys[i]] = neighbours[i];
            return pointDictionary;
        }

        /// <summary>
        /// Rebuilds ObstaclePolylines from _Obstacles as vertex arrays, keeping a null slot for
        /// each curve that cannot be used.
        /// </summary>
        internal void CachePolylines()
        {
            static Point3d[] ConvertObstacleCurveToNode(Curve rawCrv)
            {
                //1 gets the curve polyline and checks that it's a closed one
                if (rawCrv == null) return null;
                // Only closed polylines with at least 4 vertices are accepted. A closed triangle
                // stores its start point again at the end, giving 4, so it is the smallest
                // accepted shape.
                if (rawCrv.TryGetPolyline(out Polyline crv) == false || crv.IsClosed == false || crv.Count < 4)
                    return null;

                Point3d[] nodes = new Point3d[crv.Count];
                for (int i = 0; i < crv.Count; ++i)
                {
                    nodes[i] = crv[i];
                }
                return nodes;
            }

            // Starts from an empty list so repeated calls never append twice.
            ObstaclePolylines = new List<Point3d[]>(_Obstacles.Count);
            foreach (Curve obstacle in _Obstacles)
            {
                ObstaclePolylines.Add(ConvertObstacleCurveToNode(obstacle));
            }
        }

        private bool _IsInBoundary(Point3d query)
        {
            // Coincident counts as inside, so points lying on the boundary are kept.
            var containingWorldBoundaryBool = _Boundary.Contains(query, Plane.WorldXY, AbsoluteTolerance);
            bool boundaryBool;

            //checks to see if the boundary contains the point
            if (containingWorldBoundaryBool == PointContainment.Coincident || containingWorldBoundaryBool == PointContainment.Inside)
                boundaryBool = true;
            else
                boundaryBool = false;
            return boundaryBool;
        }

        /// <summary>
        /// Returns false when the straight segment between the points meets the boundary anywhere
        /// except within tolerance of its own ends. A segment whose end touches the boundary
        /// therefore still counts as reachable.
        /// </summary>
        private bool _CanNakeReach(Point3d start,
            Point3d end)
        {
            double vertex = AbsoluteTolerance;
            using (var ln = new LineCurve(start, end))
            {
                // The absolute tolerance serves as both the intersection and the overlap
                // tolerance.
                CurveIntersections vertexInteresection =
                    Intersection.CurveCurve(ln, _Boundary, vertex, vertex);

                //If curves overlap or intersect, it's not a line of sight
                if (vertexInteresection == null || vertexInteresection.Count == 0)
                    return true;
                else
                {
                    // A LineCurve's domain runs from 0 to its length. With length 10 and tolerance
                    // 0.01, a hit at t = 0.005 is ignored, but a hit at t = 5 blocks.
                    var intersectionMeasure = ln.Domain;
                    foreach (var f in vertexInteresection)
                    {
                        // An overlap blocks if either of its end parameters lies strictly inside
                        // the trimmed domain. An overlap that starts and ends within tolerance of
                        // both segment ends passes.
                        if (f.IsOverlap)
                        {
                            var overlap = f.OverlapA;
                            var x1 = overlap.T0 > intersectionMeasure.Min + vertex &&
                                overlap.T0 < intersectionMeasure.Max - vertex;
                            if (x1 == true) return false;

                            var x2 = overlap.T1 > intersectionMeasure.Min + vertex &&
                                overlap.T1 < intersectionMeasure.Max - vertex;
                            if (x2 == true) return false;
                        }
                        else
                        {
                            var chkMeas = f.ParameterA;
                            var x5 = chkMeas > intersectionMeasure.Min + vertex &&
                                chkMeas < intersectionMeasure.Max - vertex;
                            if (x5 == true) return false;
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Makes one ground cell per face of the ground mesh, keyed by face index. It needs
        /// _GroundSurface, which only the full constructor sets here.
        /// </summary>
        internal Dictionary<int, Melvofen_Physics_GroundCell> BuildGroundCells()
        {
            var neighboorhoodBay = new Dictionary<int, Melvofen_Physics_GroundCell>();
            for (int i = 0; i < _GroundSurface.Faces.Count; ++i)
            {
                Melvofen_Physics_GroundCell point = new(_GroundSurface, i);
                neighboorhoodBay.Add(i, point);
            }
            return neighboorhoodBay;
        }

        /// <summary>
        /// Deep-copies the geometry, rulesets and external data, but shares the same
        /// _MilieuDefaults object. It then indexes wall bounds and program locations. A null
        /// _Boundary or _GroundSurface throws when it is duplicated.
        /// </summary>
        internal Melvofen_Physics_Environment CloneWithIndexes(List<Melvofen_Physics_Program> programTypes)
        {
            // Properly clone the environment
            var clonedEnv = new Melvofen_Physics_Environment
            {
                _Sociability = _Sociability,
                _NoiseLevel = _NoiseLevel,
                _Obstacles = new List<Curve>(),
                Surfaces = new List<Surface>(),
                SurfaceBounds = new List<BoundingBox>(),
                ObstaclePolylines = new List<Point3d[]>(),
                _Boundary = _Boundary.DuplicateCurve(),
                _GroundSurface = _GroundSurface.DuplicateMesh(),
                AbsoluteTolerance = AbsoluteTolerance,
                AngleTolerance = AngleTolerance,
                _MilieuDefaults = _MilieuDefaults,
                _Rulesets = new List<Melvofen_Ruleset>(),
                _ExternalData = new List<Melvofen_ExternalData>()
            };

            // 🔹 Manually copy `_Obstacles`
            foreach (var obs in _Obstacles)
            {
                clonedEnv._Obstacles.Add(obs.DuplicateCurve());
            }

            // 🔹 Manually copy `Surfaces`
            foreach (var surface in Surfaces)
            {
                // Null slots are copied as null so positions keep matching obstacle indices.
                clonedEnv.Surfaces.Add(surface?.Duplicate() as Surface);
            }

            // Rebuild the obstacle polylines
            clonedEnv.CachePolylines();

            foreach (var ruleset in _Rulesets)
            {
                clonedEnv._Rulesets.Add(ruleset.Clone());
            }

            foreach (var data in _ExternalData)
            {
                clonedEnv._ExternalData.Add(data.Duplicate());
            }

            // 🔹 Manually rebuild `SurfaceIndex`
            RTree obstacleTree = new RTree();
            // Each RTree id is the surface's position in Surfaces; null slots are left out of the
            // tree but still get an Unset bound.
            for (int i = 0; i < clonedEnv.Surfaces.Count; i++)
            {
                if (clonedEnv.Surfaces[i] == null)
                {
                    clonedEnv.SurfaceBounds.Add(Rhino.Geometry.BoundingBox.Unset);
                    continue;
                }

                BoundingBox bbox = clonedEnv.Surfaces[i].GetBoundingBox(false);
                obstacleTree.Insert(bbox, i);
                clonedEnv.SurfaceBounds.Add(bbox);
            }
            clonedEnv.SurfaceIndex = obstacleTree;

            // 🔹 Manually rebuild `PointIndex`
            RTree agentsTree = new RTree();
            // Each RTree id is the program's position in programTypes.
            for (int i = 0; i < programTypes.Count; i++)
            {
                agentsTree.Insert(programTypes[i]._Location, i);
            }
            clonedEnv.PointIndex = agentsTree;

            return clonedEnv;
        }

        /// <summary>
        /// Returns the start point plus one point at each C1 discontinuity found up to the domain
        /// end. A smooth curve therefore yields only its start point, while a polyline yields its
        /// corners.
        /// </summary>
        internal List<Point3d> SampleCurvePoints(Curve rawCrv)
        {
            double originParam = rawCrv.Domain.Min;
            double nextParam = rawCrv.Domain.Max;
            List<double> discretizedParamBay = new List<double> { originParam };


            // Each search restarts from the last kink, so the loop ends once no further
            // discontinuity lies before the domain end.
            while (rawCrv.GetNextDiscontinuity(Continuity.C1_continuous, originParam, nextParam, out double nextParam2))
            {
                discretizedParamBay.Add(nextParam2);
                originParam = nextParam2;
            }

            List<Point3d> locationBay = new List<Point3d>();
            for (int i = 0; i < discretizedParamBay.Count; ++i)
            {
                Point3d discretCrvLocation = rawCrv.PointAt(discretizedParamBay[i]);
                locationBay.Add(discretCrvLocation);
            }
            return locationBay;
        }
        /// <summary>
        /// Draws the noise level from the defaults' noise domain using the given seed; it requires
        /// _MilieuDefaults to be set.
        /// </summary>
        internal void SetNoiseLevel(int seed) => _NoiseLevel = DataHandling.SampleInterval(_MilieuDefaults._NoiseDomain, seed);

        public override string ToString() => "Interactable Environment";
    }
}
