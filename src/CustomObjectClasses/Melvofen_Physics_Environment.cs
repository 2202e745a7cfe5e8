/*
 * Holds the static world of the simulation: sociability and noise, the boundary, obstacle
 * outlines, a ground mesh and spatial indexes for obstacles and agents. The constructor turns each
 * input geometry into an obstacle curve and builds the ground mesh from the boundary and those
 * curves. CreateAgentCellPositionDictionary derives candidate positions around the closed
 * obstacles, stores the obstacle surfaces, and computes which positions can see one another.
 * AttemptEnvironmentStep copies the environment and rebuilds both RTrees for the next step.
 * PopulateGridCellState must run before MoveAgentInGridCellState, because the latter indexes the
 * dictionary and origin that it builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry.Intersect;
using Newtonsoft.Json;
using Grasshopper.Kernel;
using BellaNex.DefaultParameters;
using BellaNex.UIUX;
using Rhino.Geometry;


namespace BellaNex.CustomObjectClasses
{
    //Environment Hardcoded objects
    public partial class Melvofen_Physics_Environment
    {
        [DefaultValue(0.0)] internal double _Sociability = 0.0;
        [DefaultValue(false)] internal double _NoiseLevel = 0.0;
        [DefaultValue(false)] internal Curve _Boundary = default;
        [DefaultValue(false)] internal Mesh _GroundSurface = default;
        [DefaultValue(false)] internal Melvofen_Physics_MilieuDefaults _MilieuDefaults = default;
        /// <summary>
        /// Filled by AttemptEnvironmentStep, with each id equal to a position in OBSTACLESURFACES.
        /// </summary>
        internal RTree SURFACETREE;
        /// <summary>
        /// Filled by AttemptEnvironmentStep, with each id equal to a position in the agent
        /// population list it was given.
        /// </summary>
        internal RTree AGENTTREE;

        [DefaultValue(false)] internal List<Curve> _Obstacles = new List<Curve>();
        internal List<Surface> OBSTACLESURFACES = new List<Surface>();
        /// <summary>
        /// Read from the model defaults when the instance is created; PopulateGridCellState and
        /// MoveAgentInGridCellState both divide by it.
        /// </summary>
        internal double GRIDSIZE = ConstructMelvofen_Physics_ModelDefaults.ConstructDefaults().GridSize;
        /// <summary>
        /// The lower-left corner of the boundary's bounding box, the origin from which grid indices
        /// are counted.
        /// </summary>
        internal Point3d MINIMUMLOCATION;
        internal Dictionary<Tuple<int, int>, GridCellClass> GRIDCELLDICTIONARY;

        public Melvofen_Physics_Environment() { }
        //constructor
        public Melvofen_Physics_Environment(double sociability, List<GeometryBase> obstacleGeometry, Curve boundary, Melvofen_Physics_MilieuDefaults milieuDefaults)
        {
            this._Sociability = sociability;
            this._Boundary = boundary;
            this._MilieuDefaults = milieuDefaults;

            // Each geometry type has its own Processor1_Processor1 routine; any other type is
            // skipped, and a null result adds nothing, so an obstacle's index need not match its
            // input index.
            for (int j = 0; j < obstacleGeometry.Count; j++)
            {

                GeometryBase originalGeometry = obstacleGeometry[j];
                Brep originalBrepGeo = originalGeometry as Brep;
                Curve curveInstance;
                //Assign CurveInstance correct Brep SURFACES INDEXED & Referenced
                if (originalBrepGeo != null)
                {
                    curveInstance = Processor1_Processor1.ProcessBrep(originalBrepGeo);
                }
                else if (originalGeometry as Mesh != null)
                {
                    curveInstance = Processor1_Processor1.ProcessMesh((Mesh)(originalGeometry as Mesh));
                }
                else if (originalGeometry as Curve != null)
                {
                    curveInstance = Processor1_Processor1.ProcessCurve((Curve)(originalGeometry as Curve));
                }
                else if (originalGeometry as SubD != null)
                {
                    curveInstance = Processor1_Processor1.ProcessSubD((SubD)(originalGeometry as SubD));
                }
                else if (originalGeometry as Extrusion != null)
                {
                    curveInstance = Processor1_Processor1.ProcessExtrusion((Extrusion)(originalGeometry as Extrusion));
                }
                else
                {
                    continue;
                }
                if (curveInstance != null)
                {
                    _Obstacles.Add(curveInstance);
                }
            }
            //Surfaces from the boundary and the obstacles identified above. Derived from Processor1_Processor1
            this._GroundSurface = Processor1_Processor1.CreateGroundFloorSurface(boundary, this._Obstacles , this._MilieuDefaults._GridSize);
        }

        /// <summary>
        /// Returns, for each candidate position, the other positions reachable by a straight ray
        /// that no obstacle surface blocks first. Candidates are the offset vertices around closed
        /// obstacles inside the boundary, plus every program location not already among them.
        /// </summary>
        internal Dictionary<Point3d, List<Point3d>> CreateAgentCellPositionDictionary(List<Melvofen_Physics_Program> AgentPopulation, double cellSize)
        {
            Dictionary<int, List<Point3d>> cellPositionIndexedDictionary = new Dictionary<int, List<Point3d>>();
            Dictionary<int, Surface> indexedOffsetCurves = new Dictionary<int, Surface>();
            List<Point3d> startingCellPositions = new List<Point3d>();
            List<Surface> obstacleSurfaces = new List<Surface>();
            Dictionary<Point3d, List<Point3d>> cellShadowDictionary;
            object lockObject = new object();

            // Obstacles are processed in parallel; the shared dictionaries are written only inside
            // the lock.
            Parallel.For(0, this._Obstacles.Count, BuildDictionaries);

            // Sorting by obstacle index makes the order of positions the same however the parallel
            // work finished.
            startingCellPositions = cellPositionIndexedDictionary.OrderBy(pair => pair.Key).SelectMany(pair => pair.Value).ToList();
            // Only closed obstacles with a surface appear here, so a position in this list is not
            // an index into _Obstacles once any obstacle is skipped.
            obstacleSurfaces = indexedOffsetCurves.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
            this.OBSTACLESURFACES = obstacleSurfaces;

            // Contains uses exact Point3d equality, so a program location differing by any amount
            // is added as a new position.
            foreach (Melvofen_Physics_Program agent in AgentPopulation)
            {
                if (startingCellPositions.Contains(agent._Location) == false)
                {
                    startingCellPositions.Add(agent._Location);
                }
            }

            cellShadowDictionary = new Dictionary<Point3d, List<Point3d>>();
            // Each position's visibility is computed in parallel against the full, now fixed,
            // candidate list.
            Parallel.For(0, startingCellPositions.Count, PopulateCellShadows);
            return cellShadowDictionary;

            void BuildDictionaries(int index)
            {
                if (_Obstacles[index].IsClosed == true)
                {
                    bool innerOrOuter = false;
                    Curve originalEnvironmentCurve = this._Obstacles[index];
                    // The curve is first offset by a third of the cell size; if that fails the
                    // original curve is used. With a cell size of 3 that offset is 1, and the
                    // vertex offset below is 3.
                    Curve environmentCurveIntact = Processor1_Processor1.CreateInnerOrOuterOffset(originalEnvironmentCurve, cellSize/3);
                    Curve environmentCurve = environmentCurveIntact != null ? environmentCurveIntact : originalEnvironmentCurve;
                    AreaMassProperties areaMassProperties = AreaMassProperties.Compute(environmentCurve);
                    Point3d centroid = areaMassProperties.Centroid;
                    // Whether the centroid lies inside the curve sets the sign of the offset
                    // distance below.
                    innerOrOuter = environmentCurve.Contains(centroid, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside ? true : false;

                    double offsetStyle;
                    if (innerOrOuter == true)
                    {
                        offsetStyle = -cellSize;
                    }
                    else
                    {
                        offsetStyle = cellSize;
                    }
                    // The centroid is passed as the direction point, and the sign chosen above
                    // flips the side the offset takes.
                    Curve[] offsetCurves = environmentCurve.Offset(centroid, Vector3d.ZAxis, offsetStyle, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Sharp);

                    //Cell Points are derived from giving the curve a distance of the cell size.
                    //The subsequent Offset vertices derive the Cell Points.
                    for (int offset = 0; offset < offsetCurves.Length; offset++)
                    {

                        if (offsetCurves[offset] != null)
                        {
                            List<Point3d> allOffsetCurvePoints = GenerateOffsetCurvePoints(offsetCurves[offset]);
                            List<Point3d> individualCellPositions = new List<Point3d>();

                            //Cheat Cell locations that are outside of the environment boundary
                            foreach (Point3d point3D in allOffsetCurvePoints)
                            {
                                // Only vertices strictly inside the boundary are kept; points on
                                // the boundary are dropped.
                                bool increment = this._Boundary.Contains(point3D, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside ? true : false;
                                if (increment == true) individualCellPositions.Add(point3D);
                            }
                            //Individual cell positions are translated into a dictionary that records all the points
                            //and are indexed following their correspondentObstacle Curve.
                            lock (lockObject)
                            {
                                // One obstacle can yield several offset curves, so later curves
                                // extend that obstacle's list.
                                if (cellPositionIndexedDictionary.ContainsKey(index) == false)
                                {
                                    cellPositionIndexedDictionary.Add(index, individualCellPositions);
                                }
                                else
                                {
                                    cellPositionIndexedDictionary[index].AddRange(individualCellPositions);
                                }
                            }


                        }
                    }

                    //Create a bounding box surface around the cellsurface at the appropriate location
                    Surface boundingBoxSurface = Surface.CreateExtrusion(originalEnvironmentCurve, FLOORMODELDEPTH * Vector3d.ZAxis);
                    // The extrusion is moved down by the difference of CELLSURFACEHEIGHT and
                    // FLOORSURFACEHEIGHT so the rays between positions meet it.
                    boundingBoxSurface?.Transform(Transform.Translation(-Vector3d.ZAxis * (CELLSURFACEHEIGHT - FLOORSURFACEHEIGHT)));

                    lock (lockObject)
                    {
                        if (boundingBoxSurface != null)
                        {
                            indexedOffsetCurves.Add(index, boundingBoxSurface);
                        }
                    }
                }

            }

            void PopulateCellShadows(int index)
            {
                List<Point3d> visibleCellPositions = new List<Point3d>();
                Point3d cellPosition = startingCellPositions[index];

                for (int otherIndex = 0; otherIndex < startingCellPositions.Count; otherIndex++)
                {
                    Point3d otherCellPosition = startingCellPositions[otherIndex];
                    double distance = cellPosition.DistanceTo(otherCellPosition);
                    // Skips the position itself and any other within the model tolerance.
                    if (distance <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                    {
                        continue;
                    }

                    Vector3d direction = new Vector3d(otherCellPosition.X - cellPosition.X, otherCellPosition.Y - cellPosition.Y, otherCellPosition.Z - cellPosition.Z);
                    Ray3d ray = new Ray3d(cellPosition, direction);
                    // Only the first hit along the ray is needed. A position 10 away stays visible
                    // if that hit lies 12 away, and is hidden if it lies 6 away.
                    Point3d[] hitPoints = Intersection.RayShoot(ray, obstacleSurfaces, 1);

                    //A cell position is visible if no obstacle lies between the two positions
                    if (hitPoints.Length == 0)
                    {
                        visibleCellPositions.Add(otherCellPosition);
                    }
                    else if (distance < cellPosition.DistanceTo(hitPoints[0]))
                    {
                        visibleCellPositions.Add(otherCellPosition);
                    }
                }

                // Locks on the result dictionary itself, since several positions may be written at
                // once and equal points share a key.
                lock (cellShadowDictionary)
                {
                    if (cellShadowDictionary.ContainsKey(cellPosition) == false)
                    {
                        cellShadowDictionary.Add(cellPosition, new List<Point3d>(visibleCellPositions));
                    }
                    else
                    {
                        cellShadowDictionary[cellPosition].AddRange(visibleCellPositions);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the next environment from copies of the boundary, ground mesh, obstacles and
        /// surfaces, sharing only _MilieuDefaults, then rebuilds both trees. The grid dictionary
        /// and its origin are not carried over.
        /// </summary>
        internal Melvofen_Physics_Environment AttemptEnvironmentStep(List<Melvofen_Physics_Program> agentPopulation)
        {
            Melvofen_Physics_Environment NextEnvironment = new Melvofen_Physics_Environment() { _Sociability = _Sociability,_NoiseLevel = _NoiseLevel, _Obstacles = new List<Curve>(),OBSTACLESURFACES = new List<Surface>(), _Boundary = this._Boundary.DuplicateCurve(), _GroundSurface = this._GroundSurface.DuplicateMesh(), GRIDSIZE = this.GRIDSIZE,_MilieuDefaults = this._MilieuDefaults};


            foreach (Curve originalOwnObstacle in this._Obstacles)
            {
                NextEnvironment._Obstacles.Add(originalOwnObstacle.DuplicateCurve());
            }

            foreach(Surface originalSurface in this.OBSTACLESURFACES)
            {
                NextEnvironment.OBSTACLESURFACES.Add(originalSurface.Duplicate() as Surface);
            }

            RTree newSurfaceTreeInstance = new RTree();
            // Boxes come from this instance's surfaces, which match the duplicates, so tree ids
            // line up with NextEnvironment.OBSTACLESURFACES.
            for (int i = 0; i < OBSTACLESURFACES.Count; i++)
            {
                BoundingBox bb = this.OBSTACLESURFACES[i].GetBoundingBox(false);
                newSurfaceTreeInstance.Insert(bb, i);
            }


            NextEnvironment.SURFACETREE = newSurfaceTreeInstance;


            // Each program location is inserted as a point under its list index, so a tree hit
            // maps back into agentPopulation.
            RTree newAgentTreeInstance = new RTree();
            for (int i = 0; i < agentPopulation.Count; i++)
            {
                newAgentTreeInstance.Insert(agentPopulation[i]._Location, i);
            }

            NextEnvironment.AGENTTREE = newAgentTreeInstance;

            return NextEnvironment;
        }

        /// <summary>
        /// Returns the curve's start point and the point at each C1 discontinuity, which are the
        /// corners of a polyline offset; a smooth curve yields only its start point.
        /// </summary>
        internal List<Point3d> GenerateOffsetCurvePoints(Curve curve)
        {
            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;
            List<double> breparams = new List<double>() { t0 };
            double t2;
            // Each search starts from the previous break, so the breaks come out in order along
            // the domain.
            while (curve.GetNextDiscontinuity(Continuity.C1_continuous, t0, t1, out t2))
            {
                breparams.Add(t2);
                t0 = t2;
            }
            List<Point3d> offsetCurveVertices = new List<Point3d>();
            for (int i = 0; i < breparams.Count; i++)
            {
                Point3d pt = curve.PointAt(breparams[i]);
                offsetCurveVertices.Add(pt);
            }
            return offsetCurveVertices;
        }

        internal void PopulateGridCellState()
        {
            this.GRIDCELLDICTIONARY = new Dictionary<Tuple<int, int>, GridCellClass>();

            double minX = this._Boundary.GetBoundingBox(Plane.WorldXY).Min.X;
            double maxX = this._Boundary.GetBoundingBox(Plane.WorldXY).Max.X;
            double minY = this._Boundary.GetBoundingBox(Plane.WorldXY).Min.Y;
            double maxY = this._Boundary.GetBoundingBox(Plane.WorldXY).Max.Y;
            MINIMUMLOCATION = new Point3d(minX, minY, 0);

            // Cells are rounded up to cover the whole box; a width of 10 with a grid size of 3
            // gives 4 columns, starting at 0, 3, 6 and 9 from minX.
            int numCellsX = (int)Math.Ceiling((maxX-minX) / this.GRIDSIZE);
            int numCellsY = (int)Math.Ceiling((maxY - minY) / this.GRIDSIZE);

            for (int y_index = 0; y_index < numCellsY; y_index++)
            {
                for(int x_index = 0; x_index < numCellsX; x_index++)
                {
                    // Each cell stores its lower-left corner, and its key is (column, row).
                    double x = minX + x_index * GRIDSIZE;
                    double y = minY + y_index * GRIDSIZE;
                    Tuple<int,int> key = new Tuple<int,int>(x_index, y_index);
                    GridCellClass gridCell = new GridCellClass(new Point3d(x,y,0));
                    GRIDCELLDICTIONARY.Add(key,gridCell);


                }
            }




        }

        internal void MoveAgentInGridCellState(Melvofen_Physics_AgentInstance agent) {
            Point3d location = agent._State._CurrentLocation;
            // The index is truncated toward zero; X of minX + 7.5 with a grid size of 3 gives
            // column 2. A location whose index was not built has no key, and the indexer below
            // throws.
            int x_index = (int)((location.X-MINIMUMLOCATION.X) / GRIDSIZE);
            int y_index = (int)((location.Y-MINIMUMLOCATION.Y) / GRIDSIZE);
            Tuple<int,int> newKey = new Tuple<int,int>(x_index, y_index);

            if (agent._State.gridCellKey != newKey)
            {
                // The agent is added to the new cell before it is removed from the one named by
                // its stored key, which must already exist in the dictionary.
                GRIDCELLDICTIONARY[newKey]._Agents.Add(agent);
                GRIDCELLDICTIONARY[agent._State.gridCellKey]._Agents.Remove(agent);
                agent._State.gridCellKey = newKey;
            }

        }

                    //This is the creation and setup of the GroundFloor of the Environment
                    internal Dictionary<int, Mirivel_Physics_GroundCell> CreateEnvironmentNavmesh()

        {
            // One ground cell per mesh face, keyed by the face index, so _GroundSurface must be
            // set first.
            Dictionary<int, Mirivel_Physics_GroundCell> massiveDictionary = new Dictionary<int, Mirivel_Physics_GroundCell>();
            for (int i = 0; i < this._GroundSurface.Faces.Count; i++)
            {
                int dictionaryKey;
                dictionaryKey = i;
                Mirivel_Physics_GroundCell newGroundCell = new Mirivel_Physics_GroundCell(this._GroundSurface, i);
                massiveDictionary.Add(dictionaryKey, newGroundCell);

            };
            return massiveDictionary;
        }

        internal void SetRandomNoiseLevel(int seed)
        {
            Random random = new Random(seed);
            // ParameterAt maps the draw from 0 to 1 linearly onto the noise domain, so a domain of
            // 20 to 80 and a draw of 0.5 give 50; the same seed always gives the same level.
            this._NoiseLevel = this._MilieuDefaults._NoiseDomain.ParameterAt(random.NextDouble());
        }

        public override string ToString()
        {
            return $" {{w7i⯱=˕$é¢`Üá£º‹}} {this._Sociability} {this._NoiseLevel} --Contains {this._Obstacles.Count} {this._Boundary} {this._MilieuDefaults}";
        }
    }
 }
