/*
 * Models one face of a ground mesh as a cell that agents can visit. Each cell keeps a one-face
 * copy of the mesh for display, its center point, and the faces that lie in successive rings
 * around it, grouped under the nearest adjacent face. The constructor builds those rings by
 * breadth-first search over face adjacency, then places an optional character at the face center.
 * GetVisitWeight lazily turns one group of rings into a per-ring best sociability and face index,
 * reading other cells from a shared dictionary keyed by face index. ApplyVisit and ApplyColorRange
 * add to the visit count and repaint the cell from a gradient, and Duplicate copies the cell with
 * fresh collections but an empty agent list.
 */
using BellaNex.Domain.CA;
using BellaNex.Infrastructure.Grasshopper;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Domain.Common;

public partial class GroundCellClass
{
    //MeshProperties
    [FieldKey(PersistMode2.Default2)] internal int _MeshIndex;
    /// <summary>
    /// Standalone single-face mesh built from the ground face. ApplyVisit and ApplyColorRange
    /// overwrite its vertex colors to show visits.
    /// </summary>
    [FieldKey(PersistMode2.Default2)] internal Mesh _MeshCell;
    /// <summary>
    /// Center of the ground face, used as the target point when the character is aligned.
    /// </summary>
    [FieldKey(PersistMode2.Default2)] internal Point3d _Location;

    //AgentProperties
    [FieldKey(PersistMode2.Default2)] internal bool _Visitable;
    /// <summary>
    /// Accumulated visits, kept as a double because ApplyVisit may add a fractional marker count.
    /// </summary>
    [FieldKey(PersistMode2.Default2)] internal double _VisitsCount;
    [FieldKey(PersistMode2.Default2)] internal Color _MeshColor;

    /// <summary>
    /// ARGB value of the last color ApplyVisit painted. ApplyVisit compares the new value with it
    /// so it can skip repainting.
    /// </summary>
    internal int ColorArgb;
    /// <summary>
    /// The four vertex indices of the ground face in A, B, C, D order. For a triangle, Rhino
    /// repeats C as D.
    /// </summary>
    internal List<int> FaceVertexIndices;
    /// <summary>
    /// The key is an adjacent face index. The value maps a ring number (1 and up) to the faces of
    /// that ring whose centers lie closest to that adjacent face. Ring 0 appears only as the outer
    /// keys.
    /// </summary>
    internal Dictionary<int, Dictionary<int, List<int>>> ProximityGroups;

    internal bool IsBlocked;
    internal bool IsReserved;
    /// <summary>
    /// Read by other cells when createNeighbourhoodMap picks the best face of each ring.
    /// </summary>
    internal double Sociability;
    internal int Capacity;

    //CAInstanceHandling
    internal List<Melvofen_CA_AgentInstance> Agents;

    /// <summary>
    /// A default character when none is enabled, otherwise a duplicate placed at _Location.
    /// </summary>
    internal Melvofen_Character Character;
    /// <summary>
    /// Keyed by reference (adjacent) face, with one best sociability per non-empty ring, filled
    /// lazily by createNeighbourhoodMap.
    /// </summary>
    internal Dictionary<int, List<double>> WeightSeries;
    /// <summary>
    /// Parallel to WeightSeries, with the same keys and positions, holding the face index that gave
    /// each weight.
    /// </summary>
    internal Dictionary<int, List<long>> TickHistory;

    /// <summary>
    /// Creates an empty white cell with empty collections. Duplicate starts from it and then copies
    /// the remaining fields over.
    /// </summary>
    public GroundCellClass()
    {
        _Visitable = true;
        _VisitsCount = 0.0;
        _MeshColor = Color.White;
        ColorArgb = Color.White.ToArgb();

        ProximityGroups = [];

        IsBlocked = false;
        IsReserved = false;

        Agents = [];

        Character = new Melvofen_Character();
        WeightSeries = [];
        TickHistory = [];
    }

    /// <summary>
    /// Passes no precomputed adjacency map, so adjacency comes from the mesh itself.
    /// </summary>
    public GroundCellClass(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity, Melvofen_Character character)
        : this(ground, meshIndex, sociability, capactiy, maxProximity, character, null) { }

    /// <summary>
    /// Fills the same defaults as the parameterless constructor, then reads face _index from
    /// _ground. When _adjacentFaceMap is given, it is indexed by face and replaces mesh adjacency
    /// queries for faces within its range. _maxProximity is the number of rings searched, with the
    /// adjacent faces counted as ring 0.
    /// </summary>
    internal GroundCellClass(Mesh _ground, int _index, double _sociability, int _capacity, int _maxProximity, Melvofen_Character character, List<int[]> _adjacentFaceMap = null)
    {
        _Visitable = true;
        _VisitsCount = 0.0;
        _MeshColor = Color.White;
        ColorArgb = Color.White.ToArgb();

        ProximityGroups = [];

        IsBlocked = false;
        IsReserved = false;

        Agents = [];

        Character = new Melvofen_Character();
        WeightSeries = [];
        TickHistory = [];

        _MeshIndex = _index;
        _Location = _ground.Faces.GetFaceCenter(_index);
        FaceVertexIndices = [_ground.Faces[_index].A, _ground.Faces[_index].B, _ground.Faces[_index].C, _ground.Faces[_index].D];
        Capacity = _capacity;
        Sociability = _sociability;
        // _MeshColor must already be set at this point, because buildMesh paints the new mesh with
        // it.
        _MeshCell = buildMesh(_ground, _index);
        ProximityGroups = buildNeighbourhoodMap(_ground, _index, _maxProximity, _adjacentFaceMap);

        // A disabled character is not copied, so the fresh default from above stays in place.
        if (!character.IsEnabled) return;

        Character = character.DuplicateCharacter();
        AlignToLocation();
    }

    /// <summary>
    /// Copies one face into its own four-vertex mesh in face order, so the cell can be colored
    /// without touching the ground mesh.
    /// </summary>
    private Mesh buildMesh(Mesh _ground, int _index)
    {
        Mesh _mesh = new();

        _ground.Faces.GetFaceVertices(_index, out Point3f A, out Point3f B, out Point3f C, out Point3f D);
        _mesh.Vertices.Add(A); _mesh.Vertices.Add(B); _mesh.Vertices.Add(C); _mesh.Vertices.Add(D);
        _mesh.Faces.AddFace(0, 1, 2, 3);
        _mesh.FaceNormals.ComputeFaceNormals();
        _mesh.Normals.ComputeNormals();
        _mesh.Compact();
        // Gives every vertex the current color, which is the state ApplyVisit's vertex-count check
        // later looks for.
        _mesh.VertexColors.CreateMonotoneMesh(_MeshColor);

        return _mesh;
    }
    /// <summary>
    /// Builds new containers for every nested dictionary and list and duplicates the mesh and
    /// character, so edits to the copy's collections leave this cell's collections unchanged.
    /// Agents are not copied: the copy keeps the empty list from the parameterless constructor.
    /// </summary>
    internal GroundCellClass Duplicate()
    {
        Dictionary<int, Dictionary<int, List<int>>> neighbourhoodMapB = [];
        foreach (KeyValuePair<int, Dictionary<int, List<int>>> dictA in ProximityGroups)
        {
            Dictionary<int, List<int>> tempDictA = [];
            foreach (KeyValuePair<int, List<int>> dictB in dictA.Value)
            {
                tempDictA.Add(dictB.Key, [.. dictB.Value]);
            }
            neighbourhoodMapB.Add(dictA.Key, tempDictA);
        }

        Dictionary<int, List<double>> closestCostFromIndexes = [];
        foreach (KeyValuePair<int, List<double>> dictA in WeightSeries)
        {
            closestCostFromIndexes.Add(dictA.Key, [.. dictA.Value]);
        }

        Dictionary<int, List<long>> closestRefIndexFromIndexes = [];
        foreach (KeyValuePair<int, List<long>> dictA in TickHistory)
        {
            closestRefIndexFromIndexes.Add(dictA.Key, [.. dictA.Value]);
        }

        GroundCellClass tempGC = new()
        {
            _MeshIndex = this._MeshIndex,
            _MeshCell = this._MeshCell.DuplicateMesh(),
            FaceVertexIndices = new List<int>(this.FaceVertexIndices),
            _MeshColor = this._MeshColor,
            ColorArgb = this.ColorArgb,
            _Location = new Point3d(this._Location),
            ProximityGroups = neighbourhoodMapB,
            Sociability = this.Sociability,
            IsBlocked = this.IsBlocked,
            IsReserved = this.IsReserved,
            Capacity = this.Capacity,
            _Visitable = this._Visitable,
            _VisitsCount = this._VisitsCount,
            Character = this.Character.DuplicateCharacter(),
            WeightSeries = closestCostFromIndexes,
            TickHistory = closestRefIndexFromIndexes
        };
        return tempGC;
    }
    /// <summary>
    /// Returns the best sociability of one ring behind the adjacent face _refCellIndex and writes
    /// that face's index to _refIndex. _meshIndex picks the position: 2 reads the first stored
    /// ring, 3 the second, and larger values stop at the last stored ring. For example, _meshIndex
    /// 5 with two stored rings reads position 1. Any miss returns 0.0 with _refIndex 0.
    /// </summary>
    internal double GetVisitWeight(int _refCellIndex, int _meshIndex, Dictionary<int, GroundCellClass> _cachedGroundCells, out long _refIndex)
    {
        double val = 0.0;
        _refIndex = 0;
        // Values of 1 or less never select a ring.
        if (_meshIndex <= 1)
        {
            return val;
        }
        if (!this.ProximityGroups.TryGetValue(_refCellIndex, out var options))
        {
            return val;
        }

        // Builds the cached series for this reference face on first use; later calls reuse it.
        createNeighbourhoodMap(_refCellIndex, options, _cachedGroundCells);

        if (!this.WeightSeries.TryGetValue(_refCellIndex, out var optionsB))
        {
            return val;
        }
        if (!this.TickHistory.TryGetValue(_refCellIndex, out var optionsC))
        {
            return val;
        }
        if (optionsB.Count == 0)
        {
            return val;
        }

        // Clamps the position so that a step beyond the stored rings reads the last one.
        int index = Math.Min(_meshIndex - 1, optionsB.Count - 1);

        _refIndex = optionsC[index];
        val = optionsB[index];
        return val;
    }
    // Fills, once per neighbouring cell, the weight (sociability) and the index of the most sociable
    // visitable cell of each ring that lies behind that neighbour.
    private void createNeighbourhoodMap(int _refCellIndex, Dictionary<int, List<int>> _rings, Dictionary<int, GroundCellClass> _cachedGroundCells)
    {
        // Results are cached per reference face and never recomputed here. Later changes to other
        // cells' _Visitable or Sociability therefore do not show until these entries are removed.
        if (this.WeightSeries.ContainsKey(_refCellIndex) && this.TickHistory.ContainsKey(_refCellIndex))
        {
            return;
        }

        List<double> weights = [];
        List<long> indices = [];
        // Rings are taken in ascending order, so list positions follow distance from this cell.
        foreach (int ring in _rings.Keys.OrderBy(k => k))
        {
            double bestWeight = double.MinValue;
            long bestIndex = -1;
            foreach (int faceID in _rings[ring])
            {
                // Faces missing from the shared cache, or not visitable, cannot win.
                if (!_cachedGroundCells.TryGetValue(faceID, out GroundCellClass cell) || !cell._Visitable)
                {
                    continue;
                }
                // The strict comparison keeps the first face met among equal sociabilities.
                if (cell.Sociability > bestWeight)
                {
                    bestWeight = cell.Sociability;
                    bestIndex = faceID;
                }
            }
            // A ring with no candidate is dropped rather than padded, so after a skipped ring the
            // list position no longer equals ring number minus one. For example, rings 1, 2 and 3
            // with ring 2 empty store ring 3 at position 1.
            if (bestIndex < 0)
            {
                continue;
            }
            weights.Add(bestWeight);
            indices.Add(bestIndex);
        }

        this.WeightSeries[_refCellIndex] = weights;
        this.TickHistory[_refCellIndex] = indices;
    }

    /// <summary>
    /// Adds to the visit count according to the mode, picks a color from the gradient and repaints
    /// the cell. _simulateMovement selects the interpolated gradient; otherwise stepped bins are
    /// used. When _colorCache is not null, it is shared so each ARGB value becomes a Color only
    /// once.
    /// </summary>
    internal void ApplyVisit(bool _simulateMovement, int[] _colorArray, Dictionary<int, Color> _colorCache, int _gradientLower, int _gradientUpper, double _markerAgentCount, Melvofen_ComponentTemplate.Choice _toggleToDestinationField)
    {
        int argb = 0;
        // Only the Fourth and Third choices add visits; any other choice just repaints from the
        // current count.
        if (_toggleToDestinationField == Melvofen_ComponentTemplate.Choice.Fourth)
        {
            _VisitsCount += _markerAgentCount;
        }
        else if (_toggleToDestinationField == Melvofen_ComponentTemplate.Choice.Third)
        {
            _VisitsCount += Agents.Count;
        }

        argb = _simulateMovement
            ? simulateColor(_VisitsCount, _gradientLower, _gradientUpper, _colorArray)
            : agentMarkerColor(_VisitsCount, _gradientLower, _gradientUpper, _colorArray);

        // Skips work when the color is unchanged and every vertex already has a color. A mesh
        // whose vertex colors were cleared is always repainted.
        if (argb == ColorArgb && _MeshCell.VertexColors.Count == _MeshCell.Vertices.Count)
        {
            return;
        }

        if (_colorCache == null || !_colorCache.TryGetValue(argb, out var value))
        {
            value = Color.FromArgb(argb);
            if (_colorCache != null)
            {
                _colorCache.Add(argb, value);
            }
        }

        _MeshCell.VertexColors.Clear();
        for (int i = 0; i < _MeshCell.Vertices.Count; i++)
        {
            _MeshCell.VertexColors.Add(value);
        }
        _MeshColor = value;
        ColorArgb = argb;
    }

    /// <summary>
    /// Maps the visit count to one of several equal-width bins between the bounds. For example,
    /// with lower 0, upper 100 and four colors the step is 25: 60 visits gives 2.4 and color 2, 100
    /// or more clamps to color 3, and counts under the lower bound give color 0.
    /// </summary>
    private int agentMarkerColor(double _visitors, int _gradientLower, int _gradientUpper, int[] _colorArray)
    {
        int color = _gradientLower;
        // No colors gives white. One color, or an empty or inverted range, gives the last color.
        if (_colorArray == null || (_colorArray.Length == 0))
        {
            color = System.Drawing.Color.White.ToArgb();
        }
        else
        {
            if (_colorArray.Length == 1 || _gradientUpper <= _gradientLower)
            {
                color = _colorArray[_colorArray.Length - 1];
            }
            else
            {
                int colorCount = _colorArray.Length;
                double step = (_gradientUpper - _gradientLower) / (double)colorCount;
                int index = (int)Math.Min(Math.Max((_visitors - _gradientLower) / step, 0.0), colorCount - 1);
                color = _colorArray[index];
            }
        }
        return color;
    }

    /// <summary>
    /// Blends linearly, channel by channel, between the two gradient stops around the normalized
    /// count. For example, bounds 0 to 100 with three stops and 75 visits give normalized 0.75 and
    /// position 1.5, so stops 1 and 2 are mixed half and half.
    /// </summary>
    private static int simulateColor(double _visitors, int _gradientLower, int _gradientUpper, int[] _gradientArray)
    {
        int color = _gradientLower;
        if (_gradientArray == null || (_gradientArray.Length == 0))
        {
            color = System.Drawing.Color.White.ToArgb();
        }
        else
        {
            if (_gradientArray.Length == 1 || _gradientUpper <= _gradientLower)
            {
                color = _gradientArray[_gradientArray.Length - 1];
            }
            else
            {
                double normalizedMarkerCount = (_visitors - _gradientLower) / (_gradientUpper - _gradientLower);
                // Counts outside the bounds clamp to the first or last stop.
                normalizedMarkerCount = Math.Max(0.0, Math.Min(1.0, normalizedMarkerCount));
                double index = normalizedMarkerCount * (_gradientArray.Length - 1);
                int lower = (int)Math.Floor(index);
                // At normalized 1.0, lower is already the last stop, so upper is clamped to it
                // instead of running past the array.
                int upper = Math.Min(lower + 1, _gradientArray.Length - 1);
                double t = index - lower;
                int lowerRock = _gradientArray[lower];
                int higherRock = _gradientArray[upper];
                int tempA = interpolateChannel(alphaChannel(lowerRock), alphaChannel(higherRock), t);
                int tempR = interpolateChannel(redChannel(lowerRock), redChannel(higherRock), t);
                int tempG = interpolateChannel(greenChannel(lowerRock), greenChannel(higherRock), t);
                int tempB = interpolateChannel(blueChannel(lowerRock), blueChannel(higherRock), t);
                color = colorASRGB(tempA, tempR, tempG, tempB);
            }
        }
        return color;
    }
    /// <summary>
    /// Rounds the blended value, to even at .5, and clamps it to the 0 to 255 channel range.
    /// </summary>
    private static int interpolateChannel(int _from, int _to, double _t)
    {
        int val = (int)Math.Round(_from + (_to - _from) * _t);
        if (val < 0) return 0;
        if (val > 255) return 255;
        return val;
    }
    /// <summary>
    /// The shift binds tighter than the mask, so each function reads one byte. The mask also strips
    /// the sign bits that an arithmetic shift brings in when alpha is 128 or more.
    /// </summary>
    private static int alphaChannel(int _val) => _val >> 24 & 255;
    private static int redChannel(int _val) => _val >> 16 & 255;
    private static int greenChannel(int _val) => _val >> 8 & 255;

    private static int blueChannel(int _val) => _val & 255;
    /// <summary>
    /// Packs the channels back into an ARGB int. An alpha of 128 or more gives a negative value,
    /// the same form Color.ToArgb returns.
    /// </summary>
    private static int colorASRGB(int _colorA, int _colorR, int _colorG, int _colorB) => _colorA << 24 | _colorR << 16 | _colorG << 8 | _colorB;
    /// <summary>
    /// Runs a breadth-first search in rings around _currentFaceID. Ring 0 holds the adjacent faces,
    /// and ring i holds the faces first reached from ring i-1, so each face appears in one ring
    /// only. Rings 0 to maxSearchNo - 1 are searched, stopping at the first empty ring, which is
    /// removed. sortFaceCellMap then regroups the rings.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<int>>> buildNeighbourhoodMap(Mesh _mesh, int _currentFaceID, int maxSearchNo, List<int[]> _adjacentFaceMap = null)
    {
        Dictionary<int, List<int>> reachableCells = [];
        HashSet<int> seen = [];
        List<int> nextCellsA = getAdjacentFaces(_mesh, _currentFaceID, _adjacentFaceMap).ToList();
        reachableCells[0] = nextCellsA;

        foreach (int val in nextCellsA)
        {
            // Ring 0 is marked seen so later rings do not repeat it. The start face is not in
            // seen; the check below excludes it instead.
            seen.Add(val);
        }

        for (int i = 1; i < maxSearchNo; i++)
        {
            reachableCells[i] = [];
            foreach (int val in reachableCells[i - 1])
            {
                int[] adjacentFaces = getAdjacentFaces(_mesh, val, _adjacentFaceMap);
                for (int i2 = 0; i2 < adjacentFaces.Length; i2++)
                {
                    int i3 = adjacentFaces[i2];
                    if (!seen.Contains(i3) && i3 != _currentFaceID)
                    {
                        seen.Add(i3);

                        reachableCells[i].Add(i3);
                    }
                }
            }
            // Once a ring comes out empty no later ring can grow, so the search ends. A face with
            // no neighbours ends with only an empty ring 0, so sortFaceCellMap never looks up a
            // ring-0 center.
            if (reachableCells[i].Count == 0)
            {
                reachableCells.Remove(i);
                break;
            }
        }

        Dictionary<int, Dictionary<int, List<int>>> final = sortFaceCellMap(_mesh, reachableCells);

        return final;
    }

    /// <summary>
    /// Uses the precomputed map when _index lies within it and mesh adjacency otherwise. A null
    /// entry becomes an empty array so callers can loop without checks.
    /// </summary>
    private static int[] getAdjacentFaces(Mesh _mesh, int _index, List<int[]> _adjacentFaceMap = null)
    {

        if ((_adjacentFaceMap != null && _index >= 0 && _index < _adjacentFaceMap.Count))
        {
            int[] temp = _adjacentFaceMap[_index];
            if (temp == null)
            {
                temp = [];
            }
            return temp;
        }
        else
        {
            int[] temp = _mesh.Faces.AdjacentFaces(_index);
            if (temp == null)
            {
                temp = [];
            }
            return temp;
        }
    }
    /// <summary>
    /// Assigns each face of rings 1 and up to the adjacent face whose center is nearest its own.
    /// Every ring-0 face becomes an outer key with an empty ring dictionary, so an adjacent face
    /// with nothing assigned still has an entry.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<int>>> sortFaceCellMap(Mesh _mesh, Dictionary<int, List<int>> _faceCell)
    {
        Dictionary<int, Dictionary<int, List<int>>> thesubList = [];
        List<int> centerKeys = _faceCell[0];

        List<Point3d> meshCenter = [];

        Dictionary<int, int> centerKeyRef = [];
        for (int i = 0; i < centerKeys.Count; i++)
        {
            int key = centerKeys[i];
            // ClosestPoint returns a position in the point cloud, and this maps that position back
            // to a face index.
            centerKeyRef[i] = key;

            thesubList[key] = [];
            Point3d point = _mesh.Faces.GetFaceCenter(key);
            meshCenter.Add(point);
        }
        PointCloud circles = new(meshCenter);

        foreach (KeyValuePair<int, List<int>> tempColl in _faceCell)
        {
            int i = tempColl.Key;

            // Ring-0 faces are the group keys themselves and are not assigned.
            if (i == 0)
            {
                continue;
            }
            foreach (int faceID in tempColl.Value)
            {

                Point3d pointOP = _mesh.Faces.GetFaceCenter(faceID);
                int indexOP = centerKeyRef[circles.ClosestPoint(pointOP)];

                bool addSub = thesubList[indexOP].ContainsKey(i);

                if (!addSub)
                    thesubList[indexOP][i] = [];

                thesubList[indexOP][i].Add(faceID);
            }

        }
        return thesubList;
    }

    /// <summary>
    /// Moves the character geometry from its stored plane to a world-XY-oriented plane at
    /// _Location, then stores that plane. A second call therefore applies an identity transform.
    /// </summary>
    internal void AlignToLocation()
    {
        if (Character.IsEnabled == false)
        {
            return;
        }

        Plane targetMarkerPlane = new(_Location, Plane.WorldXY.XAxis, Plane.WorldXY.YAxis);
        Transform markerTransformer = Transform.PlaneToPlane(Character._Plane, targetMarkerPlane);

        foreach (GeometryBase targetGeo in Character._Geometry)
        {
            targetGeo.Transform(markerTransformer);
        }

        Character._Plane = targetMarkerPlane;
    }
    public override string ToString() { return " "; }

    /// <summary>
    /// Adds the current agent count to the visits and repaints every vertex with a stepped color
    /// from matchingColors. ColorArgb is not updated here, so ApplyVisit's skip check still
    /// compares against the value ApplyVisit set last.
    /// </summary>
    internal void ApplyColorRange(List<Color> matchingColors, int gradientLower, int gradientUpper)
    {
        _VisitsCount += Agents.Count;

        // The count is truncated to int for the lookup, so 3.7 visits are binned as 3.
        Color color = simulateColor((int)_VisitsCount, gradientLower, gradientUpper, matchingColors);

        _MeshCell.VertexColors.Clear();

        for (int i = 0; i < _MeshCell.Vertices.Count; i++)
        {
            _MeshCell.VertexColors.Add(color);
        }

        _MeshColor = color;
    }
    /// <summary>
    /// Uses the same stepped bins as agentMarkerColor, but over a list of colors; only equal bounds
    /// return the last color. For example, bounds 0 to 100 with five colors give a bin width of 20,
    /// so 45 visits gives 2.25 and color 2. The variable color holds the color count.
    /// </summary>
    private Color simulateColor(int _visitors, int _gradientLower, int _gradientUpper, List<Color> _gradientArray)
    {
        double index;
        int lower;
        double t;

        int color = _gradientArray.Count;
        if (color == 0) return Color.White;
        if (_gradientUpper == _gradientLower) return _gradientArray[color - 1];

        t = (_gradientUpper - _gradientLower) / (double)color;
        index = (_visitors - _gradientLower) / t;
        lower = (int)Math.Min(Math.Max(index, 0.0), color - 1);
        return _gradientArray[lower];
    }
}
