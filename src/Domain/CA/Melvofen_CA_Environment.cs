/*
 * Holds the setting for a crowd simulation on a grid: a ground mesh, 2D obstacle outlines, milieu
 * defaults, rulesets and external scalar data, plus a base sociability and a per-step noise level.
 * The constructors turn arbitrary Rhino ground and obstacle geometry into one mesh and a list of
 * curves. RemeshToQuads then produces the navigation grid. BuildCellMap turns each grid face into
 * a GroundCellClass, using cached adjacency and program-to-face lookups. ApplyExternalData can
 * then add averaged external values to those cells' sociability. Clone makes an independent copy
 * for reuse across runs, and SetNoiseLevel updates the noise for a given step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Defaults.CA;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Serialization;
using Rhino.Geometry;

namespace BellaNex.Domain.CA;

/// <summary>
/// Stores simulation inputs and builds per-face cell data from them. Most grid methods throw when
/// _MilieuDefaults is null, so it must be set before any of them run.
/// </summary>
public class Melvofen_CA_Environment
{
    // ──── Properties ───────────────────────────────────────────── //

    [FieldKey(PersistMode2.Default2)]
    internal double _Sociability = 0;
    
    /// <summary>
    /// Per-step noise value, written only by SetNoiseLevel and copied by Clone.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal double _NoiseLevel = 0;

    // Ground mesh - Automatic discretization of basis geometry
    [FieldKey(PersistMode2.Default2)]
    internal Mesh _Ground = null;
    
    // Obstacles - curves used for obstacle assignment
    [FieldKey(PersistMode2.Default2)]
    internal List<Rhino.Geometry.Curve> _Obstacles = new();

    /// <summary>
    /// Supplies the grid target edge length, the cell capacity and the noise domain read by the
    /// methods below.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_CA_MilieuDefaults _MilieuDefaults = null;

    /// <summary>
    /// Ruleset objects carried with the environment; Clone copies each one through its own Clone
    /// method.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal List<Melvofen_Ruleset> _Rulesets = new();

    /// <summary>
    /// Point/value sets that ApplyExternalData maps onto grid faces and adds into cell sociability.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal List<Melvofen_ExternalData> _ExternalData = new();

    // This property is used to prescribe the ABSOLUTE TOLERANCE of the model for modelspace-related decisions.
    internal double ModelTolerance = ConstantSource.d(11);
    
    // Default constructor
    public Melvofen_CA_Environment() {} 

    // Full constructor
    public Melvofen_CA_Environment(
        double sociability,
        GeometryBase ground,
        List<GeometryBase> obstacleGeometry,
        Melvofen_CA_MilieuDefaults milieuDefaults,
        double modelAbsoluteTolerance,
        List<Melvofen_Ruleset> rulesets = null,
        List<Melvofen_ExternalData> externalData = null
    )
    {
        // The lists and tolerance are reset before the null checks, so every field already holds a
        // usable value if a check below throws.
        _Obstacles = new List<Rhino.Geometry.Curve>();
        _Rulesets = new List<Melvofen_Ruleset>();
        _ExternalData = new List<Melvofen_ExternalData>();
        ModelTolerance = ConstantSource.d(11);

        // Ground, obstacle list and milieu defaults are required; rulesets and external data are
        // optional and fall back to empty lists.
        if (ground is null)
            throw new ArgumentNullException(nameof(ground));
        if (obstacleGeometry is null)
            throw new ArgumentNullException(nameof(obstacleGeometry));
        if (milieuDefaults is null)
            throw new ArgumentNullException(nameof(milieuDefaults));

        _Sociability = sociability;

        _MilieuDefaults = milieuDefaults;
        
        // Overrides the default tolerance. Later code uses it for mesh and SubD obstacle
        // conversion and for every point-containment test in CreateGroundCell.
        ModelTolerance = modelAbsoluteTolerance;

        _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
        
        _ExternalData = externalData ?? new List<Melvofen_ExternalData>();

        // Process ground geometry - convert all surface types to discretized mesh
        switch (ground)
        {
            // A mesh ground is stored as the same reference, not duplicated, so later edits to the
            // caller's mesh are visible here.
            case Mesh mesh:
                _Ground = mesh;
                break;

            case Rhino.Geometry.Surface surface:
                _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
                break;

            // CreateFromBrep returns one mesh per face set. All parts are appended into a single
            // mesh, so the ground is always one Mesh whatever the Brep's face count.
            case Brep brep:
                // For Brep, we need to handle multiple meshes (if any)
                MeshingParameters meshingParams = MeshingParameters.FastRenderMesh;
                var breps = Mesh.CreateFromBrep(brep, meshingParams);
                if (breps is null || breps.Length == 0)
                    throw new ArgumentException("Could not create mesh from Brep ground geometry.");
        
                _Ground = new Mesh();
                foreach (Mesh part in breps) _Ground.Append(part);
                break;

            case SubD subd:
                _Ground = Mesh.CreateFromSubD(subd, 1);
                break;

            default:
                // Any other geometry type, for example a point cloud or an extrusion, is rejected
                // here.
                throw new ArgumentException("Ground geometry type not supported. Supported types: Mesh, Surface, Brep.");
        }

        // Process obstacle geometry - convert all types to discretized curves
        for (int i = 0; i < obstacleGeometry.Count; i++)
        {
            // Each supported type is flattened into one 2D curve. Unsupported types fall through
            // the switch and leave processedCurve null, so they are skipped without an error.
            GeometryBase geometry = obstacleGeometry[i];
            Rhino.Geometry.Curve processedCurve = null;
            
            switch (geometry)
            {
                case Brep brep:
                    processedCurve = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(brep);
                    break;
                
                case Mesh mesh:
                    processedCurve = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(mesh, ModelTolerance);
                    break;
                
                case Rhino.Geometry.Curve curve:
                    processedCurve = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(curve);
                    break;
                
                case Rhino.Geometry.SubD subd:
                    processedCurve = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(subd, ModelTolerance);
                    break;
                
                case Rhino.Geometry.Extrusion extrusion:
                    processedCurve = GeometryHelpers2.Convert_ObstacleGeometryTo2DCurve(extrusion);
                    break;
            }
            
            // A conversion that yields null drops that obstacle. _Obstacles can therefore hold
            // fewer entries than obstacleGeometry, in the same relative order.
            if (processedCurve is not null)
                _Obstacles.Add(processedCurve);
        }
    }

    [Obsolete("v1.0.1: Use the constructor with ground and milieuDefaults parameters instead.")]
    public Melvofen_CA_Environment(double sociability, GeometryBase ground, Melvofen_CA_MilieuDefaults milieuDefaults)
    {
        // This constructor checks nothing for null and takes no obstacles. Obstacles, rulesets,
        // external data and tolerance keep their field-initializer values: empty lists and the
        // default tolerance.
        _Sociability = sociability;

        _MilieuDefaults = milieuDefaults;

        // Process ground geometry - convert all surface types to discretized mesh
        switch (ground)
        {
            case Mesh mesh:
                _Ground = mesh;
                break;

            case Rhino.Geometry.Surface surface:
                _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
                break;

            case Brep brep:
                MeshingParameters meshingParams = MeshingParameters.FastRenderMesh;
                var breps = Mesh.CreateFromBrep(brep, meshingParams);
                if (breps is null || breps.Length == 0)
                    throw new ArgumentException("Could not create mesh from Brep ground geometry.");

                _Ground = new Mesh();
                foreach (Mesh part in breps) _Ground.Append(part);
                break;

            case SubD subd:
                _Ground = Mesh.CreateFromSubD(subd, 1);
                break;

            default:
                throw new ArgumentException("Ground geometry type not supported. Supported types: Mesh, Surface, Brep, SubD.");
        }
    }

    // ──── Grid-related methods ─────────────────────────────────────────── //

    internal Mesh RemeshToQuads(Mesh ground)
    {
        // Returns the input unchanged when quads already dominate. Otherwise it asks Rhino's quad
        // remesher for a grid whose edge length matches the configured grid size.
        if (ground is null)
            throw new ArgumentNullException(nameof(ground));

        if (this._MilieuDefaults is null)
            throw new InvalidOperationException("MilieuDefaults must be set before creating navigation grid.");

        // First, test if the mesh is already all quads by checking vertices per face
        int quadCount = 0;
        foreach (var face in ground.Faces)
        {
            if (face.IsQuad)
                quadCount++;
        }

        // If more than 50% quads, probably a mostly quad mesh already
        if (quadCount > ground.Faces.Count * 0.5)
        {
            return ground;
        }

        // Hard-edge detection and the edge-preservation mode keep creases and boundaries of the
        // ground in the remeshed grid.
        QuadRemeshParameters crackedParams = new()
        {
            TargetEdgeLength = this._MilieuDefaults._GridSize,
            DetectHardEdges = true,
            PreserveMeshArrayEdgesMode = 1
        };

        Mesh quadMesh = ground.QuadRemesh(crackedParams);

        return quadMesh;
    }

    /// <summary>
    /// Builds one GroundCellClass per face, keyed by face index 0..Faces.Count-1. Every cell starts
    /// from the environment's base sociability and the configured cell capacity.
    /// </summary>
    internal Dictionary<int, GroundCellClass> BuildCellMap(Mesh navigationGrid, List<Melvofen_CA_Program> programs, int assignedProgramIndex, Melvofen_Character assignedCharacter)
    {
        if (navigationGrid is null)
            throw new ArgumentNullException(nameof(navigationGrid));
        if (programs is null)
            throw new ArgumentNullException(nameof(programs));
        if (this._MilieuDefaults is null)
            throw new InvalidOperationException("MilieuDefaults must be set before creating grid classes.");

        Dictionary<int, GroundCellClass> gridClasses = new();

        // Adjacency and program-to-face lookups are computed once for the whole grid and passed
        // into each CreateGroundCell call. Without them, every cell would repeat a closest-point
        // query for every program.
        List<int[]> adjacencyIndices = GetQuadCellAdjacentIndices(navigationGrid);
        List<int> gridProgramIndices = GetGridCellProgramIndices(navigationGrid, programs);

        foreach (int i in Enumerable.Range(0, navigationGrid.Faces.Count))
        {
            GroundCellClass gridClass = CreateGroundCell(
                navigationGrid,
                programs,
                i,
                _Sociability,
                _MilieuDefaults._GridCellCapacity,
                assignedProgramIndex,
                assignedCharacter,
                gridProgramIndices,
                adjacencyIndices);

            gridClasses.Add(i, gridClass);
        }

        return gridClasses;
    }
    
    /// <summary>
    /// Assigns all external data scalar fields into grid cell structures.
    /// This method populates grid cells with spatial environmental data by:
    /// 1. Validating input parameters and external data collection
    /// 2. Computing spatial mapping for each external data point to the nearest grid cell  
    /// 3. Calculating averages for data mapped to the same cell
    /// 4. Adding the weighted averages to the sociability of the grid cells
    /// </summary>
    /// <param name="navigationGrid">Grid mesh where external data will be assigned</param>
    /// <param name="gridClasses">Dictionary of grid classes to populate with external data values</param>
    /// <param name="sociabilityScale">Factor applied to every mapped value</param>
    /// <returns>Messages describing issues encountered during assignment, empty if successful</returns>
    internal List<string> ApplyExternalData(Mesh navigationGrid, Dictionary<int, GroundCellClass> gridClasses, double sociabilityScale)
    {
        // Problems are reported as messages rather than exceptions. A failing container is
        // skipped, and the rest still apply.
        List<string> messages = new List<string>();

        if (navigationGrid == null || gridClasses is null)
            return messages;

        if (_ExternalData == null || _ExternalData.Count == 0)
            return messages;

        // Face centers are indexed in an RTree with the face index as the id, so search hits map
        // directly back to both faceCenters and gridClasses keys.
        RTree spatialIndex = new RTree();
        List<Point3d> faceCenters = new List<Point3d>();
        for (int i = 0; i < navigationGrid.Faces.Count; i++)
        {
            faceCenters.Add(navigationGrid.Faces.GetFaceCenter(i));
            spatialIndex.Insert(faceCenters[i], i);
        }

        BoundingBox gridBounds = navigationGrid.GetBoundingBox(true);
        // Search radius is 20% of the grid's bounding-box diagonal; a diagonal of 50 gives a
        // radius of 10. A degenerate grid whose radius fails the threshold check falls back to
        // 1000.
        double maxSearchDistance = gridBounds.Diagonal.Length * 0.2;
        if (!ValueChecks.IsAboveThreshold(maxSearchDistance))
        {
            maxSearchDistance = 1000.0;
        }

        foreach (Melvofen_ExternalData dataContainer in _ExternalData)
        {
            if (!ValidateExternalData(dataContainer, out string validationError))
            {
                messages.Add(validationError);
                continue;
            }

            // Sums and counts are kept per container, so each dataset is averaged on its own
            // before it is added to the cells.
            Dictionary<int, double> accumulatedValues = new Dictionary<int, double>();
            Dictionary<int, int> valueCounts = new Dictionary<int, int>();

            for (int dataIndex = 0; dataIndex < dataContainer._Points.Count; dataIndex++)
            {
                Point3d dataPoint = dataContainer._Points[dataIndex];
                double value = dataContainer._Values[dataIndex];

                int nearestCellIndex = FindNearestGridCell(spatialIndex, faceCenters, dataPoint, maxSearchDistance);
                
                // Points with no face center in range are dropped, as are faces that have no cell
                // entry. A container whose points all drop produces the warning below instead of a
                // change.
                if (nearestCellIndex < 0) continue;                if (!gridClasses.ContainsKey(nearestCellIndex)) continue;

                if (!accumulatedValues.ContainsKey(nearestCellIndex))
                {
                    accumulatedValues[nearestCellIndex] = 0.0;
                    valueCounts[nearestCellIndex] = 0;
                }

                accumulatedValues[nearestCellIndex] += value;
                valueCounts[nearestCellIndex]++;
            }

            if (accumulatedValues.Count == 0)
            {
                messages.Add($"Warning: No data points could be mapped to grid faces for dataContainer '{dataContainer._Name}'");
                continue;
            }

            foreach (int cellIndex in accumulatedValues.Keys)
            {
                // Example: two points with values 2 and 4 both nearest to face 7 average to 3.
                // With influence 0.5 and scale 2, cell 7 gains 3 × 0.5 × 2 = 3.
                double averagedValue = accumulatedValues[cellIndex] / valueCounts[cellIndex];
                gridClasses[cellIndex].Sociability += averagedValue * dataContainer._Influence * sociabilityScale;
            }
        }

        return messages;
    }
    
    /// <summary>
    /// Returns the index of the closest face center inside the search sphere, or -1 when none is
    /// found. A candidate must also lie closer than the initial minDistance of 1000.
    /// </summary>
    private int FindNearestGridCell(RTree spatialIndex, List<Point3d> faceCenters, Point3d targetPoint, double maxSearchDistance)
    {
        Sphere searchSphere = new Sphere(targetPoint, maxSearchDistance);
        int nearestFaceIndex = -1;
        double minDistance = 1000.0;

        spatialIndex.Search(searchSphere, (sender, args) =>
        {
            if (args.Id >= 0 && args.Id < faceCenters.Count)
            {
                double distance = targetPoint.DistanceTo(faceCenters[args.Id]);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestFaceIndex = args.Id;
                    // Shrinking the search sphere to the best distance found so far lets the RTree
                    // prune nodes that cannot hold a closer center.
                    args.SearchSphere = new Sphere(targetPoint, minDistance);
                }
            }
        });

        return nearestFaceIndex;
    }
    
    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, whose message is returned. A
    /// blank or null name is shown as "Unknown" in the messages.
    /// </summary>
    private bool ValidateExternalData(Melvofen_ExternalData dataContainer, out string errorMessage)
    {
        errorMessage = null;
        if (dataContainer is null)
        {
            errorMessage = "ExternalData container is null";
            return false;
        }

        string dataName = string.IsNullOrWhiteSpace(dataContainer._Name) ? "Unknown" : dataContainer._Name;
        // The domain must be valid, finite at both ends and non-degenerate; T0 equal to T1 is
        // rejected.
        if (!dataContainer._ValueDomain.IsValid || 
            !ValueChecks.IsFinite(dataContainer._ValueDomain.T0) ||
            !ValueChecks.IsFinite(dataContainer._ValueDomain.T1) ||
            dataContainer._ValueDomain.T0 == dataContainer._ValueDomain.T1)
        {
            errorMessage =
                $"Error: Invalid value domain for dataContainer '{dataName}'. Value domain must be valid with distinct T0 and T1.";
            return false;
        }

        // Empty point or value lists are rejected before the count comparison, so one empty and
        // one non-empty list reports "No valid data" rather than a mismatch.
        if (dataContainer._Points is null || dataContainer._Values is null ||
            dataContainer._Points.Count == 0 || dataContainer._Values.Count == 0)
        {
            errorMessage = $"No valid data in external data for dataContainer '{dataName}'";
            return false;
        }

        if (dataContainer._Points.Count != dataContainer._Values.Count)
        {
            errorMessage = $"Mismatch between points and values counts in external data for dataContainer '{dataName}'";
            return false;
        }

        foreach (Point3d point in dataContainer._Points)
        {
            if (!point.IsValid)
            {
                errorMessage = $"Invalid point found in external data for dataContainer '{dataName}'";
                return false;
            }
        }

        foreach (double value in dataContainer._Values)
        {
            // Values must be finite and non-negative, so external data can only raise cell
            // sociability, never lower it.
            if (!ValueChecks.IsFinite(value) || value < 0)
            {
                errorMessage = $"Invalid value ({value}) found in external data for dataContainer '{dataName}'";
                return false;
            }
        }

        if (!ValueChecks.IsFinite(dataContainer._Influence) || dataContainer._Influence < 0)
        {
            errorMessage =
                $"Invalid influence value ({dataContainer._Influence}) found in external data for dataContainer '{dataName}'";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds one cell in three passes. The first handles programs whose anchor lies on this face.
    /// The second handles programs whose location geometry contains the cell location. The third
    /// handles obstacles, which can mark the cell unvisitable.
    /// </summary>
    internal GroundCellClass CreateGroundCell(
        Mesh navigationGrid,
        List<Melvofen_CA_Program> programs,
        int cellIndex,
        double sociability,
        int cellCapacity,
        int assignedProgramIndex,
        Melvofen_Character assignedCharacter,
        List<int> gridProgramIndices = null,
        List<int[]> adjacencyIndices = null)
    {
        if (navigationGrid is null)
            throw new ArgumentNullException(nameof(navigationGrid));
        if (programs is null)
            throw new ArgumentNullException(nameof(programs));

        GroundCellClass gridClass = new GroundCellClass(navigationGrid, cellIndex, sociability, cellCapacity, assignedProgramIndex, assignedCharacter, adjacencyIndices);

        // Taken from the environment rather than a parameter, so containment tests follow the
        // tolerance chosen at construction.
        double tolerance = ModelTolerance;

        // Programs located in this cell
        for (int i = 0; i < programs.Count; i++)
        {
            Melvofen_CA_Program program = programs[i];

            if (program is null) continue;

            // When gridProgramIndices is supplied, the face comes from that cache. When it is
            // null, a closest-point query runs for each program on every call.
            int index = CalculateContainingGridCell(navigationGrid, program, i, gridProgramIndices);

            if (index < 0) continue;

            if (index == cellIndex)
            {
                gridClass.Sociability += program._Sociability;

                // Gate takes precedence: a program that is both gate and target reserves the cell
                // and never blocks it.
                if (program.IsGate)
                    gridClass.IsReserved = true;
                else if (program.IsTarget)
                    gridClass.IsBlocked = true;
            }
        }

        // Programs whose location geometry covers this cell
        for (int i = 0; i < programs.Count; i++)
        {
            Melvofen_CA_Program program = programs[i];

            if (program is null) continue;

            GeometryBase locationGeometry = program._LocationGeometry;

            if (locationGeometry is null) continue;

            Point3d cellLocation = gridClass._Location;

            switch (locationGeometry)
            {
                case Brep brep:
                    // Passing false for strict also counts points lying on the Brep surface within
                    // tolerance as inside.
                    if (brep.IsPointInside(cellLocation, tolerance, false))
                        gridClass.Sociability += program._Sociability;
                    break;

                case Rhino.Geometry.Curve curve:
                    // Curves are tested for containment in the world XY plane, so only the planar
                    // footprint of the cell location matters.
                    if (curve.Contains(cellLocation, Plane.WorldXY, tolerance) == PointContainment.Inside)
                        gridClass.Sociability += program._Sociability;
                    break;
            }
        }

        // Cells inside an obstacle cannot be visited
        for (int i = 0; i < _Obstacles.Count; i++)
        {
            Rhino.Geometry.Curve obstacle = _Obstacles[i];
            Point3d cellLocation = gridClass._Location;

            if (obstacle is null) continue;

            // The first obstacle that contains the cell makes it unvisitable and ends the method;
            // the remaining obstacles are not checked.
            if (obstacle.Contains(cellLocation, Plane.WorldXY, tolerance) == PointContainment.Inside)
            {
                gridClass._Visitable = false;
                return gridClass;
            }
        }

        return gridClass;
    }

    /// <summary>
    /// Returns a list aligned with face indices. A null adjacency result becomes an empty array, so
    /// every face has an entry and callers can index without null checks.
    /// </summary>
    private static List<int[]> GetQuadCellAdjacentIndices(Mesh quadGrid) // static for performance
    {
        List<int[]> adjacencyIndices = new List<int[]>(quadGrid.Faces.Count);

        foreach (int i in Enumerable.Range(0, quadGrid.Faces.Count))
        {
            int[] adjacentCells = quadGrid.Faces.AdjacentFaces(i);

            if (adjacentCells is null)
            {
                adjacentCells = new int[] { };
            }

            adjacencyIndices.Add(adjacentCells);
        }

        return adjacencyIndices; 
    }
    
    /// <summary>
    /// Returns one entry per program, in program order. A null program gets -1, so positions stay
    /// aligned with the programs list that CreateGroundCell walks.
    /// </summary>
    private static List<int> GetGridCellProgramIndices(Mesh grid, List<Melvofen_CA_Program> programs) // static for performance
    {
        List<int> gridProgramIndices = new List<int>(programs.Count);

        foreach (int i in Enumerable.Range(0, programs.Count))
        {
            Melvofen_CA_Program program = programs[i];

            if (program is null)
            {
                gridProgramIndices.Add(-1);
                continue;
            }

            int gridProgramIndex = CalculateContainingGridCell(grid, program, i, null);

            gridProgramIndices.Add(gridProgramIndex);
            
        }

        return gridProgramIndices;
    }
    
    /// <summary>
    /// Uses the cached entry when a cache is given and programIndex is within its range. Otherwise
    /// it finds the face nearest the program's location point, or -1 when no mesh point is
    /// returned.
    /// </summary>
    private static int CalculateContainingGridCell(Mesh grid, Melvofen_CA_Program program, int programIndex, List<int> gridProgramIndices = null)
    {
        bool isValid = gridProgramIndices is not null &&
                       programIndex >= 0 &&
                       programIndex < gridProgramIndices.Count;
        
        if (isValid) // If the variable exists and has valid entries, then use it instead of recomputing the indices
            return gridProgramIndices[programIndex]; 

        MeshPoint mp =  grid.ClosestMeshPoint(program._Location, 0.0);
        
        int containingGridCellIndex = mp is null ?
            -1 : mp.FaceIndex; // Calculate containing grid face for each program

        return containingGridCellIndex;
    }

    // ──── Environmental Method ─────────────────────────────────────────── //
    
    internal Melvofen_CA_Environment Clone()
    {
        // Ground, obstacle curves, rulesets and external data are duplicated, so editing the clone
        // leaves this instance untouched. _MilieuDefaults is the same reference in both objects.
        Melvofen_CA_Environment clone = new Melvofen_CA_Environment
        {
            _Sociability = this._Sociability,
            _NoiseLevel = this._NoiseLevel,
            _Ground = (Mesh)this._Ground.DuplicateMesh(),
            _Obstacles = new List<Rhino.Geometry.Curve>(),
            ModelTolerance = this.ModelTolerance, // Copy the model absolute tolerance
            _MilieuDefaults = this._MilieuDefaults,
            _Rulesets = new List<Melvofen_Ruleset>(),
            _ExternalData = new List<Melvofen_ExternalData>()
        };

        foreach (var c in this._Obstacles)
        {
            Rhino.Geometry.Curve c2 = (Rhino.Geometry.Curve)c.DuplicateCurve();
            
            clone._Obstacles.Add(c2);
        }

        foreach (var c in this._Rulesets)
        {
            clone._Rulesets.Add(c.Clone());
        }

        foreach (var c in this._ExternalData)
        {
            clone._ExternalData.Add(c.Duplicate());
        }

        return clone;
    }

    /// <summary>
    /// Samples the noise domain from the milieu defaults at the given step, so _MilieuDefaults must
    /// be set before this is called.
    /// </summary>
    internal void SetNoiseLevel(int stepIndex)
    {
        this._NoiseLevel = DataHandling.SampleInterval(this._MilieuDefaults._NoiseDomain, stepIndex);
    }

    public override string ToString()
    {
        return "More environment information will be added in future releases";
    }
}
