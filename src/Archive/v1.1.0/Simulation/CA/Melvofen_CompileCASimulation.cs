/*
 * Builds a cellular-automata simulation object inside a Grasshopper component. The inputs are
 * agent types, programs, an environment, a seed, a filter flag and optional defaults.
 * BeforeSolveInstance stores units in statusText, and SolveInstance passes that value to the
 * defaults it builds. SolveInstance first checks every input and stops at the first failure. It
 * then samples each program's sociability in parallel, finds the largest personal-space range,
 * remeshes the ground into quads, builds the cell map and seeds the environment's noise. Next it
 * creates agents grouped by gate rank and shuffles each gate's list with one seeded Random.
 * SharedLogger is shared progress state: the constructor resets its flags, and each step reports
 * progress to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using System.Drawing;
using Eto.Drawing;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.Templates;
using Newtonsoft.Json;

namespace BellaNex.Archive.v1._1._0.Simulation.CA
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn wherever this type is referenced in code;
    /// Exposure below also hides the component from the ribbon.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Compile Simulation component instead.")]
    public class Melvofen_CompileCASimulation : Melvofen_ComponentTemplate
    {
        #region Instantiation

        // Input Indexes
        private int _FiltersIndex;
        /// <summary>
        /// RegisterInputParams fills these indexes from the values the manager returns, and
        /// SolveInstance reads inputs through them, so registration order decides each number.
        /// </summary>
        private int _AgentTypesIndex;
        private int _ProgramsIndex;
        private int _EnvironmentIndex;
        private int _RandomSeedIndex;
        private int _DefaultsIndex;
        // Output Indexes
        private int _ExportIndex;
        /// <summary>
        /// The output indexes are filled by RegisterOutputParams in the same way.
        /// </summary>
        private int _All_Agenttes_Index;
        private int _MeshIndex;

        /// <summary>
        /// Each construction clears SharedLogger's cancel and pause flags and registers this
        /// instance, so the most recently constructed component is the one held there.
        /// </summary>
        public Melvofen_CompileCASimulation() : base("Compile Simulation (DEPRECATED)", "CompileCASimulation", "Compile Cellular Automata Simulation", "Melvofen_PedSim", "04_Simulation")
        {
            SharedLogger._IsCancelled = false;
            SharedLogger._IsPaused = false;
            SharedLogger._Component = this;
        }

        public override void CreateAttributes()
        {
            // Replaces the default Grasshopper attributes with a NetworkComponentAttributes bound
            // to this component.
            m_attributes = new NetworkComponentAttributes(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default is false, but SolveInstance rejects false, so a freshly placed component
            // reports an error until this input is set to True.
            _FiltersIndex = pManager.AddBooleanParameter("Reset Filters", "Reset Filters", "To keep Agent Copies and other filters for additional data in \n\rsimulation use False. \n\rTo update Filters use True.", GH_ParamAccess.item, false);

            _AgentTypesIndex = pManager.AddGenericParameter("Agent Types", "Agent Types", "Input agent types as list.", GH_ParamAccess.list);
            _ProgramsIndex = pManager.AddGenericParameter("Programs", "Programs", "Input programs as list.", GH_ParamAccess.list);
            _EnvironmentIndex = pManager.AddGenericParameter("Environment", "Environment", "Input austauschbar?", GH_ParamAccess.item);

            // The default seed of 0 fails the seed check in SolveInstance, so the user must supply
            // a positive value.
            _RandomSeedIndex = pManager.AddIntegerParameter("Random Seed", "Random Seed", "Input austauschbar?", GH_ParamAccess.item, 0);
            _DefaultsIndex = pManager.AddGenericParameter("[Optional] Specify Simulation Defaults", "[Optional] Specify Simulation Defaults", "Here you can specify the Simulation Defaults.", GH_ParamAccess.item);
            // Only the defaults input is optional; when it is empty, SolveInstance keeps the
            // defaults object it built from statusText.
            pManager[_DefaultsIndex].Optional = true;


            // Every registered input draws its incoming wires faintly.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            _ExportIndex = pManager.AddGenericParameter("Simulation Instance", "Simulation Instance", "Returns assembled simulation model with all input data.", GH_ParamAccess.item);
            _All_Agenttes_Index = pManager.AddGenericParameter("Agent Instances", "Agent Instances", "Returns every Agent in Simulation as list.", GH_ParamAccess.list);
            _MeshIndex = pManager.AddMeshParameter("Environment Mesh", "Environment Mesh", "Returns environment mesh.", GH_ParamAccess.item);
            // Hides the mesh output's viewport preview while keeping the mesh available
            // downstream.
            pManager.HideParameter(_MeshIndex);
        }

        #endregion

        #region Data Flow
        protected override void BeforeSolveInstance()
        {
            SharedLogger.UpdateProgressDialog("Preparing Solution", "Solver");
            // Shows the version text under the component before each solve.
            base.Message = GetVersion();

            // statusText is refreshed before every solve and later handed to the
            // Melvofen_CA_SimulationDefaults constructor.
            statusText = GetUnits();
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        /// 
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SharedLogger.UpdateProgressDialog("Start", "Simulation");
            SharedLogger.UpdateProgressDialog("Reading Inputs", "Simulation");

            // Input Setup
            bool _Filters = false;
            // The locals are pre-filled so GetData has targets; a value not replaced by an input
            // stays as constructed here.
            List<Melvofen_CA_AgentType> _AgentTypes = new List<Melvofen_CA_AgentType>();
            List<Melvofen_CA_Program> _Programs = new List<Melvofen_CA_Program>();
            Melvofen_CA_Environment _Environment = new Melvofen_CA_Environment();
            int _RandomSeed = 0;
            Melvofen_CA_SimulationDefaults _Simulation_Defaults = new Melvofen_CA_SimulationDefaults(statusText);

            // Catch Null
            if (!DA.GetData(_FiltersIndex, ref _Filters)) return;
            // A failed read on any required input ends the solve with no outputs set.
            if (!DA.GetDataList(_AgentTypesIndex, _AgentTypes)) return;
            if (!DA.GetDataList(_ProgramsIndex, _Programs)) return;
            if (!DA.GetData(_EnvironmentIndex, ref _Environment)) return;
            if (!DA.GetData(_RandomSeedIndex, ref _RandomSeed)) return;
            // The result is ignored because this input is optional; on failure the
            // statusText-based defaults remain.
            DA.GetData(_DefaultsIndex, ref _Simulation_Defaults);

            SharedLogger.UpdateProgressDialog("Checking Inputs", "Simulation");

            #region Check Inputs for Errors
            // Zero agent types is an error; the checks run in order, and the first one that fails
            // adds an Error message and returns.
            if (_AgentTypes.Count() <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Agents were provided");
                return;
            }
            else
            {
                // One null entry in the list is enough to stop the whole solve.
                if (_AgentTypes.Contains(null))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "An Agent-Type provided was null or not valid.");
                    return;
                }
            }
            if (_Programs.Count() <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Programs were provided");
                return;
            }
            else
            {
                if (_Programs.Contains(null))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A Program provided was null or not valid.");
                    return;
                }
            }
            // Catches a null that GetData passed through from the Environment input.
            if (_Environment == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Environment is null or not valid.");
                return;
            }
            // The seed must be strictly positive: 0 (the default) and negative values stop the
            // solve.
            if (_RandomSeed <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a Seed that is greater than 0.");
                return;
            }
            // The delay time must be above zero; the message refers to it as Frequency.
            if (_Simulation_Defaults._NewAgentsDelayTime <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value greater than zero for Frequency");
                return;
            }
            // The influence and tolerance ranges are inclusive: 0 and 1 pass, and 1.01 or -0.01
            // fail.
            if (_Simulation_Defaults._AgeInfluence > 1 || _Simulation_Defaults._AgeInfluence < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value between 0 and 1 for AgeInfluence");
                return;
            }
            if (_Simulation_Defaults._MassInfluence > 1 || _Simulation_Defaults._MassInfluence < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value between 0 and 1 for MassInfluence");
                return;
            }
            if (_Simulation_Defaults._HeightInfluence > 1 || _Simulation_Defaults._HeightInfluence < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value between 0 and 1 for HeightInfluence");
                return;
            }
            if (_Simulation_Defaults._SociabilityTolerance > 1 || _Simulation_Defaults._SociabilityTolerance < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value between 0 and 1 for SociabilityTolerance");
                return;
            }
            if (_Simulation_Defaults._MovementHistoryInfluence > 1 || _Simulation_Defaults._MovementHistoryInfluence < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value between 0 and 1 for MovementHistoryInfluence");
                return;
            }
            // Only the sign of the interaction time is checked; Min and Max are not compared with
            // each other.
            if (_Simulation_Defaults._InteractionTime.Min < 0 || _Simulation_Defaults._InteractionTime.Max < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please enter a value greater or equal to 0 for Interaction Time");
                return;
            }
            // For comparison of Physics to CA Filters need to be the same
            if (_Filters == false)
            {
                // A false Reset Filters value always stops the solve, so any output requires this
                // input to be True.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please select filters to True for unified comparison of Physics and CA.");
                return;
            }
            #endregion

            SharedLogger.UpdateProgressDialog("Filter Preparation", "Simulation");
            // Sociability assigned per program
            SimulationRunContext _Context = new SimulationRunContext { Seed = _RandomSeed, Programs = _Programs };
            // Parallel.For calls AssignSociability once for each index from 0 to Count-1. Each
            // call writes only its own program, and its Random seed depends on the index rather
            // than on thread order, so results repeat for the same seed.
            Parallel.For(0, _Programs.Count, _Context.AssignSociability);

            // Largest Personal Space determined
            int _MaxPersonalSpaceRange = 100;
            // The maximum starts at 100 and acts as a floor: ranges of 80 and 150 give 150, while
            // ranges of 40 and 60 give 100.
            for (int i = 0; i < _AgentTypes.Count(); i++)
            {
                Melvofen_CA_AgentType ag = _AgentTypes[i];
                int _PersonalSpaceRange = ag._SociabilityDefaults._PersonalSpaceRange;
                if (_PersonalSpaceRange > _MaxPersonalSpaceRange)
                {
                    _MaxPersonalSpaceRange = _PersonalSpaceRange;
                }
            }

            // The quad mesh produced here is reused for the cell map, for every agent's
            // construction and for the mesh output.
            SharedLogger.UpdateProgressDialog("Create Mesh", "Simulation");
            // Mesh created from Environment ground
            Mesh _Ground = _Environment.RemeshToQuads(_Environment._Ground);

            SharedLogger.UpdateProgressDialog("Creating Partition", "Simulation");
            // Filters are created
            Dictionary<int, GroundCellClass> _Filters_GroundCells = _Environment.BuildCellMap(_Ground, _Programs, _MaxPersonalSpaceRange, _Environment._MilieuDefaults._AgentCharacter);
            // The noise is seeded with the same seed after the cell map has been built.
            _Environment.ApplyNoiseSeed(_RandomSeed);

            SharedLogger.UpdateProgressDialog("Generating Agents", "Simulation");

            // _Gates maps a gate rank to the agents of all types that share it; before shuffling,
            // agents of earlier types come first within each rank.
            Dictionary<int, List<Melvofen_CA_AgentInstance>> _Gates = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
            List<Melvofen_CA_AgentInstance> _Total_Agents = new List<Melvofen_CA_AgentInstance>();

            #region Generator 
            // Master loop for each type
            for (int t = 0; t < _AgentTypes.Count; t++)
            {
                Dictionary<int, List<Melvofen_CA_AgentInstance>> _Type_Gates = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
                List<Melvofen_CA_AgentInstance> _Type_Agents = new List<Melvofen_CA_AgentInstance>();


                // Count of Agents per Type
                for (int i = 0; i < _AgentTypes[t]._Count; i++)
                {
                    // Each agent receives the ground mesh, the seed, its type index t and its
                    // index i within that type.
                    Melvofen_CA_AgentType _Type = _AgentTypes[t];
                    // Agent Creation
                    Melvofen_CA_AgentInstance _Agent = new Melvofen_CA_AgentInstance(_Type, _Ground, _RandomSeed, t, i);

                    // Add agent to correct gate list
                    if (_Type_Gates.ContainsKey(_Agent._Characteristics._Gate.Rank) == false)
                    {
                        // The first agent with a given rank creates that rank's list.
                        _Type_Gates.Add(_Agent._Characteristics._Gate.Rank, new List<Melvofen_CA_AgentInstance> { _Agent });
                    }
                    else
                    {
                        _Type_Gates[_Agent._Characteristics._Gate.Rank].Add(_Agent);
                    }
                    _Type_Agents.Add(_Agent);
                }
                // Copy gates per Type to overall Gate dictionary
                foreach (var gate in _Type_Gates.Keys)
                {
                    // The first type that reaches a rank hands its list object to _Gates, and
                    // later types append to that same list.
                    if (_Gates.ContainsKey(gate) == false)
                    {
                        _Gates.Add(gate, _Type_Gates[gate]);
                    }
                    else
                    {
                        _Gates[gate].AddRange(_Type_Gates[gate]);
                    }
                }
                // _Total_Agents keeps creation order grouped by type; the shuffle below touches
                // only the _Gates lists.
                _Total_Agents.AddRange(_Type_Agents);
            }
            #endregion

            #region Agent Shuffling
            SharedLogger.UpdateProgressDialog("Agent Shuffling", "Simulation");
            // Agents are randomized once in the beginning
            Random rnd = new Random(_RandomSeed);
            // One Random serves all gates, so the draws each list receives depend on how many
            // draws earlier gates in the key enumeration consumed.
            foreach (int gate in _Gates.Keys)
            {
                // Each gate's list is passed to CurveOperations.Shuffle together with the shared
                // rnd.
                CurveOperations.Shuffle(_Gates[gate], rnd);
            }
            #endregion

            // Launch Simulation Component
            SharedLogger.UpdateProgressDialog("Creating Simulation", "Simulation");
            // The simulation receives the cell map, the shuffled gate lists, the environment, the
            // programs with their sampled sociability, the seed and the validated defaults.
            Melvofen_CA_Simulation _Simulation = new Melvofen_CA_Simulation(_Filters_GroundCells, _Gates, _Environment, _Programs, _RandomSeed, _Simulation_Defaults);

            SharedLogger.UpdateProgressDialog("Export", "Simulation");
            DA.SetData(_ExportIndex, _Simulation);
            DA.SetDataList(_All_Agenttes_Index, _Total_Agents);
            // The mesh output holds the same quad mesh that the agents and the cell map were built
            // on.
            DA.SetData(_MeshIndex, _Ground);
            SharedLogger.UpdateProgressDialog("Done", "Simulation");
        }
        protected override void AfterSolveInstance()
        {
            // Reports completion before the base class finishes its post-solve work.
            SharedLogger.UpdateProgressDialog("Solution Complete", "Solver Done");
            base.AfterSolveInstance();
        }
        #endregion

        #region General Stuff
        public override IEnumerable<string> Keywords
        {
            get
            {
                // These words let the component be found in Grasshopper's search.
                return new[] { "Simulation", "Environment" };
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the ribbon while existing instances still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage08;

        public override Guid ComponentGuid => new Guid("8e062971-9434-4e40-ab18-7a5f0193b808");
        #endregion

        /// <summary>
        /// Holds the seed and program list for AssignSociability, which Parallel.For invokes as a
        /// method group.
        /// </summary>
        private sealed class SimulationRunContext
        {
            public int Seed;
            public List<Melvofen_CA_Program> Programs;

            internal void AssignSociability(int index)
            {
                // Seeding per index gives each program its own stream: seed 5 and index 2 give 5 +
                // 22 = 27. The sum is ordinary int arithmetic, which wraps on overflow for very
                // large seeds.
                Random random = new Random(Seed + 11 * index);
                Melvofen_CA_Program program = Programs[index];
                // NextDouble returns a value in [0, 1), which is passed to ParameterAt on the
                // program's SociabilityRange.
                double sociability = program.SociabilityRange.ParameterAt(random.NextDouble());
                program._Sociability = sociability;
            }
        }
    }
}
