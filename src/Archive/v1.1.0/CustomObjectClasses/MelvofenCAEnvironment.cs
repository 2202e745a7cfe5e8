#nullable disable

namespace BellaNex.Archive.v1._1._0.CustomObjectClasses
{
    using Rhino;
    using Rhino.Geometry;
    using System;
    using System.Collections.Generic;
    using Melvofen_CA_MilieuDefaults = DefaultParameters.Melvofen_CA_MilieuDefaults;
    using Rhino.Render;
    using System.Linq;

    /// <summary>
    /// Represents the environment in which Melvofen CA GroundCells are simulated.
    /// Contains the ground plane, obstacles, and environmental parameters like sociability.
    /// </summary>
    public class Melvofen_CA_Environment
    {
        /// <summary>
        /// Gets the sociability parameter of the environment (0.0 = antisocial, 1.0 = highly social).
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal double _Sociability;

        /// <summary>
        /// Gets the environmental noise level at this location (0.0 = quiet, 1.0 = very loud).
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal double _NoiseLevel;

        /// <summary>
        /// List of obstacle geometries in the environment where GroundCells cannot be placed.
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal List<Curve> _Obstacles = new List<Curve>();

        /// <summary>
        /// Gets the ground plane mesh representing the walkable surface.
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal Mesh _Ground;

        /// <summary>
        /// Gets the milieu defaults used for ground mesh generation.
        /// </summary>
        [Persist(PersistTarget.Always)]
        internal Melvofen_CA_MilieuDefaults _MilieuDefaults;

        /// <summary>
        /// Default constructor for Melvofen_CA_Environment.
        /// </summary>
        public Melvofen_CA_Environment() { }

        /// <summary>
        /// Initializes a new instance of the Melvofen_CA_Environment class.
        /// </summary>
        /// <param name="sociability">Sociability level (0.0 = antisocial, 1.0 = highly social)</param>
        /// <param name="ground">Ground geometry (Mesh, Surface, Brep, or SubD) that will be converted to mesh</param>
        /// <param name="obstacleGeometry">List of obstacle geometry that agents will avoid</param>
        /// <param name="milieuDefaults">Milieu defaults containing ground mesh generation parameters</param>
        /// <exception cref="ArgumentException">Thrown when ground geometry type is not supported, or a Brep ground cannot be meshed</exception>
        public Melvofen_CA_Environment(double sociability, GeometryBase ground, List<GeometryBase> obstacleGeometry, Melvofen_CA_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _MilieuDefaults = milieuDefaults;

            // Handle ground geometry conversion to Mesh
            GeometryBase _groundRaw = ground;
            Mesh _groundConverted = _groundRaw as Mesh;

            if (_groundConverted != null)
            {
                _Ground = _groundConverted;
            }
            else
            {
                // Convert from other geometry types
                if (_groundRaw is Surface surface)
                {
                    _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
                }
                else if (_groundRaw is Brep brep)
                {
                    MeshingParameters _mshPara = MeshingParameters.FastRenderMesh;
                    Mesh[] _meshes = Mesh.CreateFromBrep(brep, _mshPara);
                    if (_meshes == null || _meshes.Length == 0) throw new ArgumentException("Ground Brep could not be meshed");
                    _Ground = new Mesh();
                    foreach (Mesh _part in _meshes) _Ground.Append(_part);
                }
                else if (_groundRaw is SubD subD)
                {
                    _Ground = Mesh.CreateFromSubD(subD, 1);
                }
                else
                {
                    throw new ArgumentException("Ground geometry must be a Mesh, Surface, Brep, or SubD");
                }
            }

            // Handle obstacle geometry conversion
            for (int i = 0; i < obstacleGeometry.Count; i++)
            {
                GeometryBase _cmp = obstacleGeometry[i];
                GeometryBase _raw = _cmp;

                Curve _crv;

                if (_raw is Brep _brep)
                {
                    _crv = CurveGeometry.c(_brep);
                }
                else if (_raw is Mesh _msh)
                {
                    _crv = CurveGeometry.d(_msh);
                }
                else if (_raw is Curve _crv2)
                {
                    _crv = CurveGeometry.f(_crv2);
                }
                else if (_raw is SubD _subD)
                {
                    _crv = CurveGeometry.g(_subD);
                }
                else if (_raw is Extrusion _extr)
                {
                    _crv = CurveGeometry.e(_extr);
                }
                else
                {
                    continue;
                }

                if (_crv != null)
                {
                    _Obstacles.Add(_crv);
                }
            }
        }

        /// <summary>
        /// Converts the input mesh into a quad-dominant mesh using Rhino's QuadRemesh.
        /// </summary>
        /// <param name="inputMesh">Input mesh to convert.</param>
        /// <returns>
        /// The original input mesh if it already has enough quad faces; otherwise, a new quad-remeshed mesh.
        /// </returns>
        internal Mesh RemeshToQuads(Mesh inputMesh)
        {
            int _jndx = 0;
            foreach (MeshFace _i in inputMesh.Faces)
            {
                if (_i.IsQuad)
                {
                    _jndx++;
                }
            }

            if (_jndx > inputMesh.Faces.Count * 0.75)
            {
                return inputMesh;
            }
            else
            {
                Mesh _qmsh;
                QuadRemeshParameters _remPara = new QuadRemeshParameters
                {
                    DetectHardEdges = true,
                    PreserveMeshArrayEdgesMode = 1,

                    TargetEdgeLength = _MilieuDefaults._GridSize
                };
                Mesh _raw = inputMesh.QuadRemesh(_remPara);
                _qmsh = _raw;
                return _qmsh;
            }
        }

        /// <summary>
        /// Maps each mesh face (as GroundCellClass) with any overlapping program data.
        /// </summary>
        /// <param name="groundMesh">The quad-dominant ground mesh.</param>
        /// <param name="programList">List of Melvofen_CA_Program geometries to apply.</param>
        /// <param name="gridCellCapacity">Maximum number of agents per cell.</param>
        /// <param name="melvofen_Character">Character archetype for environment configuration.</param>
        /// <returns>Dictionary of face index → GroundCellClass with full environment data applied.</returns>
        internal Dictionary<int, GroundCellClass> BuildCellMap(
            Mesh groundMesh,
            List<Melvofen_CA_Program> programList,
            int gridCellCapacity,
            Melvofen_Character melvofen_Character)
        {
            Dictionary<int, GroundCellClass> _mshfaceToAgent = new Dictionary<int, GroundCellClass>();

            for (int i = 0; i < groundMesh.Faces.Count; i++)
            {
                GroundCellClass _grndCll = CreateCell(groundMesh, programList, i, _Sociability, _MilieuDefaults._GridCellCapacity, gridCellCapacity, melvofen_Character);
                _mshfaceToAgent.Add(i, _grndCll);
            }

            return _mshfaceToAgent;
        }

        /// <summary>
        /// Creates a GroundCellClass from mesh data and applies program overlays.
        /// </summary>
        internal GroundCellClass CreateCell(
            Mesh groundMesh,
            List<Melvofen_CA_Program> programList,
            int index,
            double sociability,
            int baseCapacity,
            int gridCapacity,
            Melvofen_Character melvofen_Character)
        {
            GroundCellClass _grndCll = new GroundCellClass(groundMesh, index, sociability, baseCapacity, gridCapacity, melvofen_Character);

            // Apply program data
            for (int _i = 0; _i < programList.Count; _i++)
            {
                Melvofen_CA_Program _prgl = programList[_i];
                var _start = _prgl._Location;
                MeshPoint _mshPt = groundMesh.ClosestMeshPoint(_start, 0.0);

                if (_mshPt.FaceIndex == index)
                {
                    _grndCll.Sociability += _prgl._Sociability;

                    if (_prgl.Gate)
                    {
                        _grndCll.IsOccupied = true;
                    }
                    else if (_prgl.Target)
                    {
                        _grndCll.IsBlocked = true;
                    }
                }
            }

            for (int _i = 0; _i < programList.Count; _i++)
            {
                Melvofen_CA_Program _prgl = programList[_i];
                var _location = _grndCll._Location;
                Melvofen_CA_Program _loclistndxcls = programList[_i];
                var _geom = _loclistndxcls._LocationGeometry;

                if (_geom is Brep _brep)
                {
                    if (_geom != null)
                    {
                        if (_brep.IsPointInside(_location, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false))
                        {
                            _grndCll.Sociability += _prgl._Sociability;
                        }
                    }
                }
                else if (_geom is Curve _crv)
                {
                    if (_crv.Contains(_location, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside)
                    {
                        _grndCll.Sociability += _prgl._Sociability;
                    }
                }
            }

            // Check obstacles
            for (int _j = 0; _j < _Obstacles.Count; _j++)
            {
                Curve _obst_crv = _Obstacles[_j];
                var _location = _grndCll._Location;

                if (_obst_crv == null) continue;

                if (_obst_crv.Contains(_location, Plane.WorldXY, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) == PointContainment.Inside)
                {
                    _grndCll._Visitable = false;
                    return _grndCll;
                }
            }

            return _grndCll;
        }

        /// <summary>
        /// Creates a deep copy of this Melvofen_CA_Environment including ground, obstacle geometry, and parameters.
        /// </summary>
        /// <returns>A new Melvofen_CA_Environment with the same geometry and settings.</returns>
        internal Melvofen_CA_Environment Duplicate()
        {
            var _env = new Melvofen_CA_Environment
            {
                _Sociability = _Sociability,
                _NoiseLevel = _NoiseLevel,
                _Ground = _Ground.DuplicateMesh(),
                _Obstacles = new List<Curve>(),
                _MilieuDefaults = _MilieuDefaults
            };

            foreach (var _cmp in _Obstacles)
            {
                _env._Obstacles.Add(_cmp.DuplicateCurve());
            }

            return _env;
        }

        /// <summary>
        /// Sets the noise level by sampling the milieu noise domain with the given seed.
        /// </summary>
        /// <param name="seed">The seed value to use for random number generation.</param>
        internal void ApplyNoiseSeed(int seed)
        {
            System.Random _noise = new System.Random(seed);
            _NoiseLevel = _MilieuDefaults._NoiseDomain.ParameterAt(_noise.NextDouble());
        }

        public override string ToString()
        {
            return "Melvofen_CA_Environment";
        }

        /// <summary>
        /// Initializes a new instance of the Melvofen_CA_Environment class without obstacles.
        /// </summary>
        /// <param name="sociability">Sociability level (0.0 = antisocial, 1.0 = highly social)</param>
        /// <param name="ground">Ground geometry (Mesh, Surface, Brep, or SubD) that will be converted to mesh</param>
        /// <param name="milieuDefaults">Milieu defaults containing ground mesh generation parameters</param>
        /// <exception cref="ArgumentException">Thrown when ground geometry type is not supported, or a Brep ground cannot be meshed</exception>
        [Obsolete("v1.0.1: Use the constructor with ground and milieuDefaults parameters instead.")]
        public Melvofen_CA_Environment(double sociability, GeometryBase ground, Melvofen_CA_MilieuDefaults milieuDefaults)
        {
            _Sociability = sociability;
            _MilieuDefaults = milieuDefaults;

            GeometryBase _groundRaw = ground;
            Mesh _groundConverted = _groundRaw as Mesh;

            if (_groundConverted != null)
            {
                _Ground = _groundConverted;
            }
            else if (_groundRaw is Surface surface)
            {
                _Ground = Mesh.CreateFromSurface(surface, MeshingParameters.FastRenderMesh);
            }
            else if (_groundRaw is Brep brep)
            {
                MeshingParameters _mshPara = MeshingParameters.FastRenderMesh;
                Mesh[] _meshes = Mesh.CreateFromBrep(brep, _mshPara);
                if (_meshes == null || _meshes.Length == 0) throw new ArgumentException("Ground Brep could not be meshed");
                _Ground = new Mesh();
                foreach (Mesh _part in _meshes) _Ground.Append(_part);
            }
            else if (_groundRaw is SubD subD)
            {
                _Ground = Mesh.CreateFromSubD(subD, 1);
            }
            else
            {
                throw new ArgumentException("Ground geometry must be a Mesh, Surface, Brep, or SubD");
            }
        }
    }
}
