using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Domain.Physics;

/// <summary>
/// Represents a Melvofen physics ground cell, which is a mesh face that can be used as a ground cell in a physics simulation.
/// </summary>
public class Melvofen_Physics_GroundCell
{
    #region Constructors

    /// <summary>
    /// Creates an empty <see cref="Melvofen_Physics_GroundCell"/>.
    /// </summary>
    public Melvofen_Physics_GroundCell()
    {
        _VisitsCount = 0;
        _MeshColor = Color.White;

        MeshColorArgb = Color.White.ToArgb();
        FieldVectors = new List<Vector3d>();
        VectorSum = Vector3d.Zero;
        CachedVectorCount = 0;
        Neighbours = [];

        IsEnabled = false;
        IsOccupied = false;
    }

    public Melvofen_Physics_GroundCell(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity)
    {
        _VisitsCount = 0;
        _MeshColor = Color.White;

        MeshColorArgb = Color.White.ToArgb();
        FieldVectors = new List<Vector3d>();
        VectorSum = Vector3d.Zero;
        CachedVectorCount = 0;
        Neighbours = [];

        IsEnabled = false;
        IsOccupied = false;

        _MeshIndex = meshIndex;
        Sociability = sociability;
        Capacity = capactiy;
        FaceIndices = new List<int> { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };
        Neighbours = BuildAdjacenMeshTopology(ground, meshIndex, maxProximity);
        _Location = ground.Faces.GetFaceCenter(meshIndex);
        _MeshCell = MakeMeshCell(ground, meshIndex);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Melvofen_Physics_GroundCell"/> class.
    /// </summary>
    /// <param name="ground">The mesh representing the ground.</param>
    /// <param name="meshIndex">The index of the mesh face.</param>
    public Melvofen_Physics_GroundCell(Mesh ground, int meshIndex)
    {
        _VisitsCount = 0;
        _MeshColor = Color.White;

        MeshColorArgb = Color.White.ToArgb();
        FieldVectors = new List<Vector3d>();
        VectorSum = Vector3d.Zero;
        CachedVectorCount = 0;
        Neighbours = [];

        _MeshIndex = meshIndex;
        FaceIndices = new List<int> { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };
        _Location = ground.Faces.GetFaceCenter(meshIndex);
        _MeshCell = MakeMeshCell(ground, meshIndex);

        IsEnabled = false;
        IsOccupied = false;
    }

    #endregion

    #region Melvofen_Physics_GroundCell - Global Parameters: Mesh

    /// <summary>
    /// The mesh face index of this ground cell.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal int _MeshIndex;

    [FieldKey(PersistMode2.Default2)]
    internal Mesh _MeshCell;

    [FieldKey(PersistMode2.Default2)]
    internal Point3d _Location;

    [FieldKey(PersistMode2.Default2)]
    internal Vector3d _FieldVector;
    #endregion


    /// <summary>
    /// Accumulated visit count for this ground cell.
    /// </summary>
    [FieldKey(PersistMode2.Default2)]
    internal double _VisitsCount;

    [FieldKey(PersistMode2.Default2)]
    internal Color _MeshColor;

    /// <summary>
    /// Cached int representation of the cell color to avoid struct equality checks per update.
    /// </summary>
    internal int MeshColorArgb;

    /// <summary>
    /// Recorded field vectors for this cell (used to compute average field vector).
    /// </summary>
    internal List<Vector3d> FieldVectors;

    /// <summary>
    /// Running sum of recorded vectors (used to compute the average FieldVector).
    /// </summary>
    internal Vector3d VectorSum;

    /// <summary>
    /// Number of recorded vectors included in the running sum.
    /// </summary>
    internal int CachedVectorCount;

    /// <summary>
    /// Vertex indices (A, B, C, D) of this cell's mesh face.
    /// </summary>
    internal List<int> FaceIndices;

    /// <summary>
    /// Precomputed neighbourhood of this cell.
    /// Key: mesh index of a directly adjacent face, Value: dictionary mapping an adjacency ring level
    /// to the mesh indices of that ring whose nearest directly adjacent face is the key.
    /// </summary>
    internal Dictionary<int, Dictionary<int, List<int>>> Neighbours;
    
    internal bool IsEnabled;
    internal bool IsOccupied;
    internal double Sociability;
    internal int Capacity;

    #region Methods

    /// <summary>
    /// Creates a deep duplicate of this <see cref="Melvofen_Physics_GroundCell"/> instance.
    /// </summary>
    /// <returns>A new <see cref="Melvofen_Physics_GroundCell"/> with duplicated mesh and indices.</returns>
    internal Melvofen_Physics_GroundCell Duplicate()
    {
        Dictionary<int, Dictionary<int, List<int>>> dupeOfMap = [];
        foreach (var kvp in Neighbours)
        {
            Dictionary<int, List<int>> dupeOfList = [];

            foreach (var kvp2 in kvp.Value)
            {
                dupeOfList.Add(kvp2.Key, new List<int>(kvp2.Value));
            }

            dupeOfMap.Add(kvp.Key, dupeOfList);
        }

        return new Melvofen_Physics_GroundCell
        {
            _MeshIndex = this._MeshIndex,
            _MeshCell = this._MeshCell.DuplicateMesh(),
            FaceIndices = new List<int>(this.FaceIndices),
            _MeshColor = this._MeshColor,
            MeshColorArgb = this.MeshColorArgb,
            _Location = new Point3d(this._Location),
            _FieldVector = this._FieldVector,
            _VisitsCount = this._VisitsCount,
            Neighbours = dupeOfMap,
            Sociability = this.Sociability,
            IsEnabled = this.IsEnabled,
            IsOccupied = this.IsOccupied,
            Capacity = this.Capacity,
            FieldVectors = new List<Vector3d>(this.FieldVectors),
            VectorSum = this.VectorSum,
            CachedVectorCount = this.CachedVectorCount
        };
    }

    /// <summary>
    /// Records a directional vector contribution for this ground cell.
    /// Maintains a running sum to avoid recomputing the average from scratch.
    /// </summary>
    /// <param name="vector">The vector contribution to record.</param>
    internal void AddFieldVector(Vector3d vector)
    {
        if (this.CachedVectorCount != this.FieldVectors.Count)
            this.RebuildRecorderVectorSum();

        this.FieldVectors.Add(vector);
        this.VectorSum += vector;
        this.CachedVectorCount += 1;
    }

    /// <summary>
    /// Computes and assigns the averaged field vector and visual color for this ground cell
    /// based on the recorded directional vectors and visit counts.
    /// </summary>
    /// <param name="usingMinMax">Whether to interpolate between palette colors (true) or pick a palette entry proportionally (false).</param>
    /// <param name="groundCellColorLibrary">Optional palette of colors to choose from.</param>
    /// <param name="groundCellColorCache">Optional cache of colors keyed by their ARGB value.</param>
    /// <param name="minVisits">Minimum visit count for normalization.</param>
    /// <param name="maxVisits">Maximum visit count for normalization.</param>
    /// <param name="incrementedVisits">Number of visits to add to the accumulated count.</param>
    internal void ApplyVisit(
        bool usingMinMax,
        int[]? groundCellColorLibrary,
        Dictionary<int, Color>? groundCellColorCache,
        int minVisits,
        int maxVisits,
        double incrementedVisits)
    {
        _VisitsCount += incrementedVisits;

        var groundCellColorArgb = usingMinMax
            ? GetGroundCellColorLinear(_VisitsCount, minVisits, maxVisits, groundCellColorLibrary)
            : GetGroundCellColorPerpotional(_VisitsCount, minVisits, maxVisits, groundCellColorLibrary);

        bool meshColorMismatch = _MeshCell.VertexColors.Count != _MeshCell.Vertices.Count;

        if (groundCellColorArgb != MeshColorArgb || meshColorMismatch)
        {
            if (groundCellColorCache is null || !groundCellColorCache.TryGetValue(groundCellColorArgb, out var c))
            {
                c = Color.FromArgb(groundCellColorArgb);
                groundCellColorCache?.Add(groundCellColorArgb, c);
            }

            _MeshCell.VertexColors.Clear();
            for (int i = 0; i < _MeshCell.Vertices.Count; i++)
                _MeshCell.VertexColors.Add(c);

            _MeshColor = c;

            MeshColorArgb = groundCellColorArgb;
        }

        if (CachedVectorCount != FieldVectors.Count)
            this.RebuildRecorderVectorSum();

        _FieldVector = CachedVectorCount != 0
            ? VectorSum / CachedVectorCount
            : Vector3d.Zero;
    }

    /// <summary>
    /// Rebuilds the running vector sum from the recorded vectors list.
    /// Called when the running sum has gotten out of sync with the list.
    /// </summary>
    private void RebuildRecorderVectorSum()
    {
        VectorSum = Vector3d.Zero;
        for (int i = 0; i < FieldVectors.Count; i++)
            VectorSum += FieldVectors[i];
        CachedVectorCount = FieldVectors.Count;
    }

    /// <summary>
    /// Maps visit counts to a color by min-max normalization and interpolation between neighboring palette colors.
    /// </summary>
    /// <param name="visits">The accumulated visits for this cell.</param>
    /// <param name="minVisits">Minimum known visits value for normalization.</param>
    /// <param name="maxVisits">Maximum known visits value for normalization.</param>
    /// <param name="groundCellColorLibrary">Optional color palette (ARGB ints).</param>
    /// <returns>The selected ARGB color.</returns>
    private int GetGroundCellColorLinear(double visits, int minVisits, int maxVisits, int[]? groundCellColorLibrary)
    {
        if ((groundCellColorLibrary is null) || (groundCellColorLibrary.Length == 0))
        {
            Color c = Color.White;
            return c.ToArgb();
        }

        if ((groundCellColorLibrary.Length == 1) || (maxVisits <= minVisits))
        {
            return groundCellColorLibrary[groundCellColorLibrary.Length - 1];
        }

        // Normalize the value to a 0-1 range
        var normalizedVisits = (visits - minVisits) / (maxVisits - minVisits);

        normalizedVisits = Math.Max(0, Math.Min(1, normalizedVisits));

        // Calculate the color based on the normalized value
        double normalizePosition = normalizedVisits * (groundCellColorLibrary.Length - 1);

        int loIndex = (int)Math.Floor(normalizePosition);

        int hiIndex = Math.Min(loIndex + 1, groundCellColorLibrary.Length - 1);

        int loOutputColor = groundCellColorLibrary[loIndex];

        int hiOutputColor = groundCellColorLibrary[hiIndex];

        double normalizeColorPosition = normalizePosition - loIndex;

        int a = InterpolateChannel(AlphaFromArgb(loOutputColor), AlphaFromArgb(hiOutputColor), normalizeColorPosition);
        int r = InterpolateChannel(RedFromArgb(loOutputColor), RedFromArgb(hiOutputColor), normalizeColorPosition);
        int g = InterpolateChannel(GreenFromArgb(loOutputColor), GreenFromArgb(hiOutputColor), normalizeColorPosition);
        int b = InterpolateChannel(BlueFromArgb(loOutputColor), BlueFromArgb(hiOutputColor), normalizeColorPosition);

        return MakeArgb(a, r, g, b);
    }

    private static int InterpolateChannel(int start, int end, double t)
    {
        int aNew = (int)Math.Round(start + ((end - start) * t));

        var condition1 = aNew < 0;
        var condition2 = aNew > 255;

        if (condition1 == true)
        {
            return 0;
        }
        if (condition2 == true)
        {
            return 255;
        }

        return aNew;
    }

    private static int AlphaFromArgb(int argb)
    {
        return (argb >> 24) & 0xFF;
    }

    private static int RedFromArgb(int argb)
    {
        return (argb >> 16) & 0xFF;
    }

    private static int GreenFromArgb(int argb)
    {
        return (argb >> 8) & 0xFF;
    }

    private static int BlueFromArgb(int argb)
    {
        return argb & 0xFF;
    }

    private static int MakeArgb(int a, int r, int g, int b)
    {
        return (a << 24) | (r << 16) | (g << 8) | b;
    }

    /// <summary>
    /// Maps visit counts to a color by proportional lookup in the supplied palette.
    /// </summary>
    /// <param name="visits">The accumulated visits for this cell.</param>
    /// <param name="minVisits">Minimum known visits value for normalization.</param>
    /// <param name="maxVisits">Maximum known visits value for normalization.</param>
    /// <param name="groundCellColorLibrary">Optional color palette (ARGB ints).</param>
    /// <returns>The selected ARGB color.</returns>
    private int GetGroundCellColorPerpotional(double visits, int minVisits, int maxVisits, int[]? groundCellColorLibrary)
    {
        if ((groundCellColorLibrary is null) || (groundCellColorLibrary.Length == 0))
        {
            Color c = Color.White;
            return c.ToArgb();
        }

        if ((groundCellColorLibrary.Length == 1) || (maxVisits <= minVisits))
            return groundCellColorLibrary[groundCellColorLibrary.Length - 1];


        // Pick the palette entry of the band the visits fall into
        var loIndex = (int)Math.Min(Math.Max((visits - minVisits) / ((double)(maxVisits - minVisits) / groundCellColorLibrary.Length), 0d), groundCellColorLibrary.Length - 1);

        return groundCellColorLibrary[loIndex];
    }

    private Mesh MakeMeshCell(Mesh ground, int meshFaceIndex)
    {
        var mesh = new Mesh();

        ground.Faces.GetFaceVertices(meshFaceIndex, out var v1, out var v2, out var v3, out var v4);

        mesh.Vertices.Add(v1);
        mesh.Vertices.Add(v2);
        mesh.Vertices.Add(v3);
        mesh.Vertices.Add(v4);

        mesh.Faces.AddFace(0, 1, 2, 3);

        mesh.VertexColors.CreateMonotoneMesh(_MeshColor);
        mesh.FaceNormals.ComputeFaceNormals();
        mesh.Normals.ComputeNormals();
        mesh.Compact();

        return mesh;
    }

    private Dictionary<int, Dictionary<int, List<int>>> BuildAdjacenMeshTopology(Mesh mesh, int meshFaceIndex, int maxProximity)
    {
        Dictionary<int, List<int>> adjacencyRingsWeightedMap = [];
        HashSet<int> hashedFaceIndices = [];
        List<int> adjacentIndices = mesh.Faces.AdjacentFaces(meshFaceIndex).ToList();

        adjacencyRingsWeightedMap[0] = adjacentIndices;

        foreach (var n in adjacentIndices)
        {
            hashedFaceIndices.Add(n);
        }

        for (int i = 1; i < maxProximity; i++)
        {
            adjacencyRingsWeightedMap[i] = [];

            foreach (var adjacentFaceIndex in adjacencyRingsWeightedMap[i - 1])
            {
                var foundNewIndicesInAdjacency = mesh.Faces.AdjacentFaces(adjacentFaceIndex);

                foreach (var newIndexInAdjacency in foundNewIndicesInAdjacency)
                {
                    bool alreadyIndexed = hashedFaceIndices.Contains(newIndexInAdjacency);

                    var isEqualToCenterMeshFaceIndex = newIndexInAdjacency == meshFaceIndex;

                    if (!alreadyIndexed && !isEqualToCenterMeshFaceIndex)
                    {
                        hashedFaceIndices.Add(newIndexInAdjacency);
                        adjacencyRingsWeightedMap[i].Add(newIndexInAdjacency);
                    }
                }
            }
            if (adjacencyRingsWeightedMap[i].Count == 0)
            {
                adjacencyRingsWeightedMap.Remove(i);
                break;
            }
        }

        return AdjacenMeshTopology(mesh, adjacencyRingsWeightedMap);
    }

    /// <summary>
    /// Groups the faces of every outer adjacency ring under the directly adjacent face whose center is closest.
    /// </summary>
    /// <param name="mesh">The parent mesh containing faces.</param>
    /// <param name="adjacencyWeightedMap">Precomputed adjacency rings grouped by level index (level 0 holds the directly adjacent faces).</param>
    /// <returns>
    /// A dictionary keyed by the mesh index of each directly adjacent face. Each value maps
    /// a ring level to the mesh indices of that ring assigned to this face.
    /// </returns>
    private Dictionary<int, Dictionary<int, List<int>>> AdjacenMeshTopology(Mesh mesh, Dictionary<int, List<int>> adjacencyWeightedMap)
    {
        Dictionary<int, Dictionary<int, List<int>>> faceIndexToTopologyPositions = [];

        List<Point3d> meshQuadrantCenterPoints = [];

        Dictionary<int, int> positionToGroundIndexLookup = [];

        List<int> firstRingIndices = adjacencyWeightedMap[0];

        for (int i = 0; i < firstRingIndices.Count; i++)
        {
            int meshfaceIndex = firstRingIndices[i];

            var quarterPoint = mesh.Faces.GetFaceCenter(meshfaceIndex);

            meshQuadrantCenterPoints.Add(quarterPoint);
            positionToGroundIndexLookup[i] = meshfaceIndex;

            faceIndexToTopologyPositions[meshfaceIndex] = [];
        }

        var pointCloud = new PointCloud(meshQuadrantCenterPoints);

        foreach (var kvp in adjacencyWeightedMap)
        {
            int levelIndex = kvp.Key;

            if (levelIndex == 0)
                continue;

            foreach (var generalMeshfaceIndex in kvp.Value)
            {
                var probePoint = mesh.Faces.GetFaceCenter(generalMeshfaceIndex);

                int closestPointIndex = pointCloud.ClosestPoint(probePoint);

                int portalMeshIndex = positionToGroundIndexLookup[closestPointIndex];

                if (!faceIndexToTopologyPositions[portalMeshIndex].ContainsKey(levelIndex))
                {
                    faceIndexToTopologyPositions[portalMeshIndex][levelIndex] = [];
                }

                faceIndexToTopologyPositions[portalMeshIndex][levelIndex].Add(generalMeshfaceIndex);
            }
        }

        return faceIndexToTopologyPositions;
    }

    #endregion

    public override string ToString() => Melvofen_Physics_GroundMesh_Goo.constMelvofen_Physics_Ground_Goo_Name;
}
