/*
 * A Grasshopper component that reads a program name, an executable range, a location and optional
 * attributes, checks them, and outputs a Melvofen_CA_Program built from them. The constructor
 * points the static shared logger of the base template at this component and clears its warning
 * and error flags. BeforeSolveInstance then refreshes the displayed message and status text.
 * SolveInstance reads the inputs in order and stops at the first missing required input or failed
 * check, so no output is set in that case. Each stage records its progress through the same shared
 * logger.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Templates;

namespace BellaNex.Archive.v1._1._0.Constructors.CA
{
    /// <summary>
    /// With the hidden exposure further down, this keeps the component out of the toolbar while
    /// leaving the class usable.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Program component instead.")]
    public class ConstructCAProgram : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// These hold the indices returned when the parameters are registered, and SolveInstance
        /// reads and writes data through them, so registration must run first.
        /// </summary>
        private int _id_ProgramName;
        private int _id_ProgramDuration;
        private int _id_Agents;
        private int _id_Attributes;
        private int _id_Program;

        public ConstructCAProgram()
          : base("Construct CA Program", "Program",
            "Constructs a crowd-analysis program.",
            "KPS", "CA")
        {
            // SharedLogger is reached through the type, so this assignment replaces whatever
            // component it pointed at before; the most recently constructed component owns it.
            Melvofen_ComponentTemplate.SharedLogger._Component = this;
            Melvofen_ComponentTemplate.SharedLogger.HasWarnings = false;
            Melvofen_ComponentTemplate.SharedLogger.HasErrors = false;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            _id_ProgramName = pManager.AddTextParameter("Name", "Name", "The name of this CA program.", GH_ParamAccess.item, "");
            // The default range of 1 to 100 lies inside the 1 to 171 bounds that SolveInstance
            // enforces.
            _id_ProgramDuration = pManager.AddIntervalParameter("Executable Range", "Executable Range", "The total runtime of the program. Range that is not within the specified range will be skipped.", GH_ParamAccess.item, new Interval(1, 100));

            _id_Agents = pManager.AddGenericParameter("Location", "Location", "The location of this CA program: a point, curve or brep.", GH_ParamAccess.item);

            _id_Attributes = pManager.AddGenericParameter("Attributes", "Attributes", "Attributes file for the admission of agents at certain timestamps. These attributes have a greater priority than the weigthings file.", GH_ParamAccess.item);
            // Because this input is optional, a missing value leaves the default-constructed
            // attributes from SolveInstance in place.
            pManager[_id_Attributes].Optional = true;

            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _id_Program = pManager.AddGenericParameter("CA Program", "CA Program", "The constructed genstar program.", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            // This runs before every solve, so the message and status text always reflect the
            // current version and units.
            Melvofen_ComponentTemplate.SharedLogger.Load("Grid Base Units", "Convert to 'meters'");

            Message = GetVersion();
            statusText = GetUnits();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Melvofen_ComponentTemplate.SharedLogger.Load("Solving started", "SolveInstance");
            Melvofen_ComponentTemplate.SharedLogger.Load("Reading inputs", "SolveInstance");

            string _programName = "";
            Interval _programDuration = default(Interval);
            IGH_Goo _agents = null;
            // This is created up front so the program always receives an attributes object, since
            // the return value of the optional read is ignored.
            Melvofen_CA_AttributesDefaults _cA_AttributesDefaults = new Melvofen_CA_AttributesDefaults();

            // Each required read that returns false ends the solve quietly, with no warning and no
            // output.
            var _did_ProgramName = DA.GetData(_id_ProgramName, ref _programName);
            if (!_did_ProgramName) return;

            var _did_ProgramDuration = DA.GetData(_id_ProgramDuration, ref _programDuration);
            if (!_did_ProgramDuration) return;

            var _did_Agents = DA.GetData(_id_Agents, ref _agents);
            if (!_did_Agents) return;

            DA.GetData(_id_Attributes, ref _cA_AttributesDefaults);

            Melvofen_ComponentTemplate.SharedLogger.Load("Validating inputs", "SolveInstance");

            // The name input defaults to an empty string, so a read can succeed with no real name;
            // this check catches that case.
            if (_programName.Length <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please assign a name to your program.");
                return;
            }

            // For example, a range of 0 to 50 or 5 to 200 is rejected here, while 1 to 171 passes.
            if (_programDuration.Min < 1 || _programDuration.Max > 171)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please assign a range between 1 and 171. There is no reason to run past that timestamp.");
                return;
            }

            if (_programDuration.Min > _programDuration.Max)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please assign increasing ranges.");
                return;
            }

            // This rejects a location that is null or that reports itself as invalid before it
            // reaches the program constructor.
            if (_agents == null || !_agents.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please provide the location of your program as a point, curve or brep.");
                return;
            }

            Melvofen_ComponentTemplate.SharedLogger.Load("Inputs validated", "SolveInstance");

            var _program = new Melvofen_CA_Program(
                _programName,
                _programDuration,
                _agents,
                _cA_AttributesDefaults);

            // The output is set only after every check above has passed.
            DA.SetData(_id_Program, _program);

            Melvofen_ComponentTemplate.SharedLogger.Load("Program constructed", "SolveInstance");
            Melvofen_ComponentTemplate.SharedLogger.Load("Output set", "SolveInstance");
        }

        protected override void AfterSolveInstance()
        {
            // The base work runs first, and the finish is logged only after it.
            base.AfterSolveInstance();

            Melvofen_ComponentTemplate.SharedLogger.Load("Solving finished", "AfterSolveInstance");
        }

        public override IEnumerable<string> Keywords => new[] { "Construct", "CA Program" };

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override Bitmap Icon => Properties.Resources.ResourceImage13;

        /// <summary>
        /// This identifier must stay fixed so that saved definitions can still locate the
        /// component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2be63d9b-55ff-4fcf-a2ef-43369cd93529");
    }
}
