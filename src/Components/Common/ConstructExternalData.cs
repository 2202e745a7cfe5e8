/*
 * Grasshopper component that gathers a named set of 3D points with one time value per point, plus
 * a time range and a time step, and outputs them as a single Melvofen_ExternalData object.
 * RegisterInputParams and RegisterOutputParams store each parameter's position in the index
 * fields, and SolveInstance reads inputs through those fields. SolveInstance runs its checks in a
 * fixed order and stops at the first failure with an error message, so the object is built only
 * from inputs that passed every check. BeforeSolveInstance and AfterSolveInstance bracket each
 * solve with log entries and base-class preparation and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Properties;
using Rhino.Geometry;

namespace BellaNex.Components.Common
{
	public class ConstructExternalData
		: Melvofen_ComponentTemplate
	{
		/// <summary>
		/// Parameter positions filled during registration; SolveInstance depends on them matching
		/// the registered order.
		/// </summary>
		private int nameIndex;

		private int timesIndex;
		private int timeRangeIndex;

		private int timeResolutionIndex;

		private int pointsIndex;

		private int outputIndex;

		public ConstructExternalData()
			: base("Construct External Data", "Data", "Construct external spatio-temporal data.", "Melvofen", "Common")
		{
			InitializeComponentState(false, false);
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pointsIndex = pManager.AddPointParameter("Data Location Points", "Data Location Points", "Points representing external data locations in 3D space.", GH_ParamAccess.list);
			timesIndex = pManager.AddNumberParameter("Times", "Times", "Time values corresponding to the data points.", GH_ParamAccess.list);
			timeRangeIndex = pManager.AddIntervalParameter("Time Range", "Time Range", "Interval defining the minimum and maximum simulation time.", GH_ParamAccess.item);
			timeResolutionIndex = pManager.AddNumberParameter("Time Resolution", "Time Resolution", "The time step resolution for the simulation (SimulationTime, used to interpolate between data points with a min value of once per physics simulator tick.", GH_ParamAccess.item, 1.0);
			// Flattening merges every branch of a data tree into one list, so points and times
			// pair up by overall position rather than by branch.
			pManager[timesIndex].DataMapping = GH_DataMapping.Flatten;
			pManager[pointsIndex].DataMapping = GH_DataMapping.Flatten;
			// Because of the empty default, an unconnected Name does not make GetData fail, and
			// the text check below decides instead.
			nameIndex = pManager.AddTextParameter("Name", "Name", "Optional name for the dataset for identification.", GH_ParamAccess.item, "");
			// ParamCount covers every input registered above, so the faint wires apply to all of
			// them.
			for (int i = 0; i < pManager.ParamCount; i++)
			{
				pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
			}
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			outputIndex = pManager.AddGenericParameter("ED_Object", "ED_Object", "Constructed external data object containing spatio-temporal information.", GH_ParamAccess.item);
		}

		protected override void BeforeSolveInstance()
		{
			PrepareBeforeSolveInstance(false);
			MessageLog.Write("Preparing component before solving.", "BeforeSolveInstance");
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string name = "";
			List<Point3d> points = new List<Point3d>();
			List<double> times = new List<double>();
			Interval timeMinMax = default(Interval);
			// The -1 starting value is replaced by the input, which defaults to 1.0 when not
			// connected.
			double timeStep = -1.0;
			MessageLog.Write("Construct External Node Data Component (Internal)", "SolveInstance");
			MessageLog.Write("Reading component inputs.", "SolveInstance");
			// A failed read returns quietly with no output; Grasshopper reports missing inputs on
			// its own.
			if (!DA.GetData(nameIndex, ref name))
			{
				return;
			}
			if (!DA.GetDataList(pointsIndex, points))
			{
				return;
			}
			if (!DA.GetDataList(timesIndex, times))
			{
				return;
			}
			if (!DA.GetData(timeRangeIndex, ref timeMinMax))
			{
				return;
			}
			if (!DA.GetData(timeResolutionIndex, ref timeStep))
			{
				return;
			}
			MessageLog.Write("Component inputs read.", "SolveInstance");
			if (!ValueChecks.HasText(name))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input string 'name' is not provided. Component will not solve.");
				return;
			}
			if (!ValueChecks.HasItems(points))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "External Location (P) points are not provided. Component will not solve.");
				return;
			}
			if (!ValueChecks.HasItems(times))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "External Time (t) values are not provided. Component will not solve.");
				return;
			}
			// Points and times pair by index, so 3 points with 2 times is rejected rather than
			// leaving a point without a time.
			if (points.Count != times.Count)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mismatch in number of points and time values. Component will not solve.");
				return;
			}
			// Only a zero-length interval is refused; since T0 is only compared to T1 for
			// equality, a decreasing range such as 10 to 0 passes this check.
			if (!timeMinMax.IsValid || !ValueChecks.IsFinite(timeMinMax.T0) || !ValueChecks.IsFinite(timeMinMax.T1) || timeMinMax.T0 == timeMinMax.T1)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time interval timeMinMax is invalid (contains NaN or zero duration). Component will not solve.");
				return;
			}
			// A step of 0.5 passes, while 0 or a negative value would give a step that never
			// advances, so both are rejected.
			if (!ValueChecks.IsFinite(timeStep) || timeStep <= 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time resolution timeStep is not a valid number or is not greater than zero. Component will not solve.");
				return;
			}
			// The loop stops at the first invalid point, so only one error is reported even when
			// several points are bad.
			foreach (Point3d point in points)
			{
				if (!ValueChecks.IsValidPoint(point))
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "External location (P) points contain an invalid point.");
					return;
				}
			}
			foreach (double time in times)
			{
				if (!ValueChecks.IsFinite(time))
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "External time (t) values contain an invalid number.");
					return;
				}
			}
			MessageLog.Write("Component inputs validated.", "SolveInstance");
			// Reached only after every check above has passed, so the constructor gets
			// equal-length lists of points and finite times.
			Melvofen_ExternalData externalData = new Melvofen_ExternalData(name, points, times, timeMinMax, timeStep);
			MessageLog.Write("External data object constructed.", "SolveInstance");
			DA.SetData(outputIndex, externalData);
			MessageLog.Write("Component output set.", "SolveInstance");
		}

		protected override void AfterSolveInstance()
		{
			MessageLog.Write("Component solve finished.", "AfterSolveInstance");
			base.AfterSolveInstance();
		}

		public override IEnumerable<string> Keywords
		{
			get
			{
				// Extra search terms that let users find the component by words not in its name.
				string[] keywords = new string[5];
				keywords[0] = "External Data";
				keywords[1] = "Location Data";
				keywords[2] = "Measurements";
				keywords[3] = "Scalar";
				keywords[4] = "Gradient";
				return keywords;
			}
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;

		protected override Bitmap Icon => Resources.ResourceImage56;

		/// <summary>
		/// The GUID has to stay fixed so that saved definitions still find this component when they
		/// are loaded again.
		/// </summary>
		public override Guid ComponentGuid => new Guid("a4b5c6d7-e8f9-0a1b-2c3d-4e5f6a7b8c9d");
	}
}
