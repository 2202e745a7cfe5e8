/*
 * Builds a runnable CA simulation inside Grasshopper from agent types, programs, an environment, a
 * seed and optional simulation defaults, and outputs it together with the re-meshed ground and the
 * spawned agents. SolveInstance reads and validates every input, stops until User Request is true,
 * and then runs a fixed chain of stages: clone the inputs, sample each program's sociability,
 * build the quad ground mesh and cell map, spawn agents and shuffle their groups, and finally
 * construct the simulation. Each stage returns false to end the chain early. The escape-key check
 * and agent spawning can set a per-solution skip flag, which BeforeSolveInstance clears and
 * AfterSolveInstance turns into a warning. The seed input feeds the sociability sampling, the
 * environment noise level, agent creation and the group shuffle.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using BellaNex;
using BellaNex.Properties;
using BellaNex.Domain.CA;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Serialization;
using BellaNex.Defaults.CA;
using BellaNex.Domain.Common;

namespace BellaNex.Components.CA
{
    /// <summary>
    /// Every solve compiles a new simulation from cloned inputs; the only state carried between
    /// solves is the timing tool and the skip flag.
    /// </summary>
    public class Melvofen_CompileCASimulation : Melvofen_ComponentTemplate
    {
        #region Supporting Parameters
        /// <summary>
        /// Input indices are returned by the param manager during RegisterInputParams, and
        /// SolveInstance reads each input through them, so they must be assigned before any solve.
        /// </summary>
        private int _InputParamIndex_UserRequest;
        private int _InputParamIndex_AgentTypes;
        private int _InputParamIndex_Programs;
        private int _InputParamIndex_Environment;
        /// <summary>
        /// This index belongs to the input registered as "Seed"; its integer is the seed handed to
        /// every seeded stage of compilation.
        /// </summary>
        private int _InputParamIndex_GridSize;
        private int _InputParamIndex_SimulationDefaults;

        /// <summary>
        /// Output indices are assigned in RegisterOutputParams; Ground Mesh is registered first, so
        /// it sits before Simulation and Agents on the component.
        /// </summary>
        private int _OutputParamIndex_Simulation;
        private int _OutputParamIndex_Agents;
        private int _OutputParamIndex_GroundMesh;

        // Timing instrumentation tool
        private SimulationController _timingTool = new SimulationController();

        // ------------------------------------------------------------
        // CONTROL GATE:
        // false = the last run went through
        // true  = the last run was cancelled or its agents could not be created
        // ------------------------------------------------------------
        private bool _skipRecomputeDueToOffGround = false;
        #endregion

        #region Constructor
        public Melvofen_CompileCASimulation()
          : base("Compile CA Simulation",
                 "Compile CA Simulation",
                 "Compiles a CA simulation from user input into a simulation that can be run",
                 BellaNexInfo.TabName,
                 BellaNexInfo.CA_SubcategoryName)
        {
            InitializeComponentState(false, false);
            // Timing is disabled here, yet SolveInstance still calls Start, StartScope and Stop on
            // it, and logs the summary only when GetSummary returns a non-empty string.
            _timingTool.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Uses NetworkComponentAttributes2 in place of the default component attributes.
        /// </summary>
        public override void CreateAttributes()
        { m_attributes = new NetworkComponentAttributes2(this); }

        #region IO
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The default of false means a freshly placed component validates its inputs but stops
            // before the compile stages, ending with the waiting warning.
            _InputParamIndex_UserRequest = pManager.AddBooleanParameter("User Request", "User Request", "Contains the request to compile the CA Simulation."
                                                                         + "\nIf the parameter is set to TRUE, then the dependencies and inputs to this component are evaluated."
                                                                         + "\nIf the other input parameters are set up correctly, then a new instance of the simulation will be compiled."
                                                                         + "\nTherefore, it is necessary to make sure this parameter is set to FALSE before making any modification."
                                                                         + "\nThe reason it defaults to FALSE rather than TRUE when initially placed onto Grasshopper, is because when saving the file a single time with the \"User Request\" parameter set to TRUE, it wouldn't save it as TRUE, but rather as FALSE (this issue will be looked into and hopefully rectified).", GH_ParamAccess.item, false);

            // Agent Types and Programs are list inputs whose data mapping is set to Flatten below,
            // so trees arriving on these wires are read as one flat list.
            _InputParamIndex_AgentTypes = pManager.AddGenericParameter("Agent Types", "Agent Types", "Agent Types to be simulated. \nThese are Defaults and Programs", GH_ParamAccess.list);
            _InputParamIndex_Programs = pManager.AddGenericParameter("Programs", "Programs", "Programs to be attributed. \nThese are made up of a point/polyline/polygon and an agent", GH_ParamAccess.list);
            // Environment is read as a single item; its data mapping is also set to Flatten
            // further down.
            _InputParamIndex_Environment = pManager.AddGenericParameter("Environment", "Environment", "Encoded information on the milieu and the ground surface that has Cells for evaluating walkability", GH_ParamAccess.item);
            // Default seed is 41; validation later rejects a value that fails the IsPositive
            // check, and the warning text treats zero as invalid too.
            _InputParamIndex_GridSize = pManager.AddIntegerParameter("Seed", "Seed", "Seed to use for generations. Used to make sure the simulation can be reproduced", GH_ParamAccess.item, 41);
            // When this optional input is missing or null, SolveInstance falls back to a new
            // defaults object built from ModelUnits.
            _InputParamIndex_SimulationDefaults = pManager.AddGenericParameter("Simulation Defaults", "Simulation Defaults", "Default parameters for the CA simulation. \nThis includes the distributions of influences", GH_ParamAccess.item);


            pManager[_InputParamIndex_SimulationDefaults].Optional = true;

            // Applies to every registered input, so all incoming wires are drawn faint.
            for (int i = 0; i < pManager.ParamCount; i++) { pManager[i].WireDisplay = GH_ParamWireDisplay.faint; }

            pManager[_InputParamIndex_AgentTypes].DataMapping = GH_DataMapping.Flatten;
            pManager[_InputParamIndex_Environment].DataMapping = GH_DataMapping.Flatten;
            pManager[_InputParamIndex_Programs].DataMapping = GH_DataMapping.Flatten;

        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The mesh is hidden from preview but is still set as an output on each successful
            // compile.
            _OutputParamIndex_GroundMesh = pManager.AddMeshParameter("Ground Mesh", "Ground Mesh", "The updated mesh of the ground that contains the new additional Ground Cells.\nOnly outputted if the Ground Cell range is greater than the existing Ground Cells", GH_ParamAccess.item);
            pManager.HideParameter(_OutputParamIndex_GroundMesh);

            _OutputParamIndex_Simulation = pManager.AddGenericParameter("Simulation", "Simulation", "The simulation information, containing Ground Mesh, Types, Programs, Agents etc.\nIt can be either turned or passed into a new simulation to run it.", GH_ParamAccess.item);
            // Receives the flat Members list of the agent-creation result, while the Simulation
            // holds the grouped instances.
            _OutputParamIndex_Agents = pManager.AddGenericParameter("Agents and Paths", "Agents", "The agents of the simulation.", GH_ParamAccess.list);
        }
        #endregion

        #region Main stuff
        /// <summary>
        /// Runs before the solves of a solution and clears the skip flag, so a cancellation or
        /// spawn failure from an earlier solution does not trigger the AfterSolveInstance warning
        /// again.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            Log.Write("Before Solve Instance");

            PrepareBeforeSolveInstance(cacheGrasshopperDocument: true);

            // RESET GATE
            _skipRecomputeDueToOffGround = false;
        }

        /// <summary>
        /// Returns at the first missing input or failed check with at most one warning, and only
        /// compiles when all checks pass and User Request is true; each compile stage that returns
        /// false ends the solve, leaving outputs unset.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // -------------------------
            // Output vars
            string messageString = "";
            // Becomes true only once the user request has passed, so the finally block stops the
            // timer and logs only for runs that reached compilation; earlier returns skip Stop and
            // the summary.
            bool success = false;
            // -------------------------
            // Input vars
            bool userRequest = false;
            List<Melvofen_CA_AgentType> agentTypes = new List<Melvofen_CA_AgentType>();
            List<Melvofen_CA_Program> programs = new List<Melvofen_CA_Program>();
            Melvofen_CA_Environment environment = new Melvofen_CA_Environment();
            int gridSizeInput = 0;
            // The optional defaults start as a fresh instance, and a null value read from the wire
            // is replaced right after reading, so the later range checks never see null.
            Melvofen_CA_SimulationDefaults simulationDefaultsInput = new Melvofen_CA_SimulationDefaults(ModelUnits);
            // -------------------------
            _timingTool.Start();
            // Holds one Position2D per agent type, appended in the same order as agentTypes;
            // AgentsMaintenance keeps the clones in that order too, so index i of rulesets and of
            // the cloned types refers to the same agent type when both reach SpawnAgents.
            List<Position2D> rulesets = new List<Position2D>();
            // The try/finally makes every exit after compilation begins, including a failed
            // stage's return, stop the timer with the current segment id.
            try
            {
                // INPUT & PARSING
                // ----------------------------------------------------------------------------------------------------
                Log.Write("INPUT");

                using (_timingTool.StartScope("stage.input.config"))
                {
                    // A failed read of any required input ends the solve without a message from
                    // this method; the optional defaults are read below without checking the
                    // result.
                    if (!DA.GetData(_InputParamIndex_UserRequest, ref userRequest)) return;
                    if (!DA.GetDataList(_InputParamIndex_AgentTypes, agentTypes)) return;
                    if (!DA.GetDataList(_InputParamIndex_Programs, programs)) return;
                    if (!DA.GetData(_InputParamIndex_Environment, ref environment)) return;
                    if (!DA.GetData(_InputParamIndex_GridSize, ref gridSizeInput)) return;

                    DA.GetData(_InputParamIndex_SimulationDefaults, ref simulationDefaultsInput);
                    // This is to avoid having to call the SimulationDefaults component each time the component should function on its own
                    simulationDefaultsInput = simulationDefaultsInput == null ? new Melvofen_CA_SimulationDefaults(ModelUnits) : simulationDefaultsInput;
                }

                Log.Write("INPUT VERIFICATION");

                // The checks run in a fixed order, and the first failing one adds a single warning
                // and returns, so only one problem is reported per solve even when several inputs
                // are wrong.
                using (_timingTool.StartScope("stage.input.verify.config"))
                {
                    #region Input Verification
                    
                    // -------- INPUT VERIFICATION --------
                    if (!ValueChecks.HasItems(agentTypes))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Agent Types\" has no data");
                        return;
                    }
                    else if (!ValueChecks.ContainsNonNull(agentTypes))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Agent Types\" has null or invalid data, try fixing this or maybe create a new agent type.");
                        return;
                    }
                    if (!ValueChecks.HasItems(programs))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Programs\" has no data");
                        return;
                    }
                    else if (!ValueChecks.ContainsNonNull(programs))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Programs\" has null or invalid data");
                        return;
                    }
                    if (!ValueChecks.IsNotNull(environment))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Environment\" has null or invalid data");
                        return;
                    }
                    // The ground mesh is checked separately from the environment itself because
                    // CompileEnvironment later remeshes environment._Ground.
                    if (!ValueChecks.IsNotNull(environment._Ground))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Environment.Ground\" has null or invalid data.\nEither the ground was removed, or the Environment was created while the Rhino file was still open.\nIn the latter case, try restarting Rhino and Grasshopper, and recompute.\nAlternatively, find out what other operations might have ultimately been involved in removing the \"Ground\" mesh.");
                        return;
                    }
                    if (!ValueChecks.IsNotNull(environment._MilieuDefaults))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Environment.MilieuDefaults\" has null or invalid data");
                        return;
                    }
                    // AgentCharacter is needed later by BuildCellMap in CompileEnvironment.
                    if (!ValueChecks.IsNotNull(environment._MilieuDefaults._AgentCharacter))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Environment.MilieuDefaults.AgentCharacter\" has null or invalid data");
                        return;
                    }
                    // Agent Checks
                    foreach (Melvofen_CA_AgentType agentType in agentTypes)
                    {
                        // Each agent type must pass the null checks on its sociability and
                        // behaviour defaults and the ContainsNonNull checks on its gates and
                        // targets; the gate and target warnings include the type's name to
                        // identify it.
                        if (!ValueChecks.IsNotNull(agentType._SociabilityDefaults))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"AgentTypes.SociabilityDefaults\" has null or invalid data");
                            return;
                        }
                        if (!ValueChecks.IsNotNull(agentType._BehaviorDefaults))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"AgentTypes.BehaviorDefaults\" has null or invalid data");
                            return;
                        }
                        if (!ValueChecks.ContainsNonNull(agentType._Gates))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"CompileCASimulation Input \"AgentTypes.Gates\" has null or invalid data.\nAgent: {agentType._Name}");
                            return;
                        }
                        if (!ValueChecks.ContainsNonNull(agentType._Targets))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"CompileCASimulation Input \"AgentTypes.Targets\" has null or invalid data.\nAgent: {agentType._Name}");
                            return;
                        }
                        // Ruleset Checks
                        if (!ResponseCalculator.TryBuildPosition(agentType._Rulesets, out Position2D ruleset, out string rulesetName))
                        {
                            // TryBuildPosition reduces the type's rulesets to one Position2D; on
                            // failure, the rulesetName it reports is added to the warning.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"CompileCASimulation Input \"AgentTypes.Rulesets\" has null or invalid data.\nAgent: {agentType._Name}" +
                                                                            $"\nRuleset: {rulesetName}");
                            return;
                        }
                        // Appended only after every check for this type has passed, which keeps
                        // rulesets aligned index for index with agentTypes.
                        rulesets.Add(ruleset);
                    }
                    // SimulationDefaults checks
                    if (!ValueChecks.IsPositive(gridSizeInput))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Seed\" has a value of .LE. 0");
                        return;
                    }
                    // The six influence and tolerance values share the same 0 to 8 bounds tested
                    // by IsInDoubleRange.
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._AgeInfluence, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Age Influence\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._MassInfluence, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Mass Influence\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._HeightInfluence, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Height Influence\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._SociabilityTolerance, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Sociability Tolerance\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._MovementHistoryInfluence, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Movement History Influence's\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    if (!ValueChecks.IsInDoubleRange(simulationDefaultsInput._ExternalDataInfluence, 0, 8))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"External Data Influence\" has an average that is .LT. 0 or .GT. 8");
                        return;
                    }
                    // Interaction time is tested on both Min and Max with IsBelowThreshold, then
                    // the range as a whole with IsOrdered.
                    if (!ValueChecks.IsBelowThreshold(simulationDefaultsInput._InteractionTime.Min) || !ValueChecks.IsBelowThreshold(simulationDefaultsInput._InteractionTime.Max))
                    { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Interaction Time\" Min or Max has an average that is .LT. 0 or .GT. 8"); return; }
                    if (!ValueChecks.IsOrdered(simulationDefaultsInput._InteractionTime))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Interaction Time\" has null or invalid data");
                        return;
                    }
                    // Program Checks
                    foreach (Melvofen_CA_Program program in programs)
                    {
                        // Only programs whose IsGate is true need a positive NewAgentsDelayTime;
                        // all other programs skip this check.
                        if (program.IsGate)
                        {
                            if (!ValueChecks.IsPositive(program._AttributesDefaults._NewAgentsDelayTime))
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "CompileCASimulation Input \"Programs.AttributesDefaults.NewAgentsDelayTime\" has a value .LE. 0\nWith it being an Agent containing \"Create New Agents\"");
                                return;
                            }
                        }
                    }
                    #endregion
                }

                // Validation runs on every solve, even while User Request is false, so input
                // problems show up before compiling; valid inputs with a false request end here
                // with this warning.
                if (!userRequest)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Waiting for User Request with File Path to Correct JSON Input");
                    return;
                }

                // COMPILATION
                // ----------------------------------------------------------------------------------------------------
                success = true;
                // This is the segment id handed to the timer's Stop; a failing stage overwrites it
                // through RuntimeMessageString, and a complete run ends with compile.set.outputs.
                messageString = "runtimeMessageSegmentId:compile.environment";

                List<Melvofen_CA_AgentType> parsedAgentTypes;
                List<Melvofen_CA_Program> parsedPrograms;
                Melvofen_CA_Environment parsedEnvironment;
                using (_timingTool.StartScope("stage.compile.agents_maintenance"))
                {
                    // Contains no cancellation check and no failure path, so the later stages
                    // always receive the cloned lists and environment.
                    AgentsMaintenance(agentTypes, programs, environment, out parsedAgentTypes, out parsedPrograms, out parsedEnvironment);
                }

                // Returns false only when the escape check reports cancellation before sampling
                // starts.
                if (!GridSizeResolved(parsedPrograms, gridSizeInput))
                {
                    messageString = RuntimeMessageString("compile.grid_size_resolved");
                    return;
                }

                // On a false return, groundMesh and groundCells are still null, which is why the
                // solve must stop here.
                if (!CompileEnvironment(parsedAgentTypes, parsedPrograms, parsedEnvironment, simulationDefaultsInput, gridSizeInput, out Mesh groundMesh, out Dictionary<int, GroundCellClass> groundCells))
                {
                    messageString = RuntimeMessageString("compile.compile_environment");
                    return;
                }

                // agentInstances groups the instances under integer keys for the simulation, while
                // treeAgents is the flat list sent to the Agents output.
                if (!SpawnAgents(parsedAgentTypes, rulesets, groundMesh, gridSizeInput, out Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances, out List<Melvofen_CA_AgentInstance> treeAgents))
                {
                    messageString = RuntimeMessageString("compile.spawn_agents");
                    return;
                }

                // Shuffles each group list in place, so the simulation below receives the
                // reordered groups.
                if (!ManageAgentPopulation(agentInstances, gridSizeInput))
                {
                    messageString = RuntimeMessageString("compile.spawn_population");
                    return;
                }

                Log.Write("Creating Simulation");

                Melvofen_CA_Simulation _newSimulation;
                using (_timingTool.StartScope("stage.compile.create.simulation"))
                {
                    // parsedEnvironment arrives here after CompileEnvironment called SetNoiseLevel
                    // on it, and parsedPrograms after GridSizeResolved wrote each program's
                    // _Sociability.
                    _newSimulation = new Melvofen_CA_Simulation(groundDictionary: groundCells,
                                                            agentInstances: agentInstances,
                                                            environment: parsedEnvironment,
                                                            programs: parsedPrograms,
                                                            seed: gridSizeInput,
                                                            defaults: simulationDefaultsInput);
                }

                Log.Write("Simulation Created");

                using (_timingTool.StartScope("stage.compile.set.outputs"))
                {
                    // --- SET OUTPUTS ---
                    DA.SetData(_OutputParamIndex_Simulation, _newSimulation);
                    // The ground output is the quad remesh produced in CompileEnvironment, not the
                    // ground mesh held by the input environment.
                    DA.SetData(_OutputParamIndex_GroundMesh, groundMesh);
                    DA.SetDataList(_OutputParamIndex_Agents, treeAgents);
                }

                Log.Write("Simulation Compiled, done! <3");

                messageString = "runtimeMessageSegmentId:compile.set.outputs";
            }
            finally
            {
                if (success)
                {
                    _timingTool.Stop(messageString);
                    // With timing disabled in the constructor, the summary can be empty, and then
                    // nothing is logged.
                    string _timingSummary = _timingTool.GetSummary();
                    if (!string.IsNullOrEmpty(_timingSummary))
                    { Log.Write($"--- Worker Timing (Background Process Completed) ---\n{_timingSummary}"); }
                }
            }
        }

        /// <summary>
        /// Runs after the solves; a skip flag set by cancellation or by a failed agent spawn adds a
        /// warning before the base handling.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            Log.Write("After Solve Instance");

            if (_skipRecomputeDueToOffGround)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Simulation not compiled: either User Request is False or failed inside SolveInstance");
            }

            base.AfterSolveInstance();
        }
        #endregion

        #region Attributes
        public override IEnumerable<string> Keywords { get { return new List<string>() { "Createst", "Simulation" }; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override Bitmap Icon { get { return Resources.ResourceImage08; } }
        /// <summary>
        /// Grasshopper identifies the component in saved documents by this GUID, so changing it
        /// stops existing files from loading this component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("d50dc550-f2c0-4f1c-ac04-6c2ff41f7695"); } }
        #endregion Attributes

      
        #region Methods
        /// <summary>
        /// Clones every agent type, program and the environment, preserving list order, so later
        /// stages that write, such as sociability sampling and the environment steps, act on the
        /// objects Clone returns rather than on the objects received from the inputs.
        /// </summary>
        private void AgentsMaintenance(List<Melvofen_CA_AgentType> _inputAgents
                                      , List<Melvofen_CA_Program> _inputPrograms
                                      , Melvofen_CA_Environment _inputEnv
                                      , out List<Melvofen_CA_AgentType> _outputAgents
                                      , out List<Melvofen_CA_Program> _outputPrograms
                                      , out Melvofen_CA_Environment _outputEnv)
        {
            Log.Write("Agents Maintenance...");

            _outputAgents = new List<Melvofen_CA_AgentType>();

            foreach (Melvofen_CA_AgentType agentType in _inputAgents)
            { _outputAgents.Add(agentType.Clone()); }

            _outputPrograms = new List<Melvofen_CA_Program>();

            foreach (Melvofen_CA_Program program in _inputPrograms)
            { _outputPrograms.Add(program.Clone()); }
            // The environment clone is the object on which RemeshToQuads, BuildCellMap,
            // ApplyExternalData and SetNoiseLevel are later called.
            _outputEnv = _inputEnv.Clone();
        }

        /// <summary>
        /// Samples one sociability value per program from its SociabilityRange, using a sample
        /// offset derived from the seed and the program's index.
        /// </summary>
        private bool GridSizeResolved(List<Melvofen_CA_Program> inputPrograms, int _gridSizeInput)
        {
            Log.Write("Grid Size Resolved...");

            if (IsRunCancelled())
            { return false; }

            using (_timingTool.StartScope("stage.compile.grid_size_resolve"))
            {
                // Iterations may run concurrently, but each one reads and writes only the program
                // at its own index.
                Parallel.For(0, inputPrograms.Count, i =>
                                                            {
                                                                Melvofen_CA_Program program = inputPrograms[i];

                                                                double _sociability;

                                                                int prgsLength = i * 1000;
                                                                // The offset depends on the index, not on thread
                                                                // order, so results don't depend on scheduling; with
                                                                // seed 41, program 0 uses 41, program 1 uses 1041,
                                                                // and program 3 uses 3041. In C#'s default unchecked
                                                                // arithmetic, a seed near int.MaxValue wraps to a
                                                                // negative offset.
                                                                int prgsOffset = _gridSizeInput + prgsLength;

                                                                _sociability = DataHandling.SampleInterval(program.SociabilityRange, prgsOffset);

                                                                program._Sociability = _sociability;
                                                            });
            }
            return true;
        }

        /// <summary>
        /// Finds the largest personal space range, builds the quad ground mesh and its cell map,
        /// applies external data and sets the noise level; it returns false only on cancellation,
        /// leaving both outputs null.
        /// </summary>
        private bool CompileEnvironment(List<Melvofen_CA_AgentType> inputAgents
                                       , List<Melvofen_CA_Program> inputPrograms
                                       , Melvofen_CA_Environment inputEnv
                                       , Melvofen_CA_SimulationDefaults inputSimulationDefaults
                                       , int _gridSizeInput
                                       , out Mesh groundMesh
                                       , out Dictionary<int, GroundCellClass> outputGroundCells)
        {
            groundMesh = null;
            outputGroundCells = null;
            if (IsRunCancelled())
            { return false; }

            // Character defaults maximum size
            int _charMaxPersonalSpaceRange = 100;
            using (_timingTool.StartScope("stage.compile.personal_space"))
            {
                // The maximum starts at 100 and only rises: for ranges 60 and 150 it becomes 150,
                // and if every range is at most 100 it stays 100.
                foreach (Melvofen_CA_AgentType agentType in inputAgents)
                {
                    if (agentType._SociabilityDefaults._PersonalSpaceRange > _charMaxPersonalSpaceRange)
                    { _charMaxPersonalSpaceRange = agentType._SociabilityDefaults._PersonalSpaceRange; }
                }
            }

            Log.Write("Grid Mesh... ");
            // Cancellation is checked before the mesh and before the cells but not afterwards, so
            // once the cell map is built the method runs to the end and returns true.
            if (IsRunCancelled())
            { return false; }
            using (_timingTool.StartScope("stage.compile.grid.mesh"))
            { groundMesh = inputEnv.RemeshToQuads(inputEnv._Ground); }

            Log.Write("Grid Cells... ");
            if (IsRunCancelled())
            { return false; }
            // The cell map is built from the remeshed ground rather than the original, together
            // with the programs, the maximum personal space range and the milieu's agent
            // character.
            using (_timingTool.StartScope("stage.compile.grid.cells"))
            { outputGroundCells = inputEnv.BuildCellMap(groundMesh, inputPrograms, _charMaxPersonalSpaceRange, inputEnv._MilieuDefaults._AgentCharacter); }

            Log.Write("Static Sensor Data... ");
            using (_timingTool.StartScope("stage.compile.sensor.data"))
            {
                // Each error string returned by ApplyExternalData becomes a warning, but errors do
                // not stop compilation.
                List<string> errors = inputEnv.ApplyExternalData(groundMesh, outputGroundCells, inputSimulationDefaults._ExternalDataInfluence);
                foreach (string ex in errors) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex);
            }

            // The noise level is set on the environment clone from the seed.
            using (_timingTool.StartScope("stage.compile.grid.weightings"))
            { inputEnv.SetNoiseLevel(_gridSizeInput); }

            return true;
        }

        /// <summary>
        /// Creates the agent instances from the cloned types, their aligned rulesets, the remeshed
        /// ground and the seed, and hands back both the grouped and the flat views of the result.
        /// </summary>
        private bool SpawnAgents(List<Melvofen_CA_AgentType> _parsedInputAgentTypes
                                , IReadOnlyList<Position2D> _rulesets
                                , Mesh groundMesh
                                , int _gridSizeInput
                                , out Dictionary<int, List<Melvofen_CA_AgentInstance>> _outputAgentInstances
                                , out List<Melvofen_CA_AgentInstance> _outputTreeAgentInstances)
        {
            _outputAgentInstances = null;
            _outputTreeAgentInstances = null;

            Log.Write("Agent Instances...");
            Melvofen_CA_AgentInstance.AgentIndex _createAgentsResults;
            // CreateAgents receives EscapeKeyListener as an argument; this method itself never
            // calls IsRunCancelled.
            using (_timingTool.StartScope("stage.compile.create.agents"))
            { _createAgentsResults = Melvofen_CA_AgentInstance.CreateAgents(_parsedInputAgentTypes, _rulesets, groundMesh, _gridSizeInput, EscapeKeyListener); }

            // A false IsActive is the success case, returning the result's Groups and Members; a
            // true value sets the skip flag, leaves both outputs null and returns false.
            if (!_createAgentsResults.IsActive)
            {
                _outputAgentInstances = _createAgentsResults.Groups;
                _outputTreeAgentInstances = _createAgentsResults.Members;
                return true;
            }
            else
            {
                _skipRecomputeDueToOffGround = true; // circuit breaker

                return false;
            }
        }

        /// <summary>
        /// Shuffles every group of agent instances in place with a generator seeded by the seed
        /// input.
        /// </summary>
        private bool ManageAgentPopulation(Dictionary<int, List<Melvofen_CA_AgentInstance>> agentInstances
                                          , int _gridSizeInput)
        {
            Log.Write("Agent Types Randomly Mixed Groups Array...");

            if (IsRunCancelled())
            { return false; }

            using (_timingTool.StartScope("stage.compile.shuffle"))
            {
                // A single generator is shared across all groups, so the order produced for each
                // group also depends on how many draws the groups shuffled before it consumed.
                Random _shuffleRandom = new Random(_gridSizeInput);

                foreach (int index in agentInstances.Keys)
                { GeometryHelpers.Shuffle(agentInstances[index], _shuffleRandom); }
            }

            return true;
        }

        /// <summary>
        /// Reports cancellation when EscapeKeyListener returns true, and sets the skip flag at the
        /// same time, so every stage that returns false through this path also triggers the
        /// AfterSolveInstance warning.
        /// </summary>
        private bool IsRunCancelled()
        {
            bool _canContinue = !EscapeKeyListener();
            if (_canContinue) return false;

            _skipRecomputeDueToOffGround = true;
            return true;
        }

        /// <summary>
        /// Adds a "skipped:" marker when the skip flag is set. For "compile.spawn_agents" with the
        /// flag set, the result is "runtimeMessageSegmentId:skipped:compile.spawn_agents"; without
        /// the flag it is "runtimeMessageSegmentId:compile.spawn_agents".
        /// </summary>
        private string RuntimeMessageString(string runtimeMessageSegmentId)
        {
            return _skipRecomputeDueToOffGround ? "runtimeMessageSegmentId:skipped:" + runtimeMessageSegmentId : "runtimeMessageSegmentId:" + runtimeMessageSegmentId;
        }
        #endregion Methods
    }
}
