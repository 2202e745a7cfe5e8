/*
 * Represents one face of a ground mesh as a cell that keeps its own coloured copy of the face, a
 * running visit total and an averaged flow vector. A constructor copies the face centre and vertex
 * indices and builds the single-face mesh in white. When given proximity settings, it also groups
 * the surrounding faces into rings of distance, then by which directly adjacent face each one lies
 * nearest. During a run the simulation appends agent velocities to Vectors and calls AddVisits,
 * which raises the visit total, recolours the cell from a gradient and averages the stored
 * velocities into the field vector. Clone makes an independent copy, including the nested
 * neighbour lists, so a copied simulation can change its cells without touching the cells it was
 * copied from.
 */
using BellaNex.Archive.v1._1._0.DefaultParameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    public class Mirivel_Physics_GroundCell
    {
        /// <summary>
        /// Fields marked with PersistAttribute(PersistTarget.Always) are the ones tagged for
        /// saving; Vectors, FaceVertices, Neighbours, the flags, Sociability and Capacity carry no
        /// such tag.
        /// </summary>
        [PersistAttribute(PersistTarget.Always)]
        internal int _MeshIndex;

        [PersistAttribute(PersistTarget.Always)]
        internal Mesh _MeshCell;

        [PersistAttribute(PersistTarget.Always)]
        internal Point3d _Location;

        [PersistAttribute(PersistTarget.Always)]
        internal Vector3d _FieldVector;

        /// <summary>
        /// A double rather than a count of whole visits, because AddVisits adds fractional weights
        /// such as the distance-based densities the simulation passes in.
        /// </summary>
        [PersistAttribute(PersistTarget.Always)]
        internal double _VisitsCount;

        [PersistAttribute(PersistTarget.Always)]
        internal Color _MeshColor;

        /// <summary>
        /// Velocities recorded by agents passing near the cell; AddVisits averages every entry here
        /// into _FieldVector, and nothing in this class ever clears the list.
        /// </summary>
        internal List<Vector3d> Vectors;

        internal List<int> FaceVertices;

        /// <summary>
        /// Keyed by each directly adjacent (ring 0) face index; each value maps a ring number of 1
        /// or more to the faces of that ring lying nearest that adjacent face, so ring 0 appears
        /// only as the outer keys.
        /// </summary>
        internal Dictionary<int, Dictionary<int, List<int>>> Neighbours;

        internal bool IsEdge;

        internal bool IsActive;

        internal double Sociability;

        internal int Capacity;

        /// <summary>
        /// Leaves FaceVertices, _MeshCell and _Location unset; Clone uses it and then fills every
        /// field through an object initializer.
        /// </summary>
        public Mirivel_Physics_GroundCell()
        {
            _VisitsCount = 0.0;
            _MeshColor = Color.White;
            Vectors = new List<Vector3d>();
            Neighbours = new Dictionary<int, Dictionary<int, List<int>>>();
            IsEdge = false;
            IsActive = false;
        }

        /// <summary>
        /// maxProximity bounds the rings gathered: ring 0 plus rings 1 to maxProximity - 1, so a
        /// value of 3 yields at most rings 0, 1 and 2, and a value of 1 or less yields ring 0 only.
        /// </summary>
        public Mirivel_Physics_GroundCell(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity)
        {
            _VisitsCount = 0.0;
            _MeshColor = Color.White;
            Vectors = new List<Vector3d>();
            Neighbours = new Dictionary<int, Dictionary<int, List<int>>>();
            IsEdge = false;
            IsActive = false;

            _Location = ground.Faces.GetFaceCenter(meshIndex);
            _MeshIndex = meshIndex;

            // For a triangle face Rhino repeats C as D, so the list then holds the third vertex
            // index twice.
            FaceVertices = new List<int>() { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };

            // _MeshColor is already white at this point, so the new cell mesh starts out white.
            _MeshCell = BuildCellMesh(ground, meshIndex);

            Sociability = sociability;
            Capacity = capactiy;

            Neighbours = GetNeighbourRings(ground, meshIndex, maxProximity);
        }

        /// <summary>
        /// Builds only the geometry; Sociability and Capacity keep their defaults and Neighbours
        /// stays empty.
        /// </summary>
        public Mirivel_Physics_GroundCell(Mesh ground, int meshIndex)
        {
            _VisitsCount = 0.0;
            _MeshColor = Color.White;
            Vectors = new List<Vector3d>();
            Neighbours = new Dictionary<int, Dictionary<int, List<int>>>();
            IsEdge = false;
            IsActive = false;

            _Location = ground.Faces.GetFaceCenter(meshIndex);
            _MeshIndex = meshIndex;

            FaceVertices = new List<int>() { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };

            _MeshCell = BuildCellMesh(ground, meshIndex);
        }

        /// <summary>
        /// Copies the four corner points of the face into a standalone one-quad mesh, so the cell
        /// can be recoloured without touching the ground mesh.
        /// </summary>
        private Mesh BuildCellMesh(Mesh ground, int faceIndex)
        {
            //Build a mini-mesh for this face
            Mesh anterior = new Mesh();
            ground.Faces.GetFaceVertices(faceIndex, out Point3f a, out Point3f b, out Point3f c, out Point3f d);
            anterior.Vertices.Add(a);
            anterior.Vertices.Add(b);
            anterior.Vertices.Add(c);
            anterior.Vertices.Add(d);

            anterior.Faces.AddFace(0, 1, 2, 3);

            anterior.Normals.ComputeNormals();
            anterior.Compact();

            // Colours every vertex with the current _MeshColor; AddVisits later replaces these
            // vertex colours in place instead of rebuilding the mesh.
            anterior.VertexColors.CreateMonotoneMesh(_MeshColor);
            anterior.FaceNormals.ComputeFaceNormals();

            return anterior;
        }

        /// <summary>
        /// Each inner ring list of Neighbours is copied into a new dictionary, so changing the
        /// clone's rings leaves this cell's lists alone.
        /// </summary>
        internal Mirivel_Physics_GroundCell Clone()
        {
            Dictionary<int, Dictionary<int, List<int>>> neighbours = new Dictionary<int, Dictionary<int, List<int>>>();
            foreach (KeyValuePair<int, Dictionary<int, List<int>>> outerPair in Neighbours)
            {
                Dictionary<int, List<int>> rings = new Dictionary<int, List<int>>();
                foreach (KeyValuePair<int, List<int>> innerPair in outerPair.Value)
                {
                    rings.Add(innerPair.Key, new List<int>(innerPair.Value));
                }
                neighbours.Add(outerPair.Key, rings);
            }

            // The mesh is duplicated and the lists copied, while points, vectors and the colour
            // are value types and copy on assignment.
            Mirivel_Physics_GroundCell clone = new Mirivel_Physics_GroundCell()
            {
                _MeshIndex = _MeshIndex,
                _MeshCell = _MeshCell.DuplicateMesh(),
                FaceVertices = new List<int>(FaceVertices),
                _MeshColor = _MeshColor,
                _Location = new Point3d(_Location),
                _FieldVector = _FieldVector,
                _VisitsCount = _VisitsCount,
                Neighbours = neighbours,
                Sociability = Sociability,
                IsEdge = IsEdge,
                IsActive = IsActive,
                Capacity = Capacity,
                Vectors = new List<Vector3d>(Vectors)
            };

            return clone;
        }

        /// <summary>
        /// interpolate chooses a blended colour over the gradient instead of a single bin, and
        /// start and end give the visit range the gradient spans; the simulation passes its
        /// footpath flag, edge-intensity thickness and tracking resolution into these three.
        /// </summary>
        internal void AddVisits(bool interpolate, List<Eto.Drawing.Color> gradient, int start, int end, double visits)
        {
            _VisitsCount += visits;

            // The colour follows the running total, not this call's increment: with start 0, end
            // 10 and a total of 7, a five-colour binned gradient gives entry 3.
            Eto.Drawing.Color gradientColor = interpolate ? GetGradientColor(_VisitsCount, start, end, gradient) : GetBinnedColor(_VisitsCount, start, end, gradient);

            //The color of the new mesh in Rhino's format
            Color meshColor = UiTheme.ToSystemColor(gradientColor);

            // Clearing first and adding one colour per vertex keeps the colour count equal to the
            // vertex count.
            _MeshCell.VertexColors.Clear();

            for (int i = 0; i < _MeshCell.Vertices.Count; i++) _MeshCell.VertexColors.Add(meshColor);

            _MeshColor = meshColor;

            // The field vector is the mean of every recorded velocity: (1,0,0) and (0,1,0) give
            // (0.5,0.5,0), and with none recorded it is zero.
            if (Vectors.Count == 0) _FieldVector = Vector3d.Zero;
            else
            {
                Vector3d sum = Vector3d.Zero;
                for (int i = 0; i < Vectors.Count; i++) sum += Vectors[i];
                _FieldVector = sum / Vectors.Count;
            }
        }

        /// <summary>
        /// Splits the range start to end into one equal bin per gradient colour and returns the
        /// colour of the bin that holds the value.
        /// </summary>
        private Eto.Drawing.Color GetBinnedColor(double value, int start, int end, List<Eto.Drawing.Color> gradient)
        {
            //Return a white color if the gradient is empty, the last color if the range is empty
            if (gradient.Count == 0) return Eto.Drawing.Colors.White;
            if (end == start) return gradient[gradient.Count - 1];

            //Bin width (to fit [end - start] into an entire number of color bins)
            double binWidth = (double)(end - start) / (double)gradient.Count;

            //The position of the current index (value) indicates the bin in which it falls
            int binIndex = (int)Math.Min(Math.Max((value - start) / binWidth, 0.0), gradient.Count - 1);

            // Out-of-range values clamp to the end bins: with start 0, end 10 and five colours
            // binWidth is 2, so 7 gives 3.5 and bin 3, -3 gives bin 0, and 50 gives 25, capped to
            // bin 4.
            return gradient[binIndex];
        }

        /// <summary>
        /// Maps the value to a 0 to 1 position, spreads it over the gaps between gradient colours
        /// and blends the two colours either side channel by channel, alpha included.
        /// </summary>
        private Eto.Drawing.Color GetGradientColor(double value, int start, int end, List<Eto.Drawing.Color> gradient)
        {
            //Return a white color if the gradient is null
            if (gradient == null || gradient.Count == 0) return Eto.Drawing.Colors.White;

            //If there is only one gradient color, 
            //or if the bin width is invalid, return 
            //the last gradient color.
            if (gradient.Count == 1 || end <= start) return gradient[gradient.Count - 1];

            //The position of the current index (value) 
            //indicates the bin in which it falls
            double position = (value - start) / (end - start);
            // With three colours, start 0 and end 10, a value of 7.5 gives position 0.75 and
            // scaled 1.5, so colours 1 and 2 are blended half and half.
            position = Math.Max(0.0, Math.Min(1.0, position));

            //Calculate the 'ideal' index into the shader array
            double scaled = position * (gradient.Count - 1);

            //Trunc to an index
            int lowerIndex = (int)Math.Floor(scaled);

            //Get the two colors to interpolate
            Eto.Drawing.Color lower = gradient[lowerIndex];
            // At position 1 scaled equals the last index, so the upper index is capped to it and
            // the fraction is 0, which returns the last colour unblended.
            Eto.Drawing.Color upper = gradient[Math.Min(lowerIndex + 1, gradient.Count - 1)];

            //Compute the interpolation between the current 
            //color and the next larger color
            double fraction = scaled - lowerIndex;

            //Assign the color values
            int red = Interpolate(lower.Rb, upper.Rb, fraction);
            int green = Interpolate(lower.Gb, upper.Gb, fraction);
            int blue = Interpolate(lower.Bb, upper.Bb, fraction);
            int alpha = Interpolate(lower.Ab, upper.Ab, fraction);

            //Return the computed color
            return Eto.Drawing.Color.FromArgb(red, green, blue, alpha);
        }

        /// <summary>
        /// Rounds the linear blend and clamps it to 0..255; from 100 to 200 with fraction 0.25
        /// gives 125.
        /// </summary>
        private static int Interpolate(int from, int to, double fraction)
        {
            //Compute the interpolated intensity
            int intensity = (int)Math.Round(from + (to - from) * fraction);

            //Bound the value between zero and the max alloable
            return (intensity < 0) ? 0 : (intensity > 255) ? 255 : intensity;
        }

        /// <summary>
        /// Breadth-first walk outward from the face: ring 0 is the faces directly adjacent to it,
        /// and each later ring holds the not yet seen faces adjacent to the previous ring.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> GetNeighbourRings(Mesh mesh, int faceIndex, int maxProximity)
        {
            Dictionary<int, List<int>> rings = new Dictionary<int, List<int>>();
            // visited keeps a face from landing in two rings; the start face is never added to it
            // and is kept out by the explicit check below instead.
            HashSet<int> visited = new HashSet<int>();

            List<int> adjacent = mesh.Faces.AdjacentFaces(faceIndex).ToList();

            rings[0] = adjacent;

            foreach (int face in adjacent)
            {
                visited.Add(face);
            }

            // A ring that comes out empty is removed and the walk stops, so every returned ring
            // has at least one face.
            for (int ring = 1; ring < maxProximity; ring++)
            {
                rings[ring] = new List<int>();

                foreach (int face in rings[ring - 1])
                {
                    int[] faceNeighbours = mesh.Faces.AdjacentFaces(face);

                    foreach (int neighbour in faceNeighbours)
                    {
                        if (!visited.Contains(neighbour) && neighbour != faceIndex)
                        {
                            visited.Add(neighbour);
                            rings[ring].Add(neighbour);
                        }
                    }
                }

                if (rings[ring].Count == 0)
                {
                    rings.Remove(ring);
                    break;
                }
            }

            return GroupByAdjacentFace(mesh, rings);
        }

        /// <summary>
        /// Assigns each face of rings 1 and up to the ring-0 face whose centre lies nearest its own
        /// centre, producing the layout stored in Neighbours.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> GroupByAdjacentFace(Mesh mesh, Dictionary<int, List<int>> rings)
        {
            Dictionary<int, Dictionary<int, List<int>>> newResults = new Dictionary<int, Dictionary<int, List<int>>>();

            List<int> firstRing = rings[0];

            // The cloud is built from the ring-0 centres in list order, so cloud index i maps back
            // to firstRing[i] through pointToFace.
            List<Point3d> newPoints = new List<Point3d>();

            Dictionary<int, int> pointToFace = new Dictionary<int, int>();

            for (int i = 0; i < firstRing.Count; i++)
            {
                int faceIndex = firstRing[i];

                newResults[faceIndex] = new Dictionary<int, List<int>>();
                Point3d face = mesh.Faces.GetFaceCenter(faceIndex);

                newPoints.Add(face);
                pointToFace[i] = faceIndex;
            }

            PointCloud cloud = new PointCloud(newPoints);

            // When the start face has no adjacent faces, ring 1 comes out empty and is removed, so
            // this loop finds nothing and every outer key has an empty inner dictionary.
            foreach (KeyValuePair<int, List<int>> ringPair in rings)
            {
                int ring = ringPair.Key;
                // Ring 0 is skipped because its faces are already the outer keys.
                if (ring == 0) continue;

                foreach (int face in ringPair.Value)
                {
                    int closestPoint = cloud.ClosestPoint(mesh.Faces.GetFaceCenter(face));
                    int closestFace = pointToFace[closestPoint];

                    // Ring lists are created on first use, so an adjacent face only gets keys for
                    // rings that actually have faces nearest to it.
                    bool hasRing = newResults[closestFace].ContainsKey(ring);

                    if (!hasRing) newResults[closestFace][ring] = new List<int>();

                    newResults[closestFace][ring].Add(face);
                }
            }
            return newResults;
        }

        /// <summary>
        /// Returns the shared DownLoadField text from Melvofen_Physics_Breadcrumbs rather than any
        /// data of this cell.
        /// </summary>
        public override string ToString()
        {
            return Melvofen_Physics_Breadcrumbs.DownLoadField;
        }
    }
}
