using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.UIUX;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Melvofen_CA_Environment = BellaNex.Archive.v1._1._0.CustomObjectClasses.Melvofen_CA_Environment;

namespace BellaNex.Archive.v1._1._0.Constructors.CA
{
    [Obsolete("This component is deprecated and will be removed in a future version. " +
              "Please use the Construct Environment component instead.")]
    public class ConstructCAEnvironment : Melvofen_ComponentTemplate
    {
        private int _gridSize;
        private int _surface;
        private int _addGeo;
        private int _envParam;
        private int _returnEnv;
        
        public ConstructCAEnvironment() : base("Construct CA Environment (deprecated)",
            "CA Env (depr)", "Constructs the CA environment.", "Melvofen", "CA (deprecated)") { }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            _gridSize = pManager.AddNumberParameter("Grid Size", "Grid Size",
                "Size of the grid cells in the environment", GH_ParamAccess.item,
                default(double));
            _surface = pManager.AddGeometryParameter("Surface", "S",
                "Surface to act as CA floor for agents", GH_ParamAccess.item);
            _addGeo = pManager.AddGeometryParameter("Additional Geometry", "Add Geo",
                "Additional geometry to pseudo-make part of the floor navigable", 
                GH_ParamAccess.list);
            _envParam = pManager.AddGenericParameter("Environment Parameter", "Env P",
                "Environmental parameters for modelling.", GH_ParamAccess.item);
            
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            // Additional geo is optional. Users may choose not to input anything.
            pManager[_addGeo].Optional = true;
            // Environment parameters are optional; defaults are used otherwise.
            pManager[_envParam].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _returnEnv = pManager.AddGenericParameter("CA Environment", "CA Env",
                "Output CA environment!", GH_ParamAccess.item);
        }
        
        protected override void BeforeSolveInstance()
        {
            Message = GetVersion();
            statusText = GetUnits();
            
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("Before", "Before");
        }
        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double _gridSize = default!;
            GeometryBase _surface = default!;
            List<GeometryBase> _addGeo = [];
            Melvofen_CA_MilieuDefaults _envParam = new Melvofen_CA_MilieuDefaults(statusText);
            
            Melvofen_CA_Environment _returnEnv;
            
            
            // ---------- GATHERING INPUTS ---------- \\
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("SolveInstance", "Gathering inputs");

            if (!DA.GetData(this._gridSize, ref _gridSize)) return;
            if (!DA.GetData(this._surface, ref _surface)) return;
            DA.GetDataList(this._addGeo, _addGeo);
            DA.GetData(this._envParam, ref _envParam);
            
            
            
            // ---------- CHECKING INPUTS ---------- \\
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("SolveInstance", "Checking inputs");
            
            // Check if grid size is out of range
            if (_gridSize is < 0.2 or > 4) 
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Cannot make a CA environment with a zero, too small, or too large grid size");
                return;
            }

            // Check if geo as surface fits the criteria.
            // Shape needs to be any, preferably simply-enclosed.
            if (!(_surface.GetType() == typeof(Surface)
                  || _surface.GetType() == typeof(Mesh)
                  || _surface.GetType() == typeof(Brep)))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Inputted surface is neither surface nor closed brep or mesh!" 
                    + '\n' + "Please correct and recompute.");
                return;
            }
            // Checks if surface type is valid. Generally done by others, but
            // including in case errors have some way of slipping through here.
            if (!_surface.IsValid || _surface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Surface is not of valid geometry." 
                    + '\n' + "Please correct and recompute.");
                return;
            }
            // Checks validity of additional geometry.
            foreach (GeometryBase geo in _addGeo)
            {
                // Regardless of type of geometry, checks if it is valid 
                // for rhinocommon to use.
                if (!geo.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "An additional geometry is not valid." 
                        + '\n' + "Please correct and recompute.");
                    return;
                }
                
                Brep geoBrep = geo as Brep;
                if (geoBrep != null && !geoBrep.IsSolid)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        "An additional Brep input is not a solid. \n" +
                        "This may cause unexpected behaviour.");

                Curve geoCurve = geo as Curve;
                if (geoCurve != null && !geoCurve.IsClosed)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        "An additional Curve input is not closed. \n" +
                        "This may cause unexpected behaviour.");
            }
            
            // Triggers if the chosen month is not between Jan~Dec (1~12).
            // If this is triggered, there's an incorrect input in the value's grasshopper
            // component. Please make sure the value is between 1~12.
            if (_envParam._Month is < 1 or > 12)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Incorrect month given - Must be between Jan~Dec (1~12)");
                return;
            }

            // Triggers if the hour of the day is not between starting hour and midnight.
            // Midnight or later isn't supported, so this stops with an error.
            if (_envParam._TimeOfDay is < 0 or > MILITARYTIME_24H)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Incorrect time of day given - Must be between 00:00~23:59 (h:m).");
                return;
            }
            
            // Grid cell size should be more than 0.2m for the current
            // capabilities of the map graph to work properly.
            if (!(_envParam._GridSize > 0.2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Grid size too small - Must be 20cm or larger.");
                return;
            }
            
            // Grid cell capacity should not be less than 1.
            if (_envParam._GridCellCapacity < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Grid cell capacity too small - Must be 1 or larger.");
                return;
            }
            
            // We do not test for grid size versus cell capacity. This is because
            // it is generally okay to let a large grid cell to have high capacity,
            // and it should not have negative ramifications. 
            
            
            // ---------- CONSTRUCTION ---------- \\ 
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("SolveInstance", "Constructing");

            _returnEnv = new Melvofen_CA_Environment(_gridSize, _surface, _addGeo, _envParam);
            
            
            // ---------- SEND OUTPUTS ---------- \\
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("SolveInstance", "Sending outputs");

            DA.SetData(this._returnEnv, _returnEnv);
        }
        
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            Melvofen_ComponentTemplate.SharedLogger.RTCheck("After", "After");
        }

        /// Keywords for when you're adding a new component into GH.
        public override IEnumerable<string> Keywords => ["CA", "Cellular Automata"];
        
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage10;
        
        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{C5469F21-8BA1-4E2C-ABB6-46D47AD42B81}");
    }
}
