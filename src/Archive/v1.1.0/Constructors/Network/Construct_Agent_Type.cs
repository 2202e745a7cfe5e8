/*
 * A deprecated Grasshopper component that declares eight inputs and one output, storing each
 * parameter's index as it is registered. The constructor and BeforeSolveInstance both refresh
 * Message and statusText from GetVersion and GetUnits. The constructor also points
 * SharedLogger._Component at this instance. Around every solution, SharedLogger.a is called before
 * and after the solve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Properties;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.Constructors.Network
{
	/// <summary>
	/// The Obsolete attribute makes the compiler warn wherever this class is referenced; the hidden
	/// exposure below keeps it off the toolbar.
	/// </summary>
	[Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Agent Type component instead.")]
	public class ConstructNetworkAgentType : Melvofen_ComponentTemplate
	{
		/// <summary>
		/// These index fields are filled only during parameter registration, so they are zero until
		/// RegisterInputParams or RegisterOutputParams has run.
		/// </summary>
		private int extensionSpeedScalingParameterIndex;
		private int intervalInputParamIndex;
		private int maxVelocityParameterIndex;
		private int agentTypeParameterIndex;
		private int returnAgentTypeParameterIndex;
		private int seedParameterIndex;
		private int nodeInfoParameterIndex;
		private int secondNodeInfoParameterIndex;
		private int outputParameterIndex;

		/// <summary>
		/// SharedLogger._Component is set through the type name, so the most recently constructed
		/// instance overwrites any earlier one.
		/// </summary>
		public ConstructNetworkAgentType()
			: base(
				StringLookup.j("", 59333),
				StringLookup.j("", 61861),
				StringLookup.j("", 58351),
				StringLookup.j("", 62665),
				StringLookup.j("", 57845)
			)
		{
			this.Message = this.GetVersion();
			SharedLogger._Component = this;
			this.statusText = this.GetUnits();
			SharedLogger.adf = false;
			SharedLogger.adg = false;
		}
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			extensionSpeedScalingParameterIndex = pManager.AddTextParameter(StringLookup.j("", 59212), StringLookup.j("", 59212), StringLookup.j("", 62830), GH_ParamAccess.item, StringLookup.j("", 62751));
			// Both interval ends come from ConstantSource rather than literals.
			this.intervalInputParamIndex = pManager.AddIntervalParameter(StringLookup.j("", 57631), StringLookup.j("", 57631), StringLookup.j("", 58754), GH_ParamAccess.item, new Interval(ConstantSource.d(18), ConstantSource.d(59)));
			maxVelocityParameterIndex = pManager.AddIntegerParameter(StringLookup.j("", 63520), StringLookup.j("", 63520), StringLookup.j("", 62991), GH_ParamAccess.item, 85);
			agentTypeParameterIndex = pManager.AddGenericParameter(StringLookup.j("", 63247), StringLookup.j("", 63247), StringLookup.j("", 58104), GH_ParamAccess.list);
			returnAgentTypeParameterIndex = pManager.AddGenericParameter(StringLookup.j("", 63291), StringLookup.j("", 63291), StringLookup.j("", 63652), GH_ParamAccess.list);
			seedParameterIndex = pManager.AddIntegerParameter(StringLookup.j("", 57994), StringLookup.j("", 57994), StringLookup.j("", 63217), GH_ParamAccess.item, 1);
			nodeInfoParameterIndex = pManager.AddGenericParameter(StringLookup.j("", 58090), StringLookup.j("", 58090), StringLookup.j("", 57443), GH_ParamAccess.item);
			secondNodeInfoParameterIndex = pManager.AddGenericParameter(StringLookup.j("", 62273), StringLookup.j("", 62273), StringLookup.j("", 57443), GH_ParamAccess.item);
			// Only the two node-info inputs are optional. The two list inputs have no default, so
			// the solve waits until they receive data.
			pManager[nodeInfoParameterIndex].Optional = true;
			pManager[secondNodeInfoParameterIndex].Optional = true;
			this.statusText = this.GetUnits();
			// ParamCount here is eight, so every input registered above gets a faint wire.
			for (int num = 0; num < pManager.ParamCount; num++)
			{
				pManager[num].WireDisplay = GH_ParamWireDisplay.faint;
			}
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			outputParameterIndex = pManager.AddGenericParameter(StringLookup.j("", 61443), StringLookup.j("", 61443), StringLookup.j("", 57743), GH_ParamAccess.item);
		}
		/// <summary>
		/// This runs once per solution before any SolveInstance iteration, so version or unit
		/// changes show without rebuilding the component.
		/// </summary>
		protected override void BeforeSolveInstance()
		{
			this.Message = this.GetVersion();
			this.statusText = this.GetUnits();
			SharedLogger.a(StringLookup.j("", 61441), StringLookup.j("", 60742));
		}
		protected override void AfterSolveInstance()
		{
			base.AfterSolveInstance();
			SharedLogger.a(StringLookup.j("", 59631), StringLookup.j("", 59774));
		}
		public override IEnumerable<string> Keywords => new string[4]
		{
			StringLookup.j("", 58407),
			StringLookup.j("", 59774),
			null,
			null
		};
		/// <summary>
		/// Hidden exposure removes the component from the toolbar while saved definitions that use
		/// it still load.
		/// </summary>
		public override GH_Exposure Exposure => GH_Exposure.hidden;
		protected override Bitmap Icon => Resources.ResourceImage22;
		/// <summary>
		/// The GUID must stay fixed, or saved definitions can no longer match this component.
		/// </summary>
		public override Guid ComponentGuid => new Guid(StringLookup.j("", 60813));
	}
}
