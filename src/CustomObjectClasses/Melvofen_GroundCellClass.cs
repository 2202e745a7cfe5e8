/*
 * Represents one face of a ground mesh as a cell that agents visit. The constructor copies the
 * face into its own one-face mesh, records its center and vertex indices, and precomputes rings of
 * nearby faces grouped under the immediate neighbour each lies closest to. The coloring methods
 * add to a running visit count, map that count onto a color list and repaint every vertex of the
 * cell mesh. DuplicateGroundCellClass deep-copies the neighbour dictionaries, mesh and character,
 * but the copy starts with zero visits and no agent instances because those are not carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BellaNex.DefaultParameters;
using BellaNex.Templates;
using BellaNex.Constructors.Network;
using BellaNex.UISupportCode;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Geometry;
using Color = System.Drawing.Color;

using Rhino.Geometry;

namespace BellaNex.CustomObjectClasses
{
    public class GroundCellClass
    {
        [DataMember]
        internal int _MeshIndex;

        [DataMember]
        internal Mesh _MeshCell;

        [DataMember]
        internal Point3d _Location;

        //Some attributes
        [DataMember]
        internal bool _Visitable;
        [DataMember]
        internal double _VisitsCount;

        [DataMember]
        internal Color _MeshColor;

        //The defined Neighbours of this GroundCell
        internal List<int> _PointIndices;

        /// <summary>
        /// Outer key is an immediate (layer 0) neighbour face, inner key is a layer number from 1
        /// upward, and the list holds that layer's faces whose centers lie nearest that neighbour's
        /// center.
        /// </summary>
        internal Dictionary<int, Dictionary<int, List<int>>> _NeighbourLayersIndices;

        internal bool overloadedCell;
        internal bool maintainCapacity;
        //Its Sociability Index
        internal double sociabilityIndex;

        internal int capacity;

        //All the Agent Instances currently on this Cell
        internal List<Melvofen_CA_AgentInstance> _AgentInstances;

        /// <summary>
        /// Stays a default character unless the constructor receives one whose toggle is on, in
        /// which case it holds a duplicate placed at this cell.
        /// </summary>
        internal Melvofen_Character individualCharacteristics;

        public GroundCellClass()
        {
            this._Visitable = true;
            this._VisitsCount = 0;
            this._MeshColor = Color.White;
            this._NeighbourLayersIndices = new Dictionary<int, Dictionary<int, List<int>>>();

            this.overloadedCell = false;
            this.maintainCapacity = false;
            this._AgentInstances = new List<Melvofen_CA_AgentInstance>();
            this.individualCharacteristics = new Melvofen_Character();
        }

        /// <summary>
        /// _MeshColor is set before ConstructMesh runs, so the new cell mesh is tinted white.
        /// </summary>
        public GroundCellClass(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity, Melvofen_Character character)
        {
            //Initialize some of the Attributes
            this._Visitable = true;
            this._VisitsCount = 0;
            this._MeshColor = Color.White;
            this._NeighbourLayersIndices = new Dictionary<int, Dictionary<int, List<int>>>();

            this.overloadedCell = false;
            this.maintainCapacity = false;
            this._AgentInstances = new List<Melvofen_CA_AgentInstance>();
            this.individualCharacteristics = new Melvofen_Character();

            this._MeshIndex = meshIndex;
            this._MeshCell = this.ConstructMesh(ground, meshIndex);
            this._Location = ground.Faces.GetFaceCenter(meshIndex);
            // RhinoCommon stores a triangle with D equal to C, so a triangular face yields a
            // repeated index here.
            this._PointIndices = new List<int> { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };
            this.sociabilityIndex = sociability;
            this.capacity = capactiy;
            // Faces up to maxProximity layers away are found here; a value of 1 or less keeps only
            // the immediate neighbours.
            this._NeighbourLayersIndices = this.GetNeighbourLayersFaces_(ground, meshIndex, maxProximity);

            // Must run after _Location is set, because ChangeCharacterPlane centers the character
            // on it.
            if (character.toggle)
            {
                this.individualCharacteristics = character.DuplicateCharacter();
                this.ChangeCharacterPlane();
            }
        }

        private Mesh ConstructMesh(Mesh inputMesh, int faceIndex)
        {
            Mesh mesh = new Mesh();

            //Get each face and its attributes
            inputMesh.Faces.GetFaceVertices(faceIndex, out Point3f A, out Point3f B, out Point3f C, out Point3f D);

            //Create a face and add the vertices
            mesh.Vertices.Add(A);
            mesh.Vertices.Add(B);
            mesh.Vertices.Add(C);
            mesh.Vertices.Add(D);

            //Create the face and the mesh
            mesh.Faces.AddFace(0, 1, 2, 3);
            // All four vertices are used by the face, so Compact has nothing to strip in the usual
            // case.
            mesh.Compact();

            //Apply some attributes of the mesh
            mesh.Normals.ComputeNormals();
            // Uses the color current at this call, which is white when called from the
            // constructor.
            mesh.VertexColors.CreateMonotoneMesh(this._MeshColor);
            mesh.FaceNormals.ComputeFaceNormals();

            return mesh;
        }

        /// <summary>
        /// Each neighbour list is rebuilt as a new list, so editing a copy's neighbour data does
        /// not alter this cell.
        /// </summary>
        internal GroundCellClass DuplicateGroundCellClass()
        {
            Dictionary<int, Dictionary<int, List<int>>> duplicateNeighbours = new Dictionary<int, Dictionary<int, List<int>>>();

            //Iterate through the Node's Neighboring Indices and get all the indices
            foreach (KeyValuePair<int, Dictionary<int, List<int>>> item in this._NeighbourLayersIndices)
            {
                Dictionary<int, List<int>> __buildDict = new Dictionary<int, List<int>>();
                foreach (KeyValuePair<int, List<int>> value in item.Value)
                {
                    __buildDict.Add(value.Key, new List<int>(value.Value));
                }
                duplicateNeighbours.Add(item.Key, __buildDict);
            }

            //Duplicate all the other data attributes
            GroundCellClass duplicate = new GroundCellClass
            {
                _MeshIndex = this._MeshIndex,
                _MeshCell = this._MeshCell.DuplicateMesh(),
                _PointIndices = new List<int>(this._PointIndices),
                _MeshColor = this._MeshColor,
                _Location = new Point3d(this._Location),
                _NeighbourLayersIndices = duplicateNeighbours,

                sociabilityIndex = this.sociabilityIndex,
                overloadedCell = this.overloadedCell,
                maintainCapacity = this.maintainCapacity,
                capacity = this.capacity,
                _Visitable = this._Visitable,

                individualCharacteristics = this.individualCharacteristics.DuplicateCharacter()
            };

            return duplicate;
        }

        /// <summary>
        /// Adds visits according to the mode, then repaints the cell with a color chosen from the
        /// running total. The total keeps growing across calls, so firstvisit and mostvisit must
        /// describe the same cumulative scale.
        /// </summary>
        internal void ColorMeshList(bool heat, List<Eto.Drawing.Color> colors, int firstvisit, int mostvisit, double count, Melvofen_ComponentTemplate.SimulationMode simulationMode)
        {
            // Single-agent mode adds the supplied count, multi-agent mode adds the number of
            // agents now on the cell, and any other mode adds nothing but still recolors.
            if (simulationMode == Melvofen_ComponentTemplate.SimulationMode.SingleAgent)
            {
                _VisitsCount += count;
            }
            else if (simulationMode == Melvofen_ComponentTemplate.SimulationMode.MultiAgent)
            {
                _VisitsCount += _AgentInstances.Count;
            }

            // heat picks a blended gradient; otherwise the color list is used as discrete bands.
            var targetColor = heat ? this.GetColorGradient((double) _VisitsCount, (int) firstvisit, (int) mostvisit, colors) : this.GetColorLinear((double) _VisitsCount, (int) firstvisit, (int) mostvisit, colors);

            Color meshColor = ColorConversion.ToDrawingColor(targetColor);

            //Assign color to all the vertices of the mesh
            this._MeshCell.VertexColors.Clear();
            for (int i = 0; i < this._MeshCell.Vertices.Count; i++)
            {
                this._MeshCell.VertexColors.Add(meshColor);
            }

            this._MeshColor = meshColor;
        }

		/// <summary>
		/// Splits the range into colors.Count equal bands. Example: 4 colors, min 0, max 100 gives
		/// bands of 25, so a count of 60 gives 2.4, truncated to index 2, while 100 gives 4,
		/// clamped to the last index 3. Counts below min clamp to index 0.
		/// </summary>
		private Eto.Drawing.Color GetColorLinear(double count, int min, int max, List<Eto.Drawing.Color> colors)
		{
			int num = colors.Count;
			if (num == 0) return Eto.Drawing.Colors.White;
			// An empty range would divide by zero below, so the last color is returned.
			if (max == min) return colors[num - 1];
			double num2 = ((double)max - (double)min) / ((double)num);
			int num3 = (int)Math.Min(Math.Max(((double)count - (double)min) / num2, 0.0), (double)(num - 1));
			Eto.Drawing.Color color = colors[num3];

			return color;
		}

        /// <summary>
        /// Blends between neighbouring colors. Example: 3 colors, min 0, max 10, count 7.5 gives x
        /// 0.75 and position 1.5, so the result lies halfway between colors[1] and colors[2]. A
        /// count of 10 gives position 2, where both indices clamp to 2.
        /// </summary>
        private Eto.Drawing.Color GetColorGradient(double count, int min, int max, List<Eto.Drawing.Color> colors)
        {
            Eto.Drawing.Color color = Eto.Drawing.Colors.White;
            if(colors != null)
            {
                if (colors.Count == 0)
                {
                    color = Eto.Drawing.Colors.White;
                }
                else if(colors.Count == 1 || max <= min)
                {
                    color = colors[colors.Count - 1];
                }
                else
                {
                    double x = (count - min) / (max - min);
                    // Clamping keeps counts outside min..max on the end colors instead of indexing
                    // past the list.
                    x = Math.Max(0.0, Math.Min(1.0, x));
                    double num2 = x * (colors.Count - 1);
                    int num3 = (int)Math.Floor(num2);
                    int num4 = Math.Min(num3 + 1, colors.Count - 1);
                    double num5 = num2 - num3;
                    Eto.Drawing.Color color2 = colors[num3];
                    Eto.Drawing.Color color3 = colors[num4];
                    int red = Interp(color2.Rb, color3.Rb, num5);
                    int green = Interp(color2.Gb, color3.Gb, num5);
                    int blue = Interp(color2.Bb, color3.Bb, num5);
                    int alpha = Interp(color2.Ab, color3.Ab, num5);
                    color = Eto.Drawing.Color.FromArgb(red, green, blue, alpha);
                }
            }

            return color;
        }

        /// <summary>
        /// Rounds a channel value between a and b at fraction x, then clamps it to 0..255.
        /// Math.Round rounds halves to even, so 0 to 255 at 0.5 gives 128.
        /// </summary>
        private static int Interp(int a, int b, double x)
        {
            int num = (int)(checked(Math.Round((double)a + (double)(b - a) * x)));
            bool flag = num < 0;
            checked
            {
                if (flag)
                {
                    num = 0;
                }

                if (num > 255)
                {
                    num = 255;
                }

                return num;
            }
        }

    /// <summary>
    /// Breadth-first search outward from the seed face over edge-adjacent faces. Layer 0 is the
    /// seed's direct neighbours, and every later face lands only in the first layer that reaches
    /// it. Example: for an interior face of a regular quad grid, layer 0 holds 4 faces and layer 1
    /// holds the 8 faces two edge steps away.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<int>>> GetNeighbourLayersFaces_(Mesh inputMesh, int faceIndex, int layers)
    {
        //Get the Neighboring Faces of the seed face (immediate neighbours)
        Dictionary<int, List<int>> nb0 = new Dictionary<int, List<int>>();

        List<int> seedNeigbours = inputMesh.Faces.AdjacentFaces(faceIndex).ToList<int>();

        nb0[0] = seedNeigbours;

            // Pre-filled with layer 0 so those faces are not collected again in later layers; the
            // seed itself is kept out by the check below.
            HashSet<int> __faceHashSet = new HashSet<int>();

            foreach (int nbface in seedNeigbours)
            {
                __faceHashSet.Add(nbface);
            }

            for (int k = 1; k < layers; k++)
            {
                nb0[k] = new List<int>();
                foreach (int face in nb0[k - 1])
                {
                    int[] nbs = inputMesh.Faces.AdjacentFaces(face);
                    foreach (int item in nbs)
                    {
                        if (__faceHashSet.Contains(item) == false && item != faceIndex)
                        {
                            __faceHashSet.Add(item);
                            nb0[k].Add(item);
                        }
                    }
                }

                // An empty layer means the search has run out of mesh, so the empty key is dropped
                // and no further layers are tried.
                if (nb0[k].Count == 0)
                {
                    nb0.Remove(k);
                    break;
                }
            }
            var returnDictionary = this.NeighboursToPoints(inputMesh, nb0);

            return returnDictionary;
        }

    /// <summary>
    /// Assigns every face of layers 1 and up to the layer 0 face whose center is nearest its own
    /// center, so each immediate neighbour owns the more distant faces lying in its direction.
    /// Layer 0 faces that receive no faces still appear, with an empty inner dictionary.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<int>>> NeighboursToPoints(Mesh inputMesh, Dictionary<int, List<int>> dictionary)
    {
        Dictionary<int, Dictionary<int, List<int>>> pointsToFaces = new Dictionary<int, Dictionary<int, List<int>>>();

        Dictionary<int, int> cloudIndexToFace = new Dictionary<int, int>();

        List<int> origin = dictionary[0];

        List<Point3d> pointCloud = new List<Point3d>();

        int i = 0;
        // Cloud point i is the center of origin[i], and cloudIndexToFace records that pairing so a
        // cloud index can be turned back into a face index.
        while (i < origin.Count)
        {
            int pointFace = origin[i];

            pointsToFaces[pointFace] = new Dictionary<int, List<int>>();

            var faceCenter = inputMesh.Faces.GetFaceCenter(pointFace);

            pointCloud.Add(faceCenter);

            cloudIndexToFace[i] = pointFace;

            i++;
        }

        PointCloud cloud = new PointCloud(pointCloud);

        foreach (KeyValuePair<int, List<int>> item in dictionary)
        {
            int p = item.Key;

            //Skip 0 since this is the initial set (no neighbours)
            if(p == 0)
            {
                continue;
            }

            foreach (int face in item.Value)
            {
                var faceCenter = inputMesh.Faces.GetFaceCenter(face);

                // ClosestPoint returns the index of the nearest cloud point, which is the same i
                // used when filling the cloud.
                var rtree = cloud.ClosestPoint(faceCenter);

                var rtreeFace = cloudIndexToFace[rtree];

                if (pointsToFaces[rtreeFace].ContainsKey(p) == false)
                {
                    pointsToFaces[rtreeFace][p] = new List<int>();
                }
                pointsToFaces[rtreeFace][p].Add(face);
            }
        }

        return pointsToFaces;
    }

        /// <summary>
        /// Moves the character geometry from its stored plane onto a world-XY-aligned plane
        /// centered on the cell, then stores that plane. A second call at the same location
        /// therefore maps plane to plane and leaves the geometry where it is.
        /// </summary>
        internal void ChangeCharacterPlane()
		{
            if (!(this.individualCharacteristics.toggle == true))
            {
                return;
            }

            Plane plane = new Plane(this._Location, Plane.WorldXY.XAxis, Plane.WorldXY.YAxis);

			Transform transform = Transform.PlaneToPlane(this.individualCharacteristics._Plane, plane);
            foreach (GeometryBase item in this.individualCharacteristics._Geometry)
            {
                item.Transform(transform);
            }

            this.individualCharacteristics._Plane = plane;
        }

        public override string ToString()
        {
            // Returns an empty string, so this object contributes no text when printed.
            return "";
        }

        /// <summary>
        /// Multi-agent variant working with System.Drawing colors: it adds the current agent count
        /// and recolors using banded lookup. The count is truncated to an int, so fractional visits
        /// from single-agent updates are dropped for the color choice.
        /// </summary>
        internal void ColorMeshListMultipleAgentInstances(List<Color> colors, int firstvisit, int mostvisit)
        {
            _VisitsCount += _AgentInstances.Count;

            var targetColor = this.GetColorGradientMultipleAgentInstances((int)_VisitsCount, firstvisit, mostvisit, colors);

            //Assign color to all the vertices of the mesh
            this._MeshCell.VertexColors.Clear();

            for (int i = 0; i < this._MeshCell.Vertices.Count; i++)
            {
                this._MeshCell.VertexColors.Add(targetColor);
            }

            _MeshColor = targetColor;
        }

        private Color GetColorGradientMultipleAgentInstances(int count, int min, int max, List<Color> colors)
        {
            int colorCount = colors.Count;
            if (colorCount == 0) return Color.White;
            if (max == min) return colors[colorCount - 1];

            // Same banding as GetColorLinear. Example: 5 colors, min 0, max 50 gives a gap of 10,
            // so a count of 23 maps to index 2, and 60 clamps to index 4.
            double colorGap = (double)(max - min) / (double)colorCount;

            int colorIndex = (int) Math.Min(Math.Max((count - min) / colorGap, 0.0), (double)(colorCount - 1));

            return colors[colorIndex];
        }
	}
}
