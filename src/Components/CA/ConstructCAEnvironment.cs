/*
 * Builds a Grasshopper component that checks its inputs and packs them into one CA environment
 * object on a single output. RegisterInputParams stores each input's index in the idx_ fields, and
 * SolveInstance reads data back through those indices, so registration must run before any solve.
 * SolveInstance reads mode and ground geometry as required items, then checks mode, geometry type,
 * rulesets, external data, obstacles and milieu values in that order. The first failed check adds
 * an error message and returns, leaving the output empty. Only when every check passes is a
 * Melvofen_CA_Environment constructed and set on the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;               // Required for Grasshopper Components
using Rhino.Geometry;
using BellaNex.Domain.CA;
using BellaNex.Defaults.CA;
using BellaNex.Components.Network;
using BellaNex.Domain.Common;
using BellaNex.Properties;
using BellaNex.Infrastructure.Grasshopper;


namespace BellaNex.Components.CA
{
    /// <summary>
    /// Grasshopper component built on Melvofen_ComponentTemplate; its names, description, keywords
    /// and GUID all come from the CAEnvironment entries of Melvofen_ComponentDescriptions.
    /// </summary>
    public class ConstructCAEnvironment : Melvofen_ComponentTemplate
    {

        // parameters
        private int idx_Mode;
        /// <summary>
        /// Like idx_Mode, each idx_ field holds the index the parameter manager returned at
        /// registration, and every DA read or write in SolveInstance uses it instead of a fixed
        /// position.
        /// </summary>
        private int idx_Geometry;
        private int idx_Obstacles;
        private int idx_Milieu;
        private int idx_Rulesets;
        private int idx_ExternalData;
        private int idx_CAEnvironment;


        // constructor
        public ConstructCAEnvironment() : base(
              Melvofen_ComponentDescriptions.CAEnvironment.t_Main_Nickname, 
              Melvofen_ComponentDescriptions.CAEnvironment.t_Sub_Category, 
              Melvofen_ComponentDescriptions.CAEnvironment.t_Description, 
              PluginInfo.Melvofen_PluginName, 
              Melvofen_ComponentDescriptions.CAEnvironment.t_Sub_Section
              )
        {
            InitializeComponentState(false, false);
        }



        // *** INPUT PARAMETERS ***

        #region Input & Output Definition
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Mode
            idx_Mode = pManager.AddNumberParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_Mode.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Mode.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Mode.t_Description,
                GH_ParamAccess.item,
                0);

            // Geometry
            idx_Geometry = pManager.AddGeometryParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_Geometry.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Geometry.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Geometry.t_Description,
                GH_ParamAccess.item);


            // Obstacles
            idx_Obstacles = pManager.AddGeometryParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_Obstacles.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Obstacles.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Obstacles.t_Description,
                GH_ParamAccess.list);
            // Optional, so the component still solves without obstacles and the obstacles list
            // simply stays empty.
            pManager[idx_Obstacles].Optional = true;


            // Milieu Setting
            idx_Milieu = pManager.AddGenericParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_Milieu.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Milieu.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Milieu.t_Description,
                GH_ParamAccess.item);
            // Optional; when nothing is connected, the default milieu created in SolveInstance is
            // kept.
            pManager[idx_Milieu].Optional = true;


            // Ruleset
            idx_Rulesets = pManager.AddGenericParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_Ruleset.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Ruleset.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_Ruleset.t_Description,
                GH_ParamAccess.list);
            pManager[idx_Rulesets].Optional = true;
            // Flatten merges all incoming branches into one list, so every ruleset reaches a
            // single SolveInstance call.
            pManager[idx_Rulesets].DataMapping = GH_DataMapping.Flatten;


            // External Data
            idx_ExternalData = pManager.AddGenericParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.i_ExternalData.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.i_ExternalData.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.i_ExternalData.t_Description,
                GH_ParamAccess.list);
            pManager[idx_ExternalData].Optional = true;
            // Flattened for the same reason as rulesets: all external data arrives in one list per
            // solve.
            pManager[idx_ExternalData].DataMapping = GH_DataMapping.Flatten;


            // Format Parameters
            foreach (var i in Enumerable.Range(0, pManager.ParamCount))
            {
                // Loops over every input registered above, so this must stay after the last Add
                // call to reach all of them.
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        /// <summary>
        /// One generic item output that carries the constructed environment object.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // CA Environment output
            idx_CAEnvironment = pManager.AddGenericParameter(
                Melvofen_ComponentDescriptions.CAEnvironment.o_CAEnvironment.t_Name,
                Melvofen_ComponentDescriptions.CAEnvironment.o_CAEnvironment.t_Nickname,
                Melvofen_ComponentDescriptions.CAEnvironment.o_CAEnvironment.t_Description,
                GH_ParamAccess.item
            );
        }
        #endregion // Input & Output Definition



        #region Before & after solve instance

        protected override void BeforeSolveInstance()
        {
            PrepareBeforeSolveInstance(false);
        }


        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }

        #endregion



        // *** RUN SCRIPT ***

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // initialize input variables:
            double mode = default;
            // Geometry stays at its default if the read fails; the required-input check below
            // returns before it is used.
            GeometryBase geometry = default;
            List<GeometryBase> obstacles = new List<GeometryBase>();
            // Default milieu built from the document's model units; GetData on an unconnected
            // optional input leaves this instance unchanged.
            BellaNex.Defaults.CA.Melvofen_CA_MilieuDefaults milieu = new BellaNex.Defaults.CA.Melvofen_CA_MilieuDefaults(ModelUnits);
            List<BellaNex.Domain.Common.Melvofen_Ruleset> rulesets = new List<BellaNex.Domain.Common.Melvofen_Ruleset>();
            List<BellaNex.Domain.Common.Melvofen_ExternalData> externalData = new List<BellaNex.Domain.Common.Melvofen_ExternalData>();

            // Retrieve input variables
            if (!DA.GetData(idx_Mode, ref mode)) { return; }
            // A missing ground geometry ends the solve here without a custom message, before the
            // later null check.
            if (!DA.GetData(idx_Geometry, ref geometry)) { return; }
            DA.GetDataList(idx_Obstacles, obstacles);
            DA.GetData(idx_Milieu, ref milieu);
            DA.GetDataList(idx_Rulesets, rulesets);
            DA.GetDataList(idx_ExternalData, externalData);

            // Only mode 0 is accepted; 1 or 0.5 both stop with an error. Because of this, the
            // sociability value passed to the constructor is always 0.
            if (mode != 0) 
            { 
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only 'Trail' can be accessed from the current loading CA 'Trail/Attraction/Evacuation'."); 
                return;
            }

            if (geometry == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The 'Geometry' input is missing.");
                return;
            }

            // Type is tested only after the null check above, so ValueChecks never receives a null
            // geometry here.
            if (!ValueChecks.IsSurfaceMeshOrBrep(geometry))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The 'Geometry' input must be a mesh or closed Brep.");
                return;
            }


            // Stops when ValueChecks.ContainsNonNull reports false for the rulesets list, which
            // includes the case of no ruleset connected.
            if (!ValueChecks.ContainsNonNull(rulesets))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one behavioral ruleset is required in the simulation.");
                return;
            }

            // Same helper applied to external data; a false result ends the solve with an error.
            if (!ValueChecks.ContainsNonNull(externalData))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The 'ExternalData' input contains null entries. Please remove them before proceeding.");
                return;
            }

            // Several rulesets only raise a warning; the solve continues and the whole list is
            // still handed to the constructor.
            if (rulesets.Count > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "In CA simulation, each simulation model can only load one ruleset. If you input more than one, the last one will be used.");
            }

            // Geometry input checks
            foreach (var obstacle in obstacles)
            {
                // A null obstacle is fatal, while open Breps and open curves below only warn and
                // are kept in the list.
                if (obstacle == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The 'Obstacles' input contains null entries. Please remove them before proceeding.");
                    return;
                }

                // Only Breps and curves get a closedness check; other obstacle geometry types pass
                // through unchecked.
                if (obstacle is Brep brep)
                {
                    if (!brep.IsSolid)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The 'Obstacles' input must be a closed Breps. An open Brep was encountered in the current input. Please make sure you are operating it as expected.");
                    }
                }
                else if (obstacle is Rhino.Geometry.Curve curve)
                {
                    if (!curve.IsClosed)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The 'Obstacles' input must be a closed Curve. An open Curve was encountered in the current input. Please make sure you are operating it as expected.");
                    }
                }
            }

            // Check for valid Month range
            if (milieu._Month < 1 || milieu._Month > 12)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Month must be between 1 and 12.");
                return;
            }

            // Inclusive range on decimal hours: 0.0 and 24.0 both pass, 21.33 for 9:20pm passes,
            // 24.5 fails.
            if (milieu._TimeOfDay < 0.0 || milieu._TimeOfDay > 24.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Param TimeOfDay has to be a valid system time in 24 hours, e.g. 9:20pm equals to 21.33 in this plugin.");
                return;
            }

            // Zero is rejected along with negatives; the recommended range in the message is not
            // enforced.
            if (milieu._GridSize <= 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Param GridSize has to be 'greater than 0' and recommended in [0.4, 0.6].");
                return;
            }

            // Only positivity is checked here through ValueChecks; no upper bound is tested in
            // this method.
            if (!ValueChecks.IsPositive(milieu._GridCellCapacity))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Param GridCellCapacity has to be 'greater than 0' and less or equal to 1.");
                return;
            }




            // Initialize CA Environment
            {
                // AbsoluteTolerance is the document's model tolerance, passed positionally in its
                // parameter slot between the named arguments.
                var caEnvironment = new Domain.CA.Melvofen_CA_Environment(
                    sociability: mode,
                    ground: geometry,
                    obstacleGeometry: obstacles,
                    milieuDefaults: milieu,
                    AbsoluteTolerance,
                    rulesets: rulesets,
                    externalData: externalData
                    );

                // Output results
                DA.SetData(idx_CAEnvironment, caEnvironment);
            }
        }



        // *** COMPONENT DESCRIPTIONS ***

        #region Additional Melvofen Component Info

        // *** Used for search tab name.
        public override IEnumerable<string> Keywords => new[] {
            Melvofen_ComponentDescriptions.CAEnvironment.t_Additional_Info.t_Keywords_en,
            Melvofen_ComponentDescriptions.CAEnvironment.t_Additional_Info.t_Keywords_cn
        };

        /// <summary>
        /// Primary exposure places the component in the first group of its toolbar section.
        /// </summary>
        public override GH_Exposure Exposure =>
            // Position of the tab
            GH_Exposure.primary;

        // *** Set Icon
        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage10;

        // *** ComponentGUID
        public override Guid ComponentGuid => new Guid(Melvofen_ComponentDescriptions.CAEnvironment.t_Desc_GUID);

        #endregion


    }
}
