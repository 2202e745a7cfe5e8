/*
 * A Grasshopper component that reads a slope value, a list of network curves and an optional
 * circumstances provider, and outputs a network environment object built from them. The curves are
 * duplicated; a single input curve is passed through CurveTools.DiscretizeCurves, and the result
 * is duplicated again and converted to polylines. The slope must lie in -1 to 1, at least one
 * polyline must result, and the provider's month and hour must lie in 1 to 12 and 0 to 23. If any
 * check fails, an error is shown and nothing is output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using BellaNex.CustomObjectClasses;
using BellaNex.DefaultParameters;
using BellaNex.Templates;
using BellaNex.Utilities;
using Rhino.Geometry;

namespace BellaNex.Constructors.Network;

	public class ConstructNetworkEnvironment : Melvofen_ComponentTemplate
	{
		/// <summary>
		/// The four index fields are set when the parameters are registered, and SolveInstance uses
		/// them to read inputs and write the output.
		/// </summary>
		private int slope_Index;

		private int netzAusdehn_Index;

		private int milieuDefaults_Index;

		private int environmentIndex;

		public ConstructNetworkEnvironment()
			: base("Construct Network Environment", "Construct Network Environment", "Constructs a network environment.", "BellaNex", "Constructors")
		{
			Message = GetVersion();
			// Attaches the shared logger to this instance with logging and verbosity switched off;
			// the Log call in SolveInstance goes through this logger.
			Templates.Melvofen_ComponentTemplate.ComponentLogger._Component = this;
			Templates.Melvofen_ComponentTemplate.ComponentLogger.Enabled = false;
			Templates.Melvofen_ComponentTemplate.ComponentLogger.Verbose = false;
			_Units = GetUnits();
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			// The default of 0.0 means an unwired slope gives a flat environment; its range is
			// only checked later, in SolveInstance.
			slope_Index = pManager.AddNumberParameter("Terrain (optional)", "Terrain (optional)", "Defines the height differences throughout the environment via a slope value for possible discretized environment areas. 0 => flat environment, positive values up to 1 (100%) => upwards, negative values down to -1  (-100%) => downwards", GH_ParamAccess.item, 0.0);
			netzAusdehn_Index = pManager.AddCurveParameter("Network Geometry (List) (optional)", "Network Geometry (List) (optional)", "Specify network components as curves defining the network area. Usually, this network is overlayed to a target terrain model that prohibits pedestrians from prohibited areas.", GH_ParamAccess.list);
			milieuDefaults_Index = pManager.AddGenericParameter("Circumstances Provider (optional)", "Circumstances Provider (optional)", "Connect component \"Provide_NetworkCircumstances_Defaults\" to consider environmental factors like month and time of day", GH_ParamAccess.item);
			// When this input is unconnected, SolveInstance keeps the freshly constructed provider
			// it creates before reading it.
			pManager[milieuDefaults_Index].Optional = true;
			for (int i = 0; i < pManager.ParamCount; i++)
			{
				pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
			}
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			environmentIndex = pManager.AddGenericParameter("Network Environment", "Network Environment", "New network environment. Connect this component to a value list to set network inclination parameter.", GH_ParamAccess.item);
		}

		protected override void BeforeSolveInstance()
		{
			_Units = GetUnits();
			Message = GetVersion();
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			double inclination = 0.0;
			// If no slope can be read, the solve ends here with no output and no message.
			bool flag = DA.GetData<double>(slope_Index, ref inclination);
			if (!flag)
			{
				return;
			}
			List<Curve> list = new List<Curve>();
			// A missing curve list likewise ends the solve silently, before any validation message
			// can be shown.
			if (!DA.GetDataList(netzAusdehn_Index, list))
			{
				return;
			}
			Melvofen_Network_MilieuDefaults conditionsProvider = new Melvofen_Network_MilieuDefaults();
			// The return value is ignored, so without a connection the default instance above is
			// used, and its month and hour must still pass the checks below.
			DA.GetData(milieuDefaults_Index, ref conditionsProvider);
			List<Curve> list3 = CurveTools.DuplicateCurves(list);
			List<Curve> list2;
			// Only a lone curve is discretized; two or more curves are copied through unchanged.
			// The warning appears only when discretization yields at least one piece.
			if (list3.Count == 1)
			{
				list2 = CurveTools.DiscretizeCurves(list3, out List<Curve> discretizedCurves);
				if (discretizedCurves.Count > 0)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "ENVIRONMENT: The input curve was automatically discretized into lines.");
					Logger obj = Templates.Melvofen_ComponentTemplate.ComponentLogger;
					int count = discretizedCurves.Count;
					obj.Log("Amount of input curves: " + count, "INFO");
				}
			}
			else
			{
				list2 = new List<Curve>(list3);
			}
			List<Curve> list4 = CurveTools.DuplicateCurves(list2);
			List<Curve> networkCurves = CurveTools.PolylinizeCurves(list4);
			// Validation runs only after all the curve processing. For example, 1.5 is rejected,
			// while -1.0 and 1.0 are accepted.
			if (inclination < -1.0 || inclination > 1.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The network inclination must be between -1.0 and 1.0!");
				return;
			}
			if (networkCurves.Count == 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid network input geometry!");
				return;
			}
			// For example, month 0 or 13 is rejected; for the hour, 0 and 23 pass but 24 does not.
			if (conditionsProvider._Month < 1 || conditionsProvider._Month > 12)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The month must be between 1 and 12!");
				return;
			}
			if (conditionsProvider._TimeOfDay < 0 || conditionsProvider._TimeOfDay > 23)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The time of day must be between 0 and 23!");
				return;
			}
			DA.SetData(environmentIndex, new Melvofen_Network_Environment(inclination, networkCurves, conditionsProvider));
		}

		protected override void AfterSolveInstance()
		{
			base.AfterSolveInstance();
		}

		public override IEnumerable<string> Keywords => new string[2] { "Network Environment", "NetworkEnvironment" };

		public override GH_Exposure Exposure => GH_Exposure.primary;

		protected override System.Drawing.Bitmap Icon => Properties.Resources.NetEnv;

		/// <summary>
		/// Grasshopper identifies the component in saved definitions by this GUID, so changing it
		/// breaks files that already use the component.
		/// </summary>
		public override Guid ComponentGuid => new Guid("cc162e36-8ff5-4c3d-9815-dfa5a41054df");
	}
