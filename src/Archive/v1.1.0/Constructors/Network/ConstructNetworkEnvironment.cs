/*
 * Grasshopper component that reads a time value, a list of boundary curves and an optional milieu,
 * checks them, and outputs a Melvofen_Network_Environment built from them. Boundary curves have
 * nulls removed first. When more than one curve remains, FindOverlappingCurves returns the kept
 * curves and reports leftovers separately, and any leftover raises a warning. Nulls and duplicate
 * geometry are then stripped. Range checks run only after this boundary processing, and each
 * failing check adds one error and returns without setting the output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Properties;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.Utilities;

using static BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate;
using static BellaNex.Defaults.Network.Melvofen_Network_WeightingsDefaults;
using BellaNex.Defaults.Network;

namespace BellaNex.Archive.v1._1._0.Constructors.Network
{
    [Obsolete(
      "This component is deprecated and will be removed in a future version. " +
      "Please use the Construct Environment component instead.")]
    public class ConstructNetworkEnvironment : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Indices returned by the parameter managers at registration; SolveInstance reads and
        /// writes data only through them.
        /// </summary>
        int IN_Time_i, IN_Boundary_i, IN_Milieu_i, OUT_Environment_i;

        public ConstructNetworkEnvironment()
          : base(
              "Construct Network Environment",
              "ConstructEnvNetwork",
              "Constructs an environment for the network agents.",
              SUITE_NAME,
              PLUGIN_NAME
          )
        {
            SharedLogger._Component = this;

            base.Message = GetVersion();
            statusText = GetUnits();
            SharedLogger.FileLoggingEnabled = false;
            SharedLogger.Enabled = false;
        }

        protected override void RegisterInputParams(
          GH_Component.GH_InputParamManager pManager
        )
        {
            IN_Time_i = pManager.AddNumberParameter(
                _TimeName,
                _TimeName,
                _TimeDesc,
                GH_ParamAccess.item,
                _TimeDefault
            );

            IN_Boundary_i = pManager.AddCurveParameter(
                _BoundaryName,
                _BoundaryName,
                _BoundaryDesc,
                GH_ParamAccess.list
            );

            IN_Milieu_i = pManager.AddGenericParameter(
              _MilieuName,
              _MilieuName,
              _MilieuDesc,
              GH_ParamAccess.item
            );

            pManager[IN_Milieu_i].Optional = true;

            // Applies faint wire display to every registered input, including the optional milieu.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(
          GH_Component.GH_OutputParamManager pManager
        )
        {
            OUT_Environment_i = pManager.AddGenericParameter(
                _EnvironmentName,
                _EnvironmentName,
                _EnvironmentDesc,
                GH_ParamAccess.item
            );
        }

        /// <summary>
        /// Refreshes the version message and units text before each solve, not only at
        /// construction.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            base.Message = GetVersion();
            statusText = GetUnits();
        }

        protected override void SolveInstance(
          IGH_DataAccess DA
        )
        {
            double time = 0;
            // A missing time or boundary input ends the solve quietly, without a runtime message,
            // and leaves the output unset.
            if (!DA.GetData(IN_Time_i, ref time))
            {
                return;
            }

            var boundaries_in = new List<Curve>();
            if (!DA.GetDataList(IN_Boundary_i, boundaries_in))
            {
                return;
            }

            // If the optional milieu input is unconnected, this default instance is kept and is
            // what gets validated and passed on.
            var environmentMilieu = new Melvofen_Network_MilieuDefaults();
            DA.GetData(IN_Milieu_i, ref environmentMilieu);

            #region Solving the boundaries

            var boundaryAsIs = new List<Curve>();
            var boundaryCleaned = CurveOperations.RemoveNulls(boundaries_in);

            // A single remaining curve skips the overlap search and is used unchanged.
            bool isOnlyOneBoundaryLinesProvided = boundaryCleaned.Count == 1;

            if (isOnlyOneBoundaryLinesProvided)
            {
                boundaryAsIs = new List<Curve>(boundaryCleaned);
            }
            else
            {
                boundaryAsIs = CurveOperations.FindOverlappingCurves(boundaryCleaned, out var remainders);

                // Leftover curves only produce a warning; the solve continues with the curves that
                // FindOverlappingCurves returned.
                if (remainders.Count > _Zero)
                {
                    SharedLogger.Log(
                        "Temporal meps joined, " + remainders.Count.ToString(),
                        "Network Environment"
                    );

                    AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Warning,
                        "The boundary lines are not closed. The boundary will be simplified."
                    );
                }
            }

            // Nulls are stripped again whichever branch produced boundaryAsIs, before duplicate
            // geometry is removed.
            var boundaryAsJoined = CurveOperations.RemoveNulls(boundaryAsIs);
            var boundaryAsRefined = CurveOperations.RemoveDuplicateGeometry(boundaryAsJoined);

            #endregion

            #region Solving the time

            // The bounds are inclusive, so a time exactly equal to _TimeMin or _TimeMax is
            // accepted.
            if (time < _TimeMin || time > _TimeMax)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Time out of range."
                );
                return;
            }

            // Checked after refinement, so an input made up only of nulls fails here rather than
            // at the earlier GetDataList check.
            if (boundaryAsRefined.Count == _Zero)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Boundary lines list is empty."
                );
                return;
            }

            #endregion

            #region Solving the milieu

            // The month must lie within the inclusive range from _MilieuMonthMin to
            // _MilieuMonthMax, whether it comes from the input or from the default milieu.
            if (
              environmentMilieu._Month < _MilieuMonthMin ||
              environmentMilieu._Month > _MilieuMonthMax
            )
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Milieu month out of range. Please use Sensitivity Builder."
                );
                return;
            }

            // The time of day must lie between zero and _TimeOfDayLimit, with both ends allowed.
            if (
              environmentMilieu._TimeOfDay < _Zero ||
              environmentMilieu._TimeOfDay > _TimeOfDayLimit
            )
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Milieu time of day out of range. Please use Sensitivity Builder."
                );
                return;
            }

            #endregion

            #region Constructing the environment

            // Reached only when every check has passed, so the environment always receives a
            // non-empty, de-duplicated boundary list.
            var environment = new Melvofen_Network_Environment(
                time,
                boundaryAsRefined,
                environmentMilieu
            );

            DA.SetData(OUT_Environment_i, environment);

            #endregion
        }

        /// <summary>
        /// Adds no post-solve work of its own and only forwards to the base implementation.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }

        #region Properties

        public override IEnumerable<string> Keywords => _Keywords;

        /// <summary>
        /// The hidden exposure keeps this deprecated component off the toolbar while existing
        /// definitions can still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override Bitmap Icon => Resources.ResourceImage26;

        /// <summary>
        /// A new Guid is parsed from _ComponentGuid on each access, so that string must stay fixed
        /// for saved definitions to find this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid(_ComponentGuid);

        #endregion
    }
}
