using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Rhino;
using Rhino.Geometry;
using BellaNex.DefaultParameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BellaNex.CustomObjectClasses
{
    /// <summary>
    /// Class that defines the environment of the cellular automata model
    /// </summary>
    public class Melvofen_CA_Environment
    {
        public Melvofen_CA_Environment()
        {
        }

        public Melvofen_CA_Environment(double sociability, GeometryBase ground, List<GeometryBase> obstacleGeometry, Melvofen_CA_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            Mesh? meshGround = ground as Mesh;

            // Convert ground to a Mesh based on its type
            if (meshGround is null && ground is Surface surface)
            {
                _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
            }
            else if (meshGround is null && ground is Brep brep)
            {
                var meshingParams = MeshingParameters.FastRenderMesh;
                Mesh[] meshes = Mesh.CreateFromBrep(brep, meshingParams);
                if (meshes == null || meshes.Length == 0) throw new ArgumentException("Ground Brep could not be meshed.");
                _Ground = new Mesh();
                foreach (Mesh part in meshes) _Ground.Append(part);
            }
            else if (meshGround is null && ground is SubD subD)
            {
                _Ground = Mesh.CreateFromSubD(subD, 1);
            }
            else if (meshGround is not null)
            {
                _Ground = meshGround;
            }
            else
            {
                throw new ArgumentException("Ground is not a valid type. Accepted types are Mesh, Surface, Brep, and SubD.");
            }

            // Process the obstacle geometry
            for (int i = 0; i < obstacleGeometry.Count; i++)
            {
                GeometryBase obstacle = obstacleGeometry[i];
                Curve? obstacleCurve = obstacle switch
                {
                    Brep brep => _ = CurveConverter.Brep2Curve(brep),
                    Mesh mesh => _ = CurveConverter.Mesh2Curve(mesh),
                    Curve curve => _ = CurveConverter.Curve2Curve(curve),
                    SubD subD => _ = CurveConverter.SubD2Curve(subD),
                    Extrusion extrusion => _ = CurveConverter.Extrusion2Curve(extrusion),
                    _ => null
                };

                if (obstacleCurve != null)
                {
                    _Obstacles.Add(obstacleCurve);
                }
            }

            _MilieuDefaults = milieuDefaults;
        }

        #region Fields

        [JsonProperty]
        internal Mesh _Ground;

        /// <summary>
        /// Sociability change factor.
        /// </summary>
        [JsonProperty]
        internal double _Sociability;

        /// <summary>
        /// Outline curves of the obstacles in the environment.
        /// </summary>
        [JsonProperty]
        internal List<Curve> _Obstacles = new List<Curve>();

        /// <summary>
        /// Noise level in the environment.
        /// </summary>
        [JsonProperty]
        internal double _NoiseLevel;

        /// <summary>
        /// Default settings for the CA environment.
        /// </summary>
        [JsonProperty]
        internal Melvofen_CA_MilieuDefaults _MilieuDefaults;

        #endregion

        internal Mesh _ReGround(Mesh ground)
        {
            // The resulting ground mesh
            Mesh refinedGround;

            // If too few faces are quads, remesh it to quads (depends on grid size input)
            if (ground.Faces.Count(face => face.IsQuad) <= (ground.Faces.Count * 03.0 / 04.0))
            {
                // Set quad remesh parameters
                QuadRemeshParameters quadRemeshParams = new QuadRemeshParameters()
                {
                    DetectHardEdges = true,

                    // How existing mesh edges are preserved
                    PreserveMeshArrayEdgesMode = 1,

                    // Edge length of grid
                    TargetEdgeLength = _MilieuDefaults._GridSize
                };

                // Create the remeshed ground
                refinedGround = ground.QuadRemesh(quadRemeshParams);
            }
            else
            {
                refinedGround = ground;
            }

            return refinedGround;
        }

        internal Dictionary<int, GroundCellClass> GroundCreate(Mesh newGround, List<Melvofen_CA_Program> programs, int cellCapacity, Melvofen_Character referenceCharacter)
        {
            GroundCellClass tempCell;
            Dictionary<int, GroundCellClass> tempDict = new();

            // Loop over every face (i.e. cell)
            for (int i = 0; i < newGround.Faces.Count; i++)
            {
                // Translates from the mesh of the ground into a group of cells to work with
                tempCell = CellCreate(newGround, programs, i, _Sociability, _MilieuDefaults._GridCellCapacity, cellCapacity, referenceCharacter);

                // Add the cells to the dictionary
                tempDict.Add(i, tempCell);
            }
            return tempDict;
        }

        #region Per-Cell Methods

        /// <summary>
        /// Creates a <see cref="GroundCellClass"/> for one face of the ground mesh.
        /// </summary>
        /// <param name="thisCellIndex">Index to assign cell.</param>
        /// <param name="ground">Mesh to use as ground.</param>
        /// <param name="sociability">Agent's Sociability.</param>
        /// <param name="programs">Programs list.</param>
        /// <param name="referenceCharacter">Melvofen_Character that uses the cells.</param>
        /// <returns><see cref="GroundCellClass"/> ready for simulation use.</returns>
        internal GroundCellClass CellCreate(
            Mesh ground,
            List<Melvofen_CA_Program> programs,
            int thisCellIndex,
            double sociability,
            int gridCellCapacity,
            int cellCapacity,
            Melvofen_Character referenceCharacter)
        {
            // Create cell instance and initialize sociability
            GroundCellClass tempCell = new GroundCellClass(ground, thisCellIndex, sociability, gridCellCapacity, cellCapacity, referenceCharacter);

            // Iterate over all programs, updating culture statuses
            for (int i = 0; i < programs.Count; i++)
            {
                Point3d programLocation = programs[i]._Location;

                // Map the program to the nearest mesh face
                MeshPoint mp = ground.ClosestMeshPoint(programLocation, 0.0);
                int mpFaceIndex = mp.FaceIndex;

                bool contained = mpFaceIndex == thisCellIndex;

                if (contained)
                {
                    // Add the program's sociability to the cell that holds it
                    tempCell._Sociability += programs[i]._Sociability;

                    // Only an open program makes the cell visitable
                    bool closed = programs[i]._Closed;

                    if (!closed)
                    {
                        // Set cell as visitable if not closed
                        tempCell._Visitable = true;

                        if (programs[i]._IsGoal)
                        {
                            // Set program as goal point if applicable
                            tempCell._Goal = true;
                        }
                    }
                    else if (programs[i]._IsGoal)
                    {
                        // Set program as goal point if applicable
                        tempCell._Goal = true;
                    }
                }
            }

            // Add the sociability of programs whose geometry contains the cell
            for (int i = 0; i < programs.Count; i++)
            {
                GeometryBase programGeometry = programs[i]._LocationGeometry;
                Point3d cellLocation = tempCell._Location;

                switch (programGeometry)
                {
                    case Brep programBrep:
                        if (programBrep.IsPointInside(cellLocation, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false))
                        {
                            tempCell._Sociability += programs[i]._Sociability;
                        }
                        break;

                    case Curve programCurve:
                        if (programCurve.Contains(cellLocation, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside)
                        {
                            tempCell._Sociability += programs[i]._Sociability;
                        }
                        break;

                    default:
                        break;
                }
            }

            // Check if any environment geometry contains the cell
            for (int i = 0; i < _Obstacles.Count; i++)
            {
                Curve? obstacle = _Obstacles[i];
                Point3d cellLocation = tempCell._Location;

                if (obstacle == null) continue;

                if (obstacle.Contains(cellLocation, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside)
                {
                    tempCell._Visitable = false;
                    return tempCell;
                }
            }

            // Return the finished CA Cell
            return tempCell;
        }

        #endregion


        internal Melvofen_CA_Environment DuplicateEnvironment()
        {
            Melvofen_CA_Environment tempEnvironment = new()
            {
                _Sociability = _Sociability,
                _NoiseLevel = _NoiseLevel,
                _Ground = _Ground.DuplicateMesh(),
                _Obstacles = new(),
                _MilieuDefaults = _MilieuDefaults
            };
            foreach (Curve crv in _Obstacles)
            {
                tempEnvironment._Obstacles.Add(crv.DuplicateCurve());
            }
            return tempEnvironment;
        }

        /// <summary>
        /// Resets the noise value in the environment.
        /// </summary>
        internal void Refresh(int seed)
        {
            Random rgen = new(seed);
            _NoiseLevel = _MilieuDefaults._NoiseDomain.ParameterAt(rgen.NextDouble());
        }

        #region Override Methods

        public override string ToString()
        {
            return "Environment Object";
        }
        #endregion

        [Obsolete("v1.0.1: Use the constructor with ground and milieuDefaults parameters instead.")]
        public Melvofen_CA_Environment(double sociability, GeometryBase ground, Melvofen_CA_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            Mesh? meshGround = ground as Mesh;

            // Convert ground to a Mesh based on its type
            if (meshGround is null && ground is Surface surface)
            {
                _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
            }
            else if (meshGround is null && ground is Brep brep)
            {
                var meshingParams = MeshingParameters.FastRenderMesh;
                Mesh[] meshes = Mesh.CreateFromBrep(brep, meshingParams);
                if (meshes == null || meshes.Length == 0) throw new ArgumentException("Ground Brep could not be meshed.");
                _Ground = new Mesh();
                foreach (Mesh part in meshes) _Ground.Append(part);
            }
            else if (meshGround is null && ground is SubD subD)
            {
                _Ground = Mesh.CreateFromSubD(subD, 1);
            }
            else if (meshGround is not null)
            {
                _Ground = meshGround;
            }
            else
            {
                throw new ArgumentException("Ground is not a valid type. Accepted types are Mesh, Surface, Brep, and SubD.");
            }

            _MilieuDefaults = milieuDefaults;
        }

    }
}
