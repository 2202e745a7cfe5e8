using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Eto.Drawing;
using BellaNex.UMath;
using Rhino.Geometry;
using BellaNex.Utils;
using System.Text.Json;
using System.Text.Json.Serialization;
using GH_IO.Serialization;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// This identifies the host mesh space for each pedestrian. The average of the agent locations is mapped to one of these grounds in the pedestrian environment. This helps provide details for each ground, such as average pedestrian heatmap and average sociability. It also provides a starting point for localized gathering, as agents can be spawned within this cell.
    /// </summary>
    public class Mirivel_Physics_GroundCell
    {
        /// <summary>
        /// The index of this mesh in the mesh set that defines discrete walkable spaces. This allows identification of adjacent cells when it comes to congestion.
        /// </summary>
        [JsonInclude] internal int _MeshIndex;
        /// <summary>
        /// ground mesh representing physical path geometry; The pathing physics will attempt to keep agents from leaving the bounds of this mesh.
        /// </summary>
        [JsonInclude] internal Mesh _MeshCell;
        /// <summary>
        /// Average point near the center of this cell, used as the "target" for pedestrians that are leaving this area.
        /// </summary>
        [JsonInclude] internal Point3d _Location;
        /// <summary>
        /// Average pathing vector, used to add both pathing and obsticle avoidance prefrence to incomming agents.
        /// </summary>
        [JsonInclude] internal Vector3d _FieldVector;
        /// <summary>
        /// The number of agent that have entered this ground.
        /// </summary>
        [JsonInclude] internal double _VisitsCount = 0;
        [JsonInclude] internal System.Drawing.Color _MeshColor = System.Drawing.Color.White;
        internal List<Vector3d> _AgentVectors = new();
        internal List<int> _cycleBoundVertexIds;
        internal Dictionary<int, Dictionary<int, List<int>>> _AdjacencyLayers = new();
        internal bool _BlockedStatus = false;
        internal bool _AgentDecisionBlock = false;
        internal double _Sociability;
        internal int _Capacity;


        public Mirivel_Physics_GroundCell() { }

        /// <summary>
        /// Creates a pedestrian "ground cell" using a subdivided mesh.
        /// </summary>
        /// <param name="ground"></param>
        /// <param name="meshIndex"></param>
        public Mirivel_Physics_GroundCell(Mesh ground, int meshIndex, double sociability, int capactiy, int maxProximity)
        {
            _AdjacencyLayers = ComputeGroundLayers(ground, meshIndex, maxProximity);
            _Location = ground.Faces.GetFaceCenter(meshIndex);
            _Sociability = sociability;

            _cycleBoundVertexIds = new List<int>() { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };
            _Capacity = capactiy;
            _MeshIndex = meshIndex;
            _MeshCell = PedestrianGroundCellFromMesh(ground, meshIndex);
        }

        public Mirivel_Physics_GroundCell(Mesh ground, int meshIndex)
        {
            _Location = ground.Faces.GetFaceCenter(meshIndex);

            _cycleBoundVertexIds = new List<int>() { ground.Faces[meshIndex].A, ground.Faces[meshIndex].B, ground.Faces[meshIndex].C, ground.Faces[meshIndex].D };
            _MeshIndex = meshIndex;
            _MeshCell = PedestrianGroundCellFromMesh(ground, meshIndex);
        }

        /// <summary>
        /// Creates a duplicate ground cell from an existing one by copying all data to a new instance.
        /// </summary>
        /// <returns></returns>
        internal Mirivel_Physics_GroundCell DuplicateCell()
        {
            Dictionary<int, Dictionary<int, List<int>>> dictionaryAdjLayers = new();
            foreach (KeyValuePair<int, Dictionary<int, List<int>>> layerKeyVal in _AdjacencyLayers)
            {
                Dictionary<int, List<int>> k = new();
                foreach (KeyValuePair<int, List<int>> kVal in layerKeyVal.Value)
                {
                    k.Add(kVal.Key, new(kVal.Value));
                }
                dictionaryAdjLayers.Add(layerKeyVal.Key, k);
            }

            Mirivel_Physics_GroundCell newGround = new()
            {
                _MeshIndex = _MeshIndex,
                _MeshCell = _MeshCell.DuplicateMesh(),
                _cycleBoundVertexIds = new List<int>(_cycleBoundVertexIds),
                _MeshColor = _MeshColor,
                _Location = new Point3d(_Location),
                _FieldVector = _FieldVector,
                _VisitsCount = _VisitsCount,
                _AdjacencyLayers = dictionaryAdjLayers,
                _Sociability = _Sociability,
                _BlockedStatus = _BlockedStatus,
                _AgentDecisionBlock = _AgentDecisionBlock,
                _Capacity = _Capacity,
                _AgentVectors = new(_AgentVectors)
            };
            return newGround;
        }

        /// <summary>
        /// Creates a new "Ground" mesh from a provided mesh and face index, colored with the current ground color.
        /// </summary>
        /// <param name="inputMesh"></param>
        /// <param name="meshIndex"></param>
        /// <returns></returns>
        private Mesh PedestrianGroundCellFromMesh(Mesh inputMesh, int meshIndex)
        {
            Point3f a, b, c, d;
            inputMesh.Faces.GetFaceVertices(meshIndex, out a, out b, out c, out d);
            Mesh mesh = new Mesh();
            mesh.Vertices.Add(a);
            mesh.Vertices.Add(b);
            mesh.Vertices.Add(c);
            mesh.Vertices.Add(d);

            mesh.Faces.AddFace(0, 1, 2, 3);

            mesh.Normals.ComputeNormals();
            mesh.VertexColors.CreateMonotoneMesh(_MeshColor);
            mesh.FaceNormals.ComputeFaceNormals();

            mesh.Compact();

            return mesh;
        }

        #region Colors
        /// <summary>
        /// Applies a color to a ground cell mesh.
        /// </summary>
        /// <param name="logColor"></param>
        /// <param name="colors"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="visitsCount"></param>
        internal void Colorize(bool logColor, List<Eto.Drawing.Color> colors, int min, int max, double visitsCount)
        {
            _VisitsCount += visitsCount;
            Eto.Drawing.Color meshEtoColor;
            if (logColor)
            {
                meshEtoColor = GetLogColor(_VisitsCount, min, max, colors);
            }
            else
            {
                meshEtoColor = GetLinearColour(_VisitsCount, min, max, colors);
            }

            System.Drawing.Color newMeshColor = UEtoConversions.EtoColorToSysDraw(meshEtoColor);

            _MeshCell.VertexColors.Clear();
            for (int i = 0; i < _MeshCell.Vertices.Count; i++)
            {
                _MeshCell.VertexColors.Add(newMeshColor);
            }

            _MeshColor = newMeshColor;

            if (_AgentVectors.Count == 0)
            {
                _FieldVector = Vector3d.Zero;
                return;
            }
            else
            {
                Vector3d target = Vector3d.Zero;
                for (int i = 0; i < _AgentVectors.Count; i++)
                {
                    target += _AgentVectors[i];
                }

                _FieldVector = target / _AgentVectors.Count;
            }
        }

        /// <summary>
        /// Gets a linear color based off of the heatmap ground colors.
        /// </summary>
        /// <param name="inputValue"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private Eto.Drawing.Color GetLinearColour(double inputValue, int min, int max, List<Eto.Drawing.Color> groundsHeatmap)
        {
            int colorCount = groundsHeatmap.Count;
            if (colorCount == 0) return Eto.Drawing.Colors.White;
            if (max == min) return groundsHeatmap[colorCount - 1];
            double t = (double)(max - min) / colorCount;
            int colorPosition = (int)Math.Min(Math.Max((inputValue - min) / t, 0.0), colorCount - 1);
            Eto.Drawing.Color appliedColor = groundsHeatmap[colorPosition];

            return appliedColor;
        }

        /// <summary>
        /// Gets a logarithmic gradient color based off of a provided list of colors.
        /// </summary>
        /// <param name="inputValue"></param> The current number of agents to have walked over this ground cell.
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="presetColorsEto"></param>
        /// <returns></returns>
        private Eto.Drawing.Color GetLogColor(double inputValue, int min, int max, List<Eto.Drawing.Color> presetColorsEto)
        {
            if (presetColorsEto == null || presetColorsEto.Count == 0)
            {
                return Eto.Drawing.Colors.White;
            }
            else if (presetColorsEto.Count == 1)
            {
                return presetColorsEto[presetColorsEto.Count - 1];
            }

            if (max <= min)
            {
                return presetColorsEto[presetColorsEto.Count - 1];
            }

            // Calculate the fraction of the input value between the minimum and maximum values
            double t = (inputValue - min) / (max - min);
            t = Math.Max(0.0, Math.Min(1.0, t));

            // Find the index of the color in the gradient that corresponds to the input value
            double index = t * (presetColorsEto.Count - 1);

            int index1 = (int)Math.Floor(index);
            int index2 = Math.Min(index1 + 1, presetColorsEto.Count - 1);
            double u = index - index1;

            Eto.Drawing.Color color1 = presetColorsEto[index1];
            Eto.Drawing.Color color2 = presetColorsEto[index2];

            int red = Interpolate(color1.Rb, color2.Rb, u);
            int green = Interpolate(color1.Gb, color2.Gb, u);
            int blue = Interpolate(color1.Bb, color2.Bb, u);
            int alpha = Interpolate(color1.Ab, color2.Ab, u);

            Eto.Drawing.Color appliedColor = Eto.Drawing.Color.FromArgb(red, green, blue, alpha);

            return appliedColor;
        }

        /// <summary>
        /// Interpolates colors.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="fraction"></param>
        /// <returns></returns>
        private static int Interpolate(int start, int end, double fraction)
        {
            int rValue;
            // Calculate the interpolated value
            rValue = (int)Math.Round(start + (end - start) * fraction);

            bool flag = rValue < 0;
            if (!flag)
            {
                if (rValue > 255)
                {
                    rValue = 255;
                }
                return rValue;
            }
            return 0;
        }
        #endregion

        #region Layering
        /// <summary>
        /// Calculates the ground layers for the mesh of pedestrian grounds.
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="startIndex"></param>
        /// <param name="layersCount"></param>
        /// <returns></returns>
        private Dictionary<int, Dictionary<int, List<int>>> ComputeGroundLayers(Mesh mesh, int startIndex, int layersCount)
        {
            Dictionary<int, List<int>> adjacencies = new()
            {
                [0] = mesh.Faces.AdjacentFaces(startIndex).ToList()
            };
            HashSet<int> computedFaces = new()
            {
                startIndex
            };
            foreach (int item in mesh.Faces.AdjacentFaces(startIndex).ToList())
            {
                computedFaces.Add(item);
            }

            for (int i = 1; i < layersCount; i++)
            {
                adjacencies[i] = new();
                for (int j = 0; j < adjacencies[i - 1].Count; j++)
                {
                    int[] adjacentFaces = mesh.Faces.AdjacentFaces(adjacencies[i - 1][j]);
                    for (int l = 0; l < adjacentFaces.Length; l++)
                    {
                        int item2 = adjacentFaces[l];
                        if (!computedFaces.Contains(item2) && item2 != startIndex)
                        {
                            computedFaces.Add(item2);
                            adjacencies[i].Add(item2);
                        }
                    }
                }
                if (adjacencies[i].Count == 0)
                {
                    adjacencies.Remove(i);
                    break;
                }
            }

            return ConnectGroundLayers(mesh, adjacencies);
        }

        /// <summary>
        /// Evaluates and connects the ground cell meshes depending on their adjacencies.
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="meshIndices"></param>
        /// <returns></returns>
        private Dictionary<int, Dictionary<int, List<int>>> ConnectGroundLayers(Mesh mesh, Dictionary<int, List<int>> meshIndices)
        {
            Dictionary<int, Dictionary<int, List<int>>> neighbourLayers = new();
            List<Point3d> pts = new();
            Dictionary<int, int> dictionary2 = new();
            for (int i = 0; i < meshIndices[0].Count; i++)
            {
                int item = meshIndices[0][i];
                neighbourLayers[item] = new();
                Point3d faceCenter = mesh.Faces.GetFaceCenter(item);
                pts.Add(faceCenter);
                dictionary2[i] = item;
            }

            PointCloud pointCloud = new(pts);
            foreach (KeyValuePair<int, List<int>> item2 in meshIndices)
            {
                int key = item2.Key;
                if (key == 0)
                {
                    continue;
                }
                foreach (int item3 in item2.Value)
                {
                    Point3d faceCenter2 = mesh.Faces.GetFaceCenter(item3);
                    int index = pointCloud.ClosestPoint(faceCenter2);
                    int num = dictionary2[index];
                    if (!neighbourLayers[num].ContainsKey(key))
                    {
                        neighbourLayers[num][key] = new List<int>();
                    }
                    neighbourLayers[num][key].Add(item3);
                }
            }
            return neighbourLayers;
        }
        #endregion

        public override string ToString()
        {
            return "P.Ground";
        }
    }
}
