/*
 * Compiles agent types, programs and an environment into a network simulation object for
 * Grasshopper, with the path network and the generated agent instances as further outputs.
 * SolveInstance reads the inputs, validates them and stops at the first failed check, then runs a
 * fixed sequence: clone the inputs, sample program sociability, build and weight the path network,
 * generate agents, shuffle them per point, and build the simulation. The field
 * _generateOutputsThumbnail is shared by these stages as a cancellation flag: BeforeSolveInstance
 * clears it, CheckCancellation and the agent generator set it, and FormatStopMessage and
 * AfterSolveInstance read it. Each stage runs inside a _loggingManager scope, and a report is
 * written to the message log only once the generate toggle has been passed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Common;
using BellaNex.Domain.Network;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Serialization;
using BellaNex.Properties;
using Rhino.Geometry;
namespace BellaNex.Components.Network
{
    public partial class CompileNetworkSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Holds the index of the boolean "Generate Network Simulation" input, despite the name; it
        /// is set in RegisterInputParams and read first in SolveInstance.
        /// </summary>
        private int _generateNetworkSimulationOutputIndex;
        private int _agentTypesInputIndex;
        private int _programsInputIndex;
        private int _environmentInputIndex;
        private int _seedInputIndex;
        private int _optionalDefaultsInputIndex;

        /// <summary>
        /// Output indices are assigned in RegisterOutputParams and used only in the SetOutputs
        /// scope, so every early return in SolveInstance leaves all outputs unset.
        /// </summary>
        private int _generateFabricsOutputIndex;
        private int _generateSummaryOutputIndex;
        private int _generatePathsOutputIndex;

        /// <summary>
        /// Serves as the cancellation flag for one solve: it is cleared in BeforeSolveInstance and
        /// set when the escape listener fires or agent generation comes back flagged.
        /// </summary>
        private bool _generateOutputsThumbnail;
        /// <summary>
        /// Collects named timing or logging scopes for each solve; it is reset at the start of
        /// SolveInstance and reported in its finally block.
        /// </summary>
        private SimulationController _loggingManager = new SimulationController();

        public CompileNetworkSimulation() : base(
            "Network Simulation",
            "Network Simulation",
            "Compile the agent typologies and a path network into a network simulation based on attraction matrices that can be used for a cumulative analysis. A network simulation models agent behaviour, navigation, and activity participation across a network.",
            "Melvofen",
            "Pedestrian Simulation")
        {
            // Logging from the controller starts disabled; only the scopes, status and report
            // calls below use it.
            InitializeComponentState(false, false);
            _loggingManager.IsEnabled = false;
        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes so the component is drawn by
            // NetworkComponentAttributes2.
            m_attributes = new NetworkComponentAttributes2(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            _generateNetworkSimulationOutputIndex = pManager.AddBooleanParameter("Generate Network Simulation", "Generate Network Simulation", "This boolean serves as the display mode of the component. When attraction maps are being generated, you might want to run this component without previewing the agents, which would in all likelihood need more additional computational demand to display them. Set this to true when you are ready to preview the final product.", GH_ParamAccess.item, false);
            _agentTypesInputIndex = pManager.AddGenericParameter("Agent Types", "Agent Types", "Input the agent types that are specified according to their sociability. These agent types behaviours will update the spatial preferences of the network and have specific sociability values.", GH_ParamAccess.list);
            _programsInputIndex = pManager.AddGenericParameter("Programs", "Programs", "Input the programs that are present as agent sociability sources in this environment. These programs will update their surrounding Sociability, which in turn influences agents choices in the Simulation.", GH_ParamAccess.list);
            _environmentInputIndex = pManager.AddGenericParameter("Environment", "Environment", "Input the Environment of the simulation. The Environment includes inpuuuts such as meteorological inputs via external temperature and other supported data.", GH_ParamAccess.item);
            _seedInputIndex = pManager.AddIntegerParameter("Seed", "Seed", "The seed to be used by the simulation to select various sections of the simulation probablistically.", GH_ParamAccess.item, 0);
            _optionalDefaultsInputIndex = pManager.AddGenericParameter("Optional Defaults", "Optional Defaults", "Optional Defaults connected will override the preset values that are currently attribute to the simulation. Only connect if you want to adjust default parameters.", GH_ParamAccess.item);

            // The defaults input is the only optional one, matching SolveInstance, which ignores
            // the return value of its GetData call.
            pManager[(_optionalDefaultsInputIndex)].Optional = (true);

            // Flatten turns any incoming tree into a single list, so agent types and programs from
            // several branches are compiled together in one solve.
            pManager[_agentTypesInputIndex].DataMapping = (GH_DataMapping.Flatten);
            pManager[_programsInputIndex].DataMapping = (GH_DataMapping.Flatten);
            pManager[_environmentInputIndex].DataMapping = (GH_DataMapping.Flatten);

            // At this point ParamCount equals the six inputs registered above, so every input wire
            // is drawn faint.
            for (int i = 0; i < pManager.ParamCount; i++) pManager[i].WireDisplay = (GH_ParamWireDisplay.faint);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The summary output is registered as a list and receives the generated agent instance
            // list, not text lines.
            _generateSummaryOutputIndex = pManager.AddGenericParameter("Simulation Summary", "Simulation Summary", "This is a text summary of the environment for which the simulation has been generated.", GH_ParamAccess.list);
            _generateFabricsOutputIndex = pManager.AddGenericParameter("Network Simulation", "Network Simulation", "This is the generated Network Simulation. A network simulation is a model of the agents behaviour based on attraction matrices, used for spatial and cumulative analysis.", GH_ParamAccess.item);
            _generatePathsOutputIndex = pManager.AddGenericParameter("Paths", "Paths", "This is the path network used in the simulation. The path network is a structure that defines the navigable spatial environment, which is used by the agents in the simulation.", GH_ParamAccess.item);
        }


        protected override void BeforeSolveInstance()
        {
            MessageLog.Write("Solving simulation adapter...", nameof(BeforeSolveInstance));

            // Clearing the flag here means a cancellation from an earlier solve does not carry
            // into the warning in AfterSolveInstance or into FormatStopMessage.
            _generateOutputsThumbnail = false;

            PrepareBeforeSolveInstance(true);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Gates the finally block: it becomes true only after validation and the generate
            // toggle pass, so failed checks and a false toggle produce no report.
            bool generateNetworkSimulation = false;
            string runtimeMessage = "Simulation generation failed...";
            bool generateNetworkSimulationOut = false;

            List<Melvofen_Network_AgentType> agentTypesInput = new List<Melvofen_Network_AgentType>();
            List<Melvofen_Network_Program> programsInput = new List<Melvofen_Network_Program>();
            Melvofen_Network_Environment environmentInput = new Melvofen_Network_Environment();
            int seed = 0;

            // This instance is built from ModelUnits and stays in use when the optional defaults
            // input is not connected.
            Melvofen_Network_SimulationDefaults optionalDefaults = new Melvofen_Network_SimulationDefaults(ModelUnits);

            MessageLog.Write("Compile Network Simulation started.", nameof(SolveInstance));
            // Reset here so that scopes from the previous solve do not appear in this solve's
            // report.
            _loggingManager.Reset();

            // Filled during validation with one position per agent type, in the same order as
            // agentTypesInput, and later handed to GenerateNetworkPopulation alongside the cloned
            // typologies.
            List<Position2D> agentPositions = new List<Position2D>();

            try
            {
                MessageLog.Write("Essential Simulation Components Retrieved", nameof(SolveInstance));
                using (_loggingManager.Scope("RetrieveInputs"))
                {
                    // Each required input returns silently when missing, without a runtime
                    // message; the finally block still runs but reports nothing because the gate
                    // is still false.
                    if (!DA.GetData(_generateNetworkSimulationOutputIndex, ref generateNetworkSimulationOut)) return;
                    if (!DA.GetDataList(_agentTypesInputIndex, agentTypesInput)) return;
                    if (!DA.GetDataList(_programsInputIndex, programsInput)) return;
                    if (!DA.GetData(_environmentInputIndex, ref environmentInput)) return;
                    if (!DA.GetData(_seedInputIndex, ref seed)) return;
                    DA.GetData(_optionalDefaultsInputIndex, ref optionalDefaults);
                }


                // VALIDITY CHECKS
                MessageLog.Write("Validity checks for inputs", nameof(SolveInstance));
                using (_loggingManager.Scope("ValidityChecks"))
                {
                    // The defaults are checked first because the range checks further down read
                    // their fields.
                    if (!ValueChecks.IsNotNull(optionalDefaults)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Optional Defaults input is invalid. Please provide valid defaults or leave the input empty."); return; }
                    if (!ValueChecks.HasItems(agentTypesInput)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Agent Types input is null. Please provide at least one agent typology."); return; }
                    if (!ValueChecks.ContainsNonNull(agentTypesInput)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Agent Types input contains no valid agent typology."); return; }

                    // Every agent type's rulesets must convert to a position. The first failure
                    // names that type and ends the solve, so the list built here is complete and
                    // index-aligned whenever the solve continues.
                    for (int i = 0; i < agentTypesInput.Count; i++)
                    {
                        var agentType = agentTypesInput[i];
                        if (!ResponseCalculator.TryBuildPosition(agentType._Rulesets, out Position2D position, out string reason))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Agent type '" + agentType._Name + "' has invalid rulesets: " + reason);
                            return;
                        }
                        agentPositions.Add(position);
                    }

                    if (!ValueChecks.HasItems(programsInput)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Programs input is null. Please provide at least one program."); return; }
                    if (!ValueChecks.ContainsNonNull(programsInput)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Programs input contains no valid program."); return; }
                    if (!ValueChecks.IsNotNull(environmentInput)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Environment input is null. Please provide a valid environment."); return; }
                    if (!ValueChecks.IsPositive(seed)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Seed is not set. Please provide a valid seed number."); return; }
                    // Each influence and tolerance value must lie in the closed range 0 to 1; the
                    // first value outside it stops the solve with its own warning.
                    if (!ValueChecks.IsInDoubleRange(optionalDefaults._AgeInfluence, 0.0, 1.0)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Age and/or distance influence values are now within 0 and 1."); return; }
                    if (!ValueChecks.IsInDoubleRange(optionalDefaults._SociabilityTolerance, 0.0, 1.0)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sociability tolerance is now within 0 and 1."); return; }
                    if (!ValueChecks.IsInDoubleRange(optionalDefaults._ProgramSociabilityInfluence, 0.0, 1.0)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Program sociability influence is now within 0 and 1."); return; }
                    if (!ValueChecks.IsInDoubleRange(optionalDefaults._ExternalDataInfluence, 0.0, 1.0)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Interactions is now within 0 and 1."); return; }
                    if (!ValueChecks.IsInDoubleRange(optionalDefaults._TimeMonthInfluence, 0.0, 1.0)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Time increment influence is now within 0 and 1."); return; }
                    if (!ValueChecks.IsBelowThreshold(optionalDefaults._InteractionTime.Min) || !ValueChecks.IsBelowThreshold(optionalDefaults._InteractionTime.Max)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Interaction time range is now valid."); return; }
                    // After both interaction time bounds pass the threshold check, the interval
                    // itself must also pass the ordering check.
                    if (!ValueChecks.IsOrdered(optionalDefaults._InteractionTime)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Range of influence in interactions is now a non-empty interval."); return; }
                    if (!ValueChecks.IsBelowThreshold(optionalDefaults.DistanceRange.Min)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Minimum distance is now 0.0."); return; }
                    if (!ValueChecks.IsOrdered(optionalDefaults.DistanceRange)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Distance range of influence is now a non-empty interval..."); return; }

                    // Gate programs must also pass the check on their new-agent delay time, while
                    // every program must pass the check on its sociability radius.
                    foreach (var program in programsInput)
                    {
                        if (program.IsGate && !ValueChecks.IsPositive(program._AttributesDefaults._NewAgentsDelayTime)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Program delay time is now non-zero."); return; }
                        if (!ValueChecks.IsAboveThreshold(program._AttributesDefaults._ProgramSociabilityRadius)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Program sociability radius is now greater than zero."); return; }
                    }
                }

                // The toggle is checked only after all validation, so with the toggle off the
                // component still reports invalid inputs before this warning.
                if (!generateNetworkSimulationOut) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "'Generate Simulation' is set to false. Please adjust the input to generate simulation output."); return; }

                generateNetworkSimulation = true;
                // From here on the finally block reports. Each stop below overwrites this message
                // through FormatStopMessage, and full success replaces it at the end.
                runtimeMessage = "Simulation Successfully Generated";

                List<Melvofen_Network_AgentType> updatedTypologies;
                List<Melvofen_Network_Program> updatedPrograms;
                Melvofen_Network_Environment updatedEnvironment;

                // Later stages write into programs and the environment (sociability, the Programs
                // list, the noise level). They therefore work on the results of Clone and
                // Duplicate, not on the instances received from the inputs.
                using (_loggingManager.Scope(nameof(UpdateValues)))
                    UpdateValues(agentTypesInput, programsInput, environmentInput, out updatedTypologies, out updatedPrograms, out updatedEnvironment);

                using (_loggingManager.Scope("SetThreadsAndStatistics"))
                {
                    if (!ApplyThreadsStatistics(updatedPrograms, updatedEnvironment, seed))
                    {
                        runtimeMessage = FormatStopMessage("SetThreadsAndStatistics");
                        return;
                    }
                }

                // On failure only the summary is shown, each line tagged "(processing stopped)".
                // On success the summary has already been posted inside the method, and only the
                // non-fatal errors are posted here, as warnings.
                if (!ProcessNetworkInputs(updatedEnvironment, updatedPrograms, optionalDefaults, out Melvofen_PathNetwork pathNetwork, out List<string> gatheredSummary, out List<string> encounteredErrors))
                {
                    runtimeMessage = FormatStopMessage("ProcessNetworkInputs");
                    foreach (var summaryOperation in gatheredSummary) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Path network: " + summaryOperation + " (processing stopped)");
                    return;
                }

                foreach (var error in encounteredErrors) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, error);

                List<string> generatedAgentsSummary;
                List<Melvofen_Network_AgentInstance> simulationAgents;
                List<string> errors;
                Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> preSimulationAgents;

                // Receives the cloned typologies with positions built from the original types.
                // Both lists follow the input order, so index i refers to the same agent type in
                // each.
                if (!GenerateNetworkPopulation(updatedTypologies, agentPositions, pathNetwork, seed, out preSimulationAgents, out simulationAgents, out errors, out generatedAgentsSummary))
                {
                    runtimeMessage = FormatStopMessage("GenerateNetworkPopulation");
                    return;
                }

                // Generation labels are shown as remarks, while the per-type summary lines go only
                // to the message log.
                foreach (var error in errors) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, error);
                foreach (var generatedAgentSummary in generatedAgentsSummary) MessageLog.Write(generatedAgentSummary, nameof(SolveInstance));

                // Runs after generation because it reorders the per-point agent lists that are
                // passed into the simulation below.
                if (!FinalPreSimulationChecks(preSimulationAgents, seed))
                {
                    runtimeMessage = FormatStopMessage("FinalPreSimulationChecks");
                    return;
                }

                MessageLog.Write("Generating final network simulation object...", nameof(SolveInstance));
                Melvofen_Network_Simulation finalNetworkSimulation;
                using (_loggingManager.Scope(nameof(Melvofen_Network_Simulation)))
                {
                    // The simulation receives the same path network, per-point agent dictionary,
                    // cloned environment, cloned programs, seed and defaults used in the earlier
                    // stages.
                    finalNetworkSimulation = new Melvofen_Network_Simulation(
                        pathNetwork,
                        preSimulationAgents,
                        updatedEnvironment,
                        updatedPrograms,
                        seed,
                        optionalDefaults
                    );
                }

                MessageLog.Write("Final output generated...", nameof(SolveInstance));
                using (_loggingManager.Scope("SetOutputs"))
                {
                    DA.SetData(_generateFabricsOutputIndex, finalNetworkSimulation);
                    DA.SetDataList(_generateSummaryOutputIndex, simulationAgents);
                    DA.SetData(_generatePathsOutputIndex, pathNetwork);
                }

                runtimeMessage = "Network Simulation Generation Completed.";
            }
            finally
            {
                // The finally block runs on every return inside the try, including the stage
                // stops, so the status set here is the last runtimeMessage assigned before
                // leaving.
                if (generateNetworkSimulation)
                {
                    _loggingManager.SetStatus(runtimeMessage);
                    var report = _loggingManager.BuildReport();
                    if (!string.IsNullOrEmpty(report))
                        MessageLog.Write("Simulation report:\n" + report, nameof(SolveInstance));
                }
            }
        }


        protected override void AfterSolveInstance()
        {
            MessageLog.Write("Solving simulation network...", nameof(AfterSolveInstance));

            // The flag can only be true here if a stage saw a cancellation during this solve,
            // because BeforeSolveInstance cleared it.
            if (_generateOutputsThumbnail)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Simulation was cancelled. Outputs may be incomplete.");

            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords
        {
            get
            {
                string[] keywords = new string[] { "simulation", "network" };
                return keywords;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.ResourceImage24;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies the component by this GUID in saved definitions, so
                // changing it breaks existing files that use the component.
                return new Guid("d8f8b6b1-3f9b-4b2d-8f6b-3f2b9b6b1d8f");
            }
        }


        /// <summary>
        /// Builds new lists of cloned agent types and cloned programs in input order, plus a
        /// duplicated environment. The callers rely on that order to keep agent types aligned with
        /// agentPositions.
        /// </summary>
        private void UpdateValues(List<Melvofen_Network_AgentType> agentTypes, List<Melvofen_Network_Program> eventsList, Melvofen_Network_Environment environment, out List<Melvofen_Network_AgentType> updatedAgentTypes, out List<Melvofen_Network_Program> updatedEventsList, out Melvofen_Network_Environment updatedEnvironment)
        {
            MessageLog.Write("Updating Values", nameof(UpdateValues));

            updatedAgentTypes = new List<Melvofen_Network_AgentType>();
            foreach (var agentType in agentTypes)
            {
                updatedAgentTypes.Add(agentType.Clone());
            }

            updatedEventsList = new List<Melvofen_Network_Program>();
            foreach (var executableEvent in eventsList)
            {
                updatedEventsList.Add(executableEvent.Clone());
            }

            updatedEnvironment = environment.Duplicate();
        }


        /// <summary>
        /// Gives each program a sociability sampled from its own range and attaches the program
        /// list and a seeded noise level to the environment. It returns false only when
        /// cancellation is detected, which is checked once before any program is changed.
        /// </summary>
        private bool ApplyThreadsStatistics(List<Melvofen_Network_Program> programs, Melvofen_Network_Environment updatedEnvironment, int seed)
        {
            MessageLog.Write("Assigning Threads and Statistics", nameof(ApplyThreadsStatistics));

            if (CheckCancellation())
                return false;

            for (int i = 0; i < programs.Count; i++)
            {
                var program = programs[i];
                // The sampling seed is offset per index: with seed 7, programs 0, 1 and 2 sample
                // with 7, 1007 and 2007. Results repeat for the same seed and order, but
                // reordering the programs changes which sample each one gets.
                double sociability = DataHandling.SampleInterval(program.SociabilityRange, seed + 1000 * i);
                program._Sociability = sociability;
            }

            // The environment now refers to the cloned, sampled programs, the same list that is
            // later passed to ProcessNetworkInputs and to the simulation.
            updatedEnvironment.Programs = programs;
            updatedEnvironment.SetNoiseLevel(seed);

            return true;
        }

        /// <summary>
        /// Builds the path network from the environment's curves: each curve is weighted by the programs near it,
        /// the external data reweights the segments, and the shortest path between each pair of programs is looked up.
        /// </summary>
        /// <param name="environment">The environment holding the network curves and external data</param>
        /// <param name="programs">The programs of the simulation</param>
        /// <param name="defaults">The simulation defaults (program and external data influence)</param>
        /// <param name="pathNetwork">The path network</param>
        /// <param name="summary">What was built</param>
        /// <param name="errors">Problems found on the way that do not stop the compilation</param>
        /// <returns>False when no path network can be built</returns>
        private bool ProcessNetworkInputs(Melvofen_Network_Environment environment, List<Melvofen_Network_Program> programs, Melvofen_Network_SimulationDefaults defaults, out Melvofen_PathNetwork pathNetwork, out List<string> summary, out List<string> errors)
        {
            MessageLog.Write("Building path network", nameof(ProcessNetworkInputs));

            pathNetwork = null;
            summary = new List<string>();
            errors = new List<string>();

            // A null curve list is treated as empty. The FilterValid result is then filtered again
            // on IsValid, so only curves passing both steps are used for the network.
            List<Curve> curves = GeometryHelpers.FilterValid(environment._InputNetworkCurves ?? new List<Curve>()).FindAll(curve => curve.IsValid);

            if (curves.Count == 0)
            {
                summary.Add("the environment holds no valid network curve");
                return false;
            }

            // Cancellation is checked only here, before weighting. Once weighting starts, the
            // building and path searches below run to the end.
            if (CheckCancellation())
            {
                summary.Add("cancelled before weighting the curves");
                return false;
            }

            List<double> curveWeights;
            using (_loggingManager.Scope("ComputeInfluenceValues"))
                curveWeights = GeometryHelpers.ComputeInfluenceValues(curves, programs, defaults._ProgramSociabilityInfluence);

            using (_loggingManager.Scope("BuildPathNetwork"))
            {
                // The external data check returns messages instead of stopping the build, so
                // problems in that data become warnings while the network is still used.
                pathNetwork = environment.BuildPathNetwork(curves, curveWeights);
                errors.AddRange(pathNetwork.ValidateExternalData(environment._ExternalData, defaults._ExternalDataInfluence));
            }

            summary.Add($"{pathNetwork._PathNetworkPoints.Count} nodes, {pathNetwork._PathNetworkCurves.Count} segments");

            // Every unordered pair of programs is searched once, with j starting after i, so 4
            // programs give 6 searches. A program's path to itself and the reverse direction are
            // never searched.
            for (int i = 0; i < programs.Count; i++)
            {
                for (int j = i + 1; j < programs.Count; j++)
                {
                    List<Point3d> path = pathNetwork.FindWeightedPath(programs[i]._Location, programs[j]._Location);

                    // An empty result means the two locations are not connected in the network;
                    // the pair is reported as an error and the remaining pairs are still searched.
                    if (path.Count == 0)
                    {
                        errors.Add($"No path between '{programs[i]._Name}' and '{programs[j]._Name}'.");
                        continue;
                    }

                    double length = new PolylineCurve(path).GetLength();

                    // The length is printed with up to two decimals, so 12.3456 prints as 12.35
                    // and 12 prints as 12. The points are joined with their default text form.
                    summary.Add($"shortest path '{programs[i]._Name}' -> '{programs[j]._Name}': {string.Join(" -> ", path)} (length {length:0.##})");
                }
            }

            // On success the summary is posted here as remarks; the caller shows it again only on
            // the failure path.
            foreach (var line in summary)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Path network: " + line);

            return true;
        }

        /// <summary>
        /// Runs the agent generator with the escape listener as its polling callback, then unpacks
        /// the returned buffer into the four outputs. When the buffer is flagged, it sets the
        /// cancellation flag and returns false with every output left null; the caller returns
        /// before reading them.
        /// </summary>
        private bool GenerateNetworkPopulation(List<Melvofen_Network_AgentType> typologies, IReadOnlyList<Position2D> agentPositions, Melvofen_PathNetwork pathNetwork, int seed, out Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> preSimulationAgents, out List<Melvofen_Network_AgentInstance> simulationAgents, out List<string> error, out List<string> steSummary)
        {
            MessageLog.Write("Generating pre-agent simulations", nameof(GenerateNetworkPopulation));

            preSimulationAgents = null;
            simulationAgents = null;
            error = null;
            steSummary = null;

            Melvofen_Network_AgentInstance.AgentBuffer generationResults;
            using (_loggingManager.Scope("GenerateNetworkAgents"))
            {
                generationResults = Melvofen_Network_AgentInstance.GenerateNetworkAgents(typologies, agentPositions, pathNetwork, seed, new Func<bool>(EscapeKeyListener));
            }

            if (generationResults.Flagged)
            {
                _generateOutputsThumbnail = true;
                return false;
            }

            // Labels become the error list, AgentsByPoint the per-point dictionary, Agents the
            // flat list and Tags the summary.
            error = generationResults.Labels;
            preSimulationAgents = generationResults.AgentsByPoint;
            simulationAgents = generationResults.Agents;
            steSummary = generationResults.Tags;

            return true;
        }


        /// <summary>
        /// Shuffles each point's agent list in place with a single Random seeded by the simulation
        /// seed. The result repeats for the same seed only if the dictionary enumerates its keys in
        /// the same order. Cancellation is checked before anything is changed.
        /// </summary>
        private bool FinalPreSimulationChecks(Dictionary<Point3d, List<Melvofen_Network_AgentInstance>> preSimulationAgents, int seed)
        {
            // The check runs before the log line, so a cancelled solve still writes the message
            // before returning false.
            bool cancelled = CheckCancellation();

            MessageLog.Write("Performing final pre-simulation checks...", nameof(FinalPreSimulationChecks));

            if (cancelled)
                return false;

            using (_loggingManager.Scope("ShufflePreSimulationAgents"))
            {
                Random random = new Random(seed);

                foreach (var point in preSimulationAgents.Keys)
                {
                    // Because one Random is shared across all keys, the order of one point's
                    // agents depends on how many draws the points enumerated before it used.
                    GeometryHelpers.Shuffle(preSimulationAgents[point], random);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true and sets the shared flag when the escape listener reports a key press.
        /// Because the flag stays set until the next BeforeSolveInstance, later stop messages in
        /// the same solve read "cancelled".
        /// </summary>
        private bool CheckCancellation()
        {
            if (!EscapeKeyListener())
                return false;

            _generateOutputsThumbnail = true;
            return true;
        }

        /// <summary>
        /// For example, after a cancellation during path building this gives "Simulation cancelled
        /// at stage: ProcessNetworkInputs", while a network with no valid curves gives "Simulation
        /// stopped at stage: ProcessNetworkInputs".
        /// </summary>
        private string FormatStopMessage(string stage)
        {
            return _generateOutputsThumbnail ? "Simulation cancelled at stage: " + stage : "Simulation stopped at stage: " + stage;
        }
    }
}
