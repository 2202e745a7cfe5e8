/*
 * Models one face of a ground mesh as a simulation cell. It copies that face into its own coloured
 * mesh and records the face centre. It also precomputes rings of nearby faces, grouping each ring
 * under whichever edge-adjacent neighbour lies closest. During a run the cell collects agents in
 * Agents and accumulates _VisitsCount, and ApplyVisitColor or ApplyVisitColors turn that count
 * into a gradient colour painted on every vertex of the cell mesh. DuplicateCell deep-copies the
 * geometry and neighbour map for snapshots, and AlignToLocation moves an attached character's
 * geometry onto the cell centre.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class GroundCellClass
    {
        /// <summary>
        /// Index of the source face in the ground mesh, which is also the face whose surroundings
        /// NeighbourMap describes.
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal int _MeshIndex;
        [Persist(PersistTarget.Always)]
        internal Mesh _MeshCell;
        [Persist(PersistTarget.Always)]
        internal Point3d _Location;

        /// <summary>
        /// Vertex indices A, B, C and D of the source face in the ground mesh; for a triangular
        /// face Rhino repeats C as D.
        /// </summary>
        internal List<int> FaceVertexIndices;

        [Persist(PersistTarget.Always)]
        internal bool _Visitable;

        /// <summary>
        /// Running total stored as a double; it is only ever increased here, by ApplyVisitColor or
        /// ApplyVisitColors, and it drives the cell colour.
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal double _VisitsCount;

        [Persist(PersistTarget.Always)]
        internal System.Drawing.Color _MeshColor;

        /// <summary>
        /// Outer key is a face sharing an edge with this cell, inner key is a ring depth starting
        /// at 1, and the value lists the faces at that depth whose centres lie nearest to that
        /// neighbour.
        /// </summary>
        internal Dictionary<int, Dictionary<int, List<int>>> NeighbourMap; 

        internal bool IsBlocked;

        internal bool IsOccupied;
        internal double Sociability;
        internal int Capacity;

        /// <summary>
        /// Agents currently standing on this cell; the simulation adds and removes entries as
        /// agents move, and the Physics colouring mode and ApplyVisitColors add its count to the
        /// visits.
        /// </summary>
        internal List<Melvofen_CA_AgentInstance> Agents;

        internal Melvofen_Character Character;

        // Default values
        public GroundCellClass()
        {
            _Visitable = true;
            _VisitsCount = 0;
            _MeshColor = System.Drawing.Color.White;

            NeighbourMap = new Dictionary<int, Dictionary<int, List<int>>>();

            IsBlocked = false;
            IsOccupied = false;

            Agents = new List<Melvofen_CA_AgentInstance>();

            Character = new Melvofen_Character();
        }

        /// <summary>
        /// Builds the cell from face meshIndex of ground, with maxProximity limiting how many rings
        /// GetNeighboringCellsByDepth gathers.
        /// </summary>
        public GroundCellClass(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity, Melvofen_Character character)
        {
            _Visitable = true;
            _VisitsCount = 0;
            // Must be set before ConstructFaceMesh runs below, because that method paints the new
            // cell mesh in this colour.
            _MeshColor = System.Drawing.Color.White;

            NeighbourMap = new Dictionary<int, Dictionary<int, List<int>>>();

            IsBlocked = false;
            IsOccupied = false;

            Agents = new List<Melvofen_CA_AgentInstance>();

            Character = new Melvofen_Character();

            Sociability = sociability;
            _MeshIndex = meshIndex;
            // Replaces the empty map created just above with the computed neighbour rings.
            NeighbourMap = GetNeighboringCellsByDepth(ground, meshIndex, maxProximity);
            FaceVertexIndices = new List<int>()
            {
                ground.Faces[meshIndex].A,
                ground.Faces[meshIndex].B,
                ground.Faces[meshIndex].C,
                ground.Faces[meshIndex].D
            };

            Capacity = capactiy;

            _MeshCell = ConstructFaceMesh(ground, meshIndex);
            _Location = ground.Faces.GetFaceCenter(meshIndex);

            // Only an enabled character is duplicated and moved onto the cell centre; a disabled
            // one leaves the default character created above in place.
            if (character.IsEnabled)
            {
                Character = character.DuplicateCharacter();

                AlignToLocation();
            }
        }

        /// <summary>
        /// Copies one face into a separate mesh with its own four vertices and a single face
        /// 0-1-2-3, so recolouring the cell never touches the ground mesh. Vertex colours are
        /// created after Compact, so their count matches the vertices that remain.
        /// </summary>
        private Mesh ConstructFaceMesh(Mesh ground, int faceIndex)
        {
            Mesh _meshCell = new Mesh();

            Point3f pointA;
            Point3f pointB;
            Point3f pointC;
            Point3f pointD;

            ground.Faces.GetFaceVertices(faceIndex, out pointA, out pointB, out pointC, out pointD);

            _meshCell.Vertices.Add(pointA);
            _meshCell.Vertices.Add(pointB);
            _meshCell.Vertices.Add(pointC); _meshCell.Vertices.Add(pointD);

            _meshCell.Faces.AddFace(0, 1, 2, 3);

            _meshCell.FaceNormals.ComputeFaceNormals();
            _meshCell.Normals.ComputeNormals();

            _meshCell.Compact();

            _meshCell.VertexColors.CreateMonotoneMesh(_MeshColor);

            return _meshCell;
        }

        /// <summary>
        /// Rebuilds the neighbour map level by level with new lists, so the copy's lists can be
        /// edited without affecting this cell. Agents and _VisitsCount are not assigned, so the
        /// copy starts with the default constructor's empty agent list and zero visits.
        /// </summary>
        internal GroundCellClass DuplicateCell()
        {
            Dictionary<int, Dictionary<int, List<int>>> costPaths = new Dictionary<int, Dictionary<int, List<int>>>();

            foreach (KeyValuePair<int, Dictionary<int, List<int>>> kvpKey in NeighbourMap)
            {
                Dictionary<int, List<int>> costPath = new Dictionary<int, List<int>>();

                foreach (KeyValuePair<int, List<int>> kvpValue in kvpKey.Value)
                {
                    costPath.Add(kvpValue.Key, new List<int>(kvpValue.Value));
                }

                costPaths.Add(kvpKey.Key, costPath);
            }

            GroundCellClass newClass = new GroundCellClass()
            {
                _MeshIndex = _MeshIndex,
                _MeshCell = _MeshCell.DuplicateMesh(),
                FaceVertexIndices = new List<int>(FaceVertexIndices),
                _MeshColor = _MeshColor,

                _Location = new Point3d(_Location),

                NeighbourMap = costPaths,
                Sociability = Sociability,
                IsBlocked = IsBlocked,
                IsOccupied = IsOccupied,
                Capacity = Capacity,
                _Visitable = _Visitable,
                Character = Character.DuplicateCharacter()
            };

            return newClass;
        }

        /// <summary>
        /// Adds to the visit count according to meshColoringMethod, then recolours the whole cell.
        /// With Unspecified the count grows by visitsAdd, with Physics it grows by the number of
        /// agents on the cell, and with any other setting it is unchanged but the colour is still
        /// recomputed. visitsMin and visitsMax bound the range that is mapped onto gradientColors.
        /// </summary>
        internal void ApplyVisitColor(bool proportional, List<Color> gradientColors, int visitsMin, int visitsMax, double visitsAdd, Templates.Melvofen_ComponentTemplate.ComponentSettings meshColoringMethod)
        {
            Templates.Melvofen_ComponentTemplate.ComponentSettings meshColoringMethodReplacement = meshColoringMethod;
            switch (meshColoringMethodReplacement)
            {
                case Templates.Melvofen_ComponentTemplate.ComponentSettings.Unspecified:
                    _VisitsCount += visitsAdd;
                    break;

                case Templates.Melvofen_ComponentTemplate.ComponentSettings.Physics:
                    _VisitsCount += Agents.Count;
                    break;

                default:
                    break;
            }

            // Determine the color of the cell based on the proportional flag.
            Color c = proportional ? ColorProportional(_VisitsCount, visitsMin, visitsMax, gradientColors) : ColorStepped(_VisitsCount, visitsMin, visitsMax, gradientColors);

            // The gradient uses Eto colours while the mesh stores System.Drawing colours, so the
            // result is converted once here.
            System.Drawing.Color meshColor = UiTheme.ToSystemColor(c);

            // Clear the existing vertex colors in the mesh cell.
            _MeshCell.VertexColors.Clear();

            // Add the newly determined color to each vertex color in the mesh cell.
            for (int i = 0; i < _MeshCell.Vertices.Count; i++)
            {
                _MeshCell.VertexColors.Add(meshColor);
            }

            // Set the current mesh color of the object to the determined color.
            _MeshColor = meshColor;
        }

        /// <summary>
        /// Splits [minRange, maxRange] into one equal band per colour and returns that band's
        /// colour, clamping outside values to the first or last colour. Example: a range of 0 to 10
        /// with 5 colours gives a step of 2; param 7 yields 3.5, truncated to index 3, and param 10
        /// yields 5, clamped to index 4. A zero-width range returns the last colour before any
        /// division happens.
        /// </summary>
        private Color ColorStepped(double param, int minRange, int maxRange, List<Color> colorList)
        {
            if (colorList.Count == 0) return Colors.White;
            if (maxRange == minRange) return colorList[colorList.Count - 1];
            double stepSize = (maxRange - minRange) / (double)colorList.Count;
            int colorIndex = (int)Math.Min(Math.Max((param - minRange) / stepSize, 0.0), colorList.Count - 1);

            Color c = colorList[colorIndex];

            return c;
        }

        /// <summary>
        /// Uses the same banding as ColorStepped, but for System.Drawing colours and an integer
        /// value; ApplyVisitColors relies on it.
        /// </summary>
        private System.Drawing.Color ColorSteppedByValue(int param, int minRange, int maxRange, List<System.Drawing.Color> colorList)
        {
            if (colorList.Count == 0) return System.Drawing.Color.White;
            if (maxRange == minRange) return colorList[colorList.Count - 1];
            double stepSize = (maxRange - minRange) / (double)colorList.Count;
            int colorIndex = (int)Math.Min(Math.Max((param - minRange) / stepSize, 0.0), colorList.Count - 1);

            System.Drawing.Color c = colorList[colorIndex];

            return c;
        }

        /// <summary>
        /// Blends linearly between neighbouring gradient colours. Example: with 3 colours, a range
        /// of 0 to 10 and param 7.5, the value normalises to 0.75 and scales by 2 to 1.5. That
        /// gives idx 1 and remainder 0.5, so the result lies halfway between colours 1 and 2. A
        /// range whose max is not above its min returns the last colour rather than dividing by a
        /// zero or negative width.
        /// </summary>
        private Color ColorProportional(double param, int minRange, int maxRange, List<Color> colorList)
        {
            Color c;

            // Check if the colorList is null or empty.
            if (colorList == null || colorList.Count == 0)
            {
                // Return white if there are no colors in the list.
                c = Colors.White;
            }
            else if (colorList.Count == 1 || maxRange <= minRange)
            {
                // If there is only one color in the list, select the last color in the list.
                c = colorList[colorList.Count - 1];
            }
            else
            {
                // Calculate the normalized interpolation value based on the input param and range bounds.
                double normol = (param - minRange) / (double)(maxRange - minRange);
                // Clamping keeps idx inside the list when counts fall below the minimum or rise
                // above the maximum.
                normol = Math.Max(0, Math.Min(1, normol));

                // Calculate the floor of the normalized interpolation value.
                double floor = (double)Math.Floor((normol * (colorList.Count - 1)));
                double remainder = (normol * (colorList.Count - 1)) - floor;

                // Calculate the indices of the two colors to interpolate between.
                int idx = (int)floor;
                // At the top of the range idx is already the last index, so nextIdx is clamped,
                // remainder is 0, and the last colour comes back exactly.
                int nextIdx = Math.Min(idx + 1, colorList.Count - 1);

                // Get the two colors to interpolate between.
                Color colorA = colorList[idx];
                Color colorB = colorList[nextIdx];

                // Interpolate between the two colors to create a new color.
                c = Color.FromArgb(Interpolate(colorA.Rb, colorB.Rb, remainder), Interpolate(colorA.Gb, colorB.Gb, remainder), Interpolate(colorA.Bb, colorB.Bb, remainder), Interpolate(colorA.Ab, colorB.Ab, remainder));
            }

            return c;
        }

        /// <summary>
        /// Blends one colour channel: param 0 gives a, param 1 gives b, and the rounded result is
        /// clamped to 0 through 255.
        /// </summary>
        private static int Interpolate(int a, int b, double param)
        {
            int intr = (int)Math.Round(a + (b - a) * param);

            if (intr < 0) return 0; else if (intr > 255) return 255; else return intr;
        }

        /// <summary>
        /// Runs a breadth-first search over edge-adjacent faces. Depth 0 holds the faces touching
        /// meshIndex, and each further depth holds faces first reached from the previous ring, up
        /// to depth maxDepth - 1. On a regular quad grid, depth 0 is the 4 edge neighbours and
        /// depth 1 is the 8 faces two edge steps away.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> GetNeighboringCellsByDepth(Mesh ground, int meshIndex, int maxDepth)
        {
            Dictionary<int, List<int>> cellDepth = new Dictionary<int, List<int>>();

            HashSet<int> visited = new HashSet<int>();

            List<int> neighbors = ground.Faces.AdjacentFaces(meshIndex).ToList();
            cellDepth[0] = neighbors;

            // Seeding visited with ring 0 keeps those faces out of later rings; the start face is
            // kept out by the explicit check below instead.
            foreach (var face in neighbors)
                visited.Add(face);

            // With maxDepth of 1 or less this loop does not run, and only ring 0 is kept.
            for (int depth = 1; depth < maxDepth; depth++)
            {
                cellDepth[depth] = new List<int>();

                foreach (int face in cellDepth[depth - 1])
                {
                    foreach (var adjacentIndex in ground.Faces.AdjacentFaces(face))
                    {
                        if (!visited.Contains(adjacentIndex) && adjacentIndex != meshIndex)
                        {
                            visited.Add(adjacentIndex);
                            cellDepth[depth].Add(adjacentIndex);
                        }
                    }
                }

                // An empty ring means the connected region is exhausted, so the ring is removed to
                // leave no empty depths and the search stops.
                if (cellDepth[depth].Count == 0)
                {
                    cellDepth.Remove(depth);
                    break;
                }
            }

            Dictionary<int, Dictionary<int, List<int>>> costPath = MapBackwardsAndForwardsPaths(ground, cellDepth);

            return costPath;
        }

        /// <summary>
        /// Assigns each face at depth 1 or beyond to the ring-0 neighbour whose centre is nearest
        /// its own centre. mapper turns a point-cloud index back into a face index, because the
        /// cloud stores points in the order of cellDepth[0].
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> MapBackwardsAndForwardsPaths(Mesh ground, Dictionary<int, List<int>> cellDepth)
        {
            Dictionary<int, Dictionary<int, List<int>>> costPath = new Dictionary<int, Dictionary<int, List<int>>>();

            List<Point3d> centerPoints = new List<Point3d>();
            List<int> idxHolder = cellDepth[0];
            Dictionary<int, int> mapper = new Dictionary<int, int>();

            for (int i = 0; i < idxHolder.Count; i++)
            {
                Point3d point = ground.Faces.GetFaceCenter(idxHolder[i]);

                centerPoints.Add(point);
                mapper[i] = idxHolder[i];

                // Every ring-0 neighbour gets an entry, even if no farther face is later assigned
                // to it.
                costPath[idxHolder[i]] = new Dictionary<int, List<int>>();
            }

            PointCloud centerPointCloud = new PointCloud(centerPoints);

            foreach (var depth in cellDepth)
            {
                int level = depth.Key;

                if (level == 0) continue;

                foreach (var faceIndex in depth.Value)
                {
                    Point3d center = ground.Faces.GetFaceCenter(faceIndex);

                    int mappedIndex = centerPointCloud.ClosestPoint(center);
                    int closestIndex = mapper[mappedIndex];

                    // Depth lists are created on demand, so a neighbour only has depth keys for
                    // which some face chose it.
                    if (!costPath[closestIndex].ContainsKey(level))
                    {
                        costPath[closestIndex][level] = new List<int>();
                    }

                    costPath[closestIndex][level].Add(faceIndex);
                }
            }
            return costPath;
        }

        /// <summary>
        /// Moves the character's geometry from its recorded plane to a world-aligned plane centred
        /// on the cell, then records that plane. A second call with an unchanged location therefore
        /// applies an identity transform.
        /// </summary>
        internal void AlignToLocation()
        {
            // Ensure that the character has an active shape
            if (Character.IsEnabled == false) return;

            // Define the plane on which to align the shape by the cells's center and global axis
            Plane planeForShape = new Plane(_Location, Plane.WorldXY.XAxis, Plane.WorldXY.YAxis);

            Transform transformToNewPlane = Transform.PlaneToPlane(Character._Plane, planeForShape);

            // Transform all character geometries to align with the new position on the plane
            foreach (var geo in Character._Geometry)
            {
                geo.Transform(transformToNewPlane);
            }

            // Redefine plane
            Character._Plane = planeForShape;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Adds the number of agents on the cell to the visit count and recolours the cell with
        /// stepped System.Drawing colours. The count is truncated to int before banding, so 4.9
        /// visits falls in the same band as 4.
        /// </summary>
        internal void ApplyVisitColors(List<System.Drawing.Color> gradientColors, int min, int max)
        {
            _VisitsCount += Agents.Count;

            // Call the ColorSteppedByValue function to determine the color of the cell.
            System.Drawing.Color c = ColorSteppedByValue((int)_VisitsCount, min, max, gradientColors);

            // Clear the existing vertex colors in the mesh cell.
            _MeshCell.VertexColors.Clear();

            // Add the newly determined color to each vertex color in the mesh cell.
            for (int i = 0; i < _MeshCell.Vertices.Count; i++)
            {
                _MeshCell.VertexColors.Add(c);
            }

            // Set the current mesh color of the object to the determined color.
            _MeshColor = c;
        }
    }
}
