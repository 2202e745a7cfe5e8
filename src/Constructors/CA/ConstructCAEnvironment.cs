/*
 * Grasshopper component that gathers a walking speed, one milieu geometry, optional obstacle
 * geometries and an optional parameter object, checks them, and outputs a new
 * Melvofen_CA_Environment. RegisterInputParams and RegisterOutputParams store the parameter
 * indices in fields that SolveInstance later reads. BeforeSolveInstance runs before each solve and
 * sets _Units, which SolveInstance uses to build the default parameter object. A failing check
 * adds a runtime message and returns before the output is set, so nothing reaches the output on
 * bad input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using BellaNex.DefaultParameters;
using BellaNex.CustomObjectClasses;
using BellaNex.Templates;

namespace BellaNex.Constructors.CA
{
    public class ConstructCAEnvironment : Melvofen_ComponentTemplate // class declaration: ConstructCAEnvironment inherits from Melvofen_ComponentTemplate
    {
        /// <summary>
        /// These indices are assigned only during parameter registration and read in SolveInstance,
        /// so registration has to run before any solve.
        /// </summary>
        private int walkingSpeedIndex;
        private int milieuIndex;
        private int obstaclesIndex;
        private int parametersIndex;
        private int caMilieuOutIndex;

        public ConstructCAEnvironment()
          : base("Construct CA Environment",
                "Construct CA Environment",
                "Constructs the environement for an Cellular Automata scenario.",
                "3. CA Milieu",
                "1. Constructers")
        { // method body: constructor
        } // end of constructor

        protected override void RegisterInputParams(GH_InputParamManager pManager) // method declaration: RegisterInputParams
        { // method body
            // The 1.33 default applies when nothing is wired in, and it still has to pass the
            // range check in SolveInstance.
            walkingSpeedIndex = pManager.AddNumberParameter("Walking Speed", "Walking Speed", "Walking Speed", GH_ParamAccess.item, 1.33);
            milieuIndex = pManager.AddGeometryParameter("Milieu", "Milieu", "Milieu", GH_ParamAccess.item);
            obstaclesIndex = pManager.AddGeometryParameter("Obstacles", "Obstacles", "Obstacles", GH_ParamAccess.list);
            parametersIndex = pManager.AddGenericParameter("CA_Milieu_Params", "CA_Milieu_Params", "CA_Milieu_Params", GH_ParamAccess.item);

            // When nothing is wired, these optional inputs fall back to the defaults built in
            // SolveInstance and to an empty obstacle list.
            pManager[parametersIndex].Optional = true;
            pManager[obstaclesIndex].Optional = true;

            #region WIRE_DISPLAY

            // Set WireDisplay == faint for each input
            int Param_Index;
            // The loop runs over ParamCount rather than the named indices, so any input registered
            // above, including one added later, also gets a faint wire.
            for (Param_Index = 0; Param_Index < pManager.ParamCount; Param_Index++) // iteration: for Param_Index to (pManager.ParamCount - 1) 
            { // iteration body
                pManager[Param_Index].WireDisplay = GH_ParamWireDisplay.faint;


            } // end iteration: for Param_Index
            // End of for Loop for Params // block: Set WireDisplay == faint for each input
            #endregion

        } // end of method: RegisterInputParams

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) // method declaration: RegisterOutputParams
        { // method body
            // SolveInstance writes the constructed environment to the output at this index.
            caMilieuOutIndex = pManager.AddGenericParameter("CA_Milieu", "CA_Milieu", "CA_Milieu", GH_ParamAccess.item);
        } // end of method: RegisterOutputParams

        /// <summary>
        /// _Units set here is passed to the Melvofen_CA_MilieuDefaults constructor in
        /// SolveInstance, so it must be set before SolveInstance runs.
        /// </summary>
        protected override void BeforeSolveInstance() // method declaration: BeforeSolveInstance
        { // method body
            _Component.SetInformation("BeforeSolveInstance", "ConstructCAEnvironment.cs");
            base.Message = GetVersion();
            _Units = GetUnits();
        } // end of method: BeforeSolveInstance

        protected override void SolveInstance(IGH_DataAccess DA) // method declaration: SolveInstance
        { // method body
            double walkingSpeed = 0;
            GeometryBase Milieu = null;
            List<GeometryBase> Obstacles;
            Melvofen_CA_MilieuDefaults CA_Milieu_Params;

            Melvofen_CA_Environment caMilieu;
            bool walkingSpeedResult;

            _Component.SetInformation("SolveInstance", "Melvofen_ConstructAutomomataEnv.cs");

            #region GET_DATA_SECTION

            // Get Walking Speed
            walkingSpeedResult = DA.GetData(walkingSpeedIndex, ref walkingSpeed);
            // GetData returns false when the input has no usable value; returning here leaves the
            // output empty.
            if (!walkingSpeedResult)
            {
                return;
            }

            // Get Milieu
            if (!DA.GetData(milieuIndex, ref Milieu))
            {
                return;
            }

            // Get Obstacles
            Obstacles = new List<GeometryBase>();
            // The return value is ignored, so an unwired obstacles input leaves the list empty and
            // the obstacle checks below do nothing.
            DA.GetDataList(obstaclesIndex, Obstacles);

            // Get Parameters
            CA_Milieu_Params = new Melvofen_CA_MilieuDefaults(_Units);
            // The defaults are built first so they stay in place when nothing is wired; a wired
            // value replaces them through the ref argument.
            DA.GetData(parametersIndex, ref CA_Milieu_Params);

            #endregion

            _Component.SetInformation("Data collected", "Melvofen_ConstructAutomomataEnv.cs");

            // Both bounds are inclusive, so 0 and WALKING_SPEED_MAX are accepted, while a value
            // such as -0.5 stops the solve.
            if (walkingSpeed < 0 || walkingSpeed > ComponentSettings.Defaults.CA_MilieuDefaultParams.WALKING_SPEED_MAX)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_AGENT_STARTING_POINT_N);
                return;
            }

            // This uses exact runtime type equality rather than "is", so an object whose type
            // derives from one of these three does not count as a match.
            if (!(Milieu.GetType() == typeof(Surface) || Milieu.GetType() == typeof(Mesh) || Milieu.GetType() == typeof(Brep)))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_CELL_SIZE);
                return;
            }

            if (!(Milieu.IsValid) || Milieu == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_CELL_SIZE);
                return;
            }

            // One invalid obstacle aborts the whole solve. An open Brep or an open curve only adds
            // a Remark, so that obstacle is still passed to the environment.
            foreach (GeometryBase G in Obstacles)
            {
                if (!(G.IsValid))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_BOXSIZES);
                    return;
                }

                Brep Solid = G as Brep;
                // The condition holds only for a Brep that is not solid; geometry that is not a
                // Brep gives null here and is skipped.
                if (!(Solid == null || Solid.IsSolid == true))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, ComponentSettings.ComponentMessages.WARNING_COLOCATE);
                }
                Curve curve = G as Curve;
                if (!(curve == null || curve.IsClosed == true))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, ComponentSettings.ComponentMessages.WARNING_COLOCATE);
                }
            }

            // The accepted month range is 1 through MAX_STARTING_MONTH inclusive, so a month of 0
            // is rejected.
            if (CA_Milieu_Params._Month < 1 || CA_Milieu_Params._Month > ComponentSettings.Defaults.CA_MilieuDefaultParams.MAX_STARTING_MONTH)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_RANDOMSTARTMONTH);
                return;
            }

            // Time of day may be 0 and may equal MAX_STARTING_TIME.
            if (CA_Milieu_Params._TimeOfDay < 0 || CA_Milieu_Params._TimeOfDay > ComponentSettings.Defaults.CA_MilieuDefaultParams.MAX_STARTING_TIME)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_RANDOMSTARTTIMES);
                return;
            }

            // The grid size must be strictly positive, and the cell capacity must be at least 1,
            // so a capacity of 0 is rejected.
            if (CA_Milieu_Params._GridSize <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_GRIDSIZE);
                return;
            }
            if (CA_Milieu_Params._GridCellCapacity < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ComponentSettings.ComponentMessages.WARNING_GRIDCELLCAPACITY);
                return;
            }

            _Component.SetInformation("NEW Melvofen_Physics_Environment", "Melvofen_ConstructAutomomataEnv.cs");

            #region SET_DATA_SECTION

            _Component.SetInformation("Constructing Melvofen_CA_Environment", "Melvofen_ConstructAutomomataEnv.cs");
            // This is reached only when every check above has passed; the obstacle list goes in
            // exactly as collected, including obstacles that only raised a Remark.
            caMilieu = new Melvofen_CA_Environment(walkingSpeed, Milieu, Obstacles, CA_Milieu_Params);
            DA.SetData(caMilieuOutIndex, caMilieu);
            _Component.SetInformation("Output set", "Melvofen_ConstructAutomomataEnv.cs");

            #endregion
        } // end of method: SolveInstance

        protected override void AfterSolveInstance() // method declaration: AfterSolveInstance
        { // method body
            _Component.SetInformation("Solved ConstructPhysicsEnv.cs", "ConstructPhysicsEnv.cs");
            // Calling the base keeps the template's own post-solve handling after the status is
            // recorded.
            base.AfterSolveInstance();
        } // end of method: AfterSolveInstance

        /// <summary>
        /// These strings are offered to the Grasshopper component search in addition to the
        /// component's name.
        /// </summary>
        public override IEnumerable<string> Keywords => new[] { "hide", "gh connect point" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override Bitmap Icon => Properties.Resources.constructCAEnv;

        /// <summary>
        /// Grasshopper identifies this component by this GUID in saved definitions, so changing it
        /// stops existing files from finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{db7de661-37ec-46ae-830a-37b43295bb4e}");
    } // end of class: ConstructCAEnvironment
} // end of namespace
