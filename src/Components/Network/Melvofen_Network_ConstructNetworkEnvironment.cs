using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Defaults.Network;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using BellaNex.Infrastructure.Diagnostics;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Domain.Network;
using BellaNex.Domain.Common;

namespace BellaNex.Components.Network
{
    public class ConstructNetworkEnvironment : Melvofen_ComponentTemplate
    {
        
        #region Fields
        
        private int _timeStampInput;
        private int _terrainInput;
        private int _milieuInput;
        private int _rulesetsInput;
        private int _externalDataInput;

        private int _networkEnvironmentOutput;
        
        #endregion
        
        #region Constructor
        
        public ConstructNetworkEnvironment() : base("Create Network", "Network", "Construct network environment from geometry",
            "BellaNex", "Network")
        {
            InitializeComponentState(false, false);
        }

        #endregion
        
        #region Input Parameters

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            _timeStampInput = pManager.AddNumberParameter("Time Stamp", "T", "Time Stamp as universal number in seconds", GH_ParamAccess.item, Melvofen_Network_WeightingsDefaults._DefaultTimeStamp);
            _terrainInput = pManager.AddCurveParameter("Terrain", "T", "Terrain Polysurface", GH_ParamAccess.list);
            _milieuInput = pManager.AddGenericParameter("Milieu Weightings", "M", "Milieu Weightings Object", GH_ParamAccess.item);
            _rulesetsInput = pManager.AddGenericParameter("Rulesets", "R", "Rulesets", GH_ParamAccess.list);
            _externalDataInput = pManager.AddGenericParameter("External Data", "D", "External Data such as Mitsim and etc", GH_ParamAccess.list);

            pManager[_milieuInput].Optional = true;
            
            pManager[_rulesetsInput].DataMapping = GH_DataMapping.Flatten;
            pManager[_rulesetsInput].Optional = true;
            
            pManager[_externalDataInput].DataMapping = GH_DataMapping.Flatten;
            pManager[_externalDataInput].Optional = true;

            for (var i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        
        #endregion
        
        #region Output Parameters

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _networkEnvironmentOutput = pManager.AddGenericParameter("Network", "E", "Built Network", GH_ParamAccess.item);
        }
        
        #endregion
        
        #region SolveInstance
        
        protected override void BeforeSolveInstance()
        {
            
#if DEBUG

            base.CleanCurrentMessages();
            
#endif
            
            PrepareBeforeSolveInstance(false);

        }
        

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            //Inputs
            
            var timeStamp = new double();
            
            var terrainGeometries = new List<Curve>();
            var milieuWeightingsInputs = new Melvofen_Network_MilieuDefaults();
            var rulesetsInputs = new List<Melvofen_Ruleset?>();
            var externalDataInputs = new List<Melvofen_ExternalData?>();
            
            var _success = DA.GetData(_timeStampInput, ref timeStamp);
            
            if (!_success) return;
            if (!DA.GetDataList(_terrainInput, terrainGeometries)) return;
            DA.GetData(_milieuInput, ref milieuWeightingsInputs);
            DA.GetDataList(_rulesetsInput, rulesetsInputs);
            DA.GetDataList(_externalDataInput, externalDataInputs);


            var terrainGeometriesUncounted = GeometryHelpers.FilterValid(terrainGeometries);
            List<Curve> exploded;

            if (terrainGeometriesUncounted.Count != 1)
            {
                exploded = GeometryHelpers.SplitCurvesIntoSegments(terrainGeometriesUncounted, AbsoluteTolerance, out var failedSegments);
                if (failedSegments.Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Exploding Polyline Failed. Using Regular Geometry Input. Try increasing Exploding Polyline Unit Distance.");
                    Log.Log("Exploding Polyline Failed. Element Count: " + failedSegments.Count, "Explode Polylines");
                }
            }
            else exploded = new List<Curve>(terrainGeometriesUncounted);
            
            
            
            var explodeTerrainGeometries = GeometryHelpers.FilterValid(exploded);
            var combined = GeometryHelpers.RemoveDuplicateGeometry(explodeTerrainGeometries);
            
            

            //Preprocessing
            
            if (!ValueChecks.IsInDoubleRange(timeStamp, 0, 24*3600))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Time Stamp");
                return;
            }
            if (!ValueChecks.HasItems(combined))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Terrain");
                return;
            }
            if (!ValueChecks.ContainsNonNull(rulesetsInputs))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Rule Sets");
                return;
            }
            if (!ValueChecks.ContainsNonNull(externalDataInputs))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid External Data Sets");
                return;
            }
            if (rulesetsInputs.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "RuleSets Input is null");
            }
            if (!ValueChecks.IsInIntRange(milieuWeightingsInputs._Month, 1, 12))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Invalid Milieu Weightings Input, Please Unpack Milieu Weighting Component");
                return;
            }
            if (!ValueChecks.IsInDoubleRange(milieuWeightingsInputs._TimeOfDay, 0, 24*3600))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Invalid Milieu Weightings Input, Please Unpack Milieu Weighting Component");
                return;
            }
            
            
            
            //Body

            var networkEnvironment = new Melvofen_Network_Environment(timeStamp, combined, milieuWeightingsInputs,
                rulesetsInputs, externalDataInputs);



            //Output

            DA.SetData(_networkEnvironmentOutput, networkEnvironment);

        }
        
        

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }
        
        #endregion

        #region Component Properties

        public override IEnumerable<string> Keywords => new[] { "Landuse", "Zoning" };
        public override GH_Exposure Exposure => GH_Exposure.primary;
        
        protected override Bitmap Icon => Properties.Resources.ResourceImage26;
        public override Guid ComponentGuid => new Guid("6FB9D8B6-EFEB-4700-9DB9-22A06C34105F");

        #endregion
    }
}
