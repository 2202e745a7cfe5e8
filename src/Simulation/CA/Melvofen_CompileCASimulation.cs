/*
 * Builds a cellular-automata simulation from agent types, programs, an environment, a seed and
 * optional settings, once the Create input is true. BeforeSolveInstance stores units in bk, and
 * SolveInstance passes bk to the defaults it builds. SolveInstance checks the inputs in order and
 * stops with a warning at the first failure. It then samples each program's sociability in
 * parallel, takes the largest personal-space radius, calls environment.e with the seed, builds the
 * ground mesh and the cell dictionary, and creates agents grouped by their gate's ka key. Each
 * group is shuffled with one seeded Random before the simulation, mesh and agent list are output.
 * Every step is passed to bh.a with LogTag.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;
using BellaNex.DefaultParameters;
using BellaNex.Templates;
using System.Threading.Tasks;

namespace BellaNex.Simulation.CA
{
    public class Melvofen_CompileCASimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// LogTag accompanies every step string that this class passes to bh.a.
        /// </summary>
        private const string LogTag = "CA simulation";

        #region Name and Ribbon Layout
        // This region handles how the component in displayed on the ribbon
        // including name, exposure level and icon
        public Melvofen_CompileCASimulation() : base("CA simulation", "CA simulation","Compile model simulation including Agents and Environment objects", "Create CA simulation","Main")
        {
            // Each construction sets bh._Component to this instance and sets gy and gz to false.
            bh._Component = this;
            bh.gy = false;
            bh.gz = false;
        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes with a u bound to this component.
            m_attributes = new u(this);
        }

        public override IEnumerable<string> Keywords 
        { 
            get 
            { 
                // Search keywords for the component.
                return new string[2]{ "ABM", "CA" }; 
            } 
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override Bitmap Icon => Properties.Resources.l;
        public override Guid ComponentGuid => new Guid("EEF8F507-1301-406A-A761-B11E12DBC10E");
        #endregion
        #region INPUT AND OUTPUT
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Indexes follow registration order: agent types are index 0, Create 1, programs 2,
            // environment 3, seed 4 and settings 5.
            agentTypesParam = pManager.AddGenericParameter("Agents Type", "Agents Type", "Agents Types, that will include in model. <Open Melvofen Agent Behavior> and <Melvofen Agent Character> to create new.",GH_ParamAccess.list);
            
            // With the default of false, SolveInstance stops with a warning, but only after every
            // other check has passed.
            createParam = pManager.AddBooleanParameter("Create", "Create", "Create CA Simulation", GH_ParamAccess.item, false);
            
            programsParam = pManager.AddGenericParameter("Agent Program Behavior", "Agent Program Behavior", "Behavior rules for each Agent", GH_ParamAccess.list);

            environmentParam = pManager.AddGenericParameter("Environment Object", "Environment Object", "Environment object with grounds and static obstacles. <Open Melvofen Environment Constructor> to create new", GH_ParamAccess.item);

            // The default of 30 passes the seed check; SolveInstance stops on any value at or
            // below zero.
            seedParam = pManager.AddIntegerParameter("Seed", "Seed", "Seed value for simulation stochastic processes. If zero - random seed used.", GH_ParamAccess.item, 30);

            settingsParam = pManager.AddGenericParameter("Setting up", "Setting up", "Setting up connector", GH_ParamAccess.item);
            // Only the settings input is optional; without it the defaults built from bk are used.
            pManager[settingsParam].Optional = true;

            // Every input draws its wires faintly.
            for (int index = 0; index < pManager.ParamCount; index++)
            {
                pManager[index].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            simulationOutParam = pManager.AddGenericParameter("Simulation", "Simulation", "Simulation instance", GH_ParamAccess.item);          

            gridOutParam = pManager.AddMeshParameter("Env Grid", "Env Grid", "Grid", GH_ParamAccess.item);
            // The grid mesh is output with its viewport preview hidden.
            pManager.HideParameter(gridOutParam);
            
            // Agents are registered last, so their output index is 2 (after simulation 0 and grid
            // 1).
            agentsOutParam = pManager.AddGenericParameter("Agents", "Agents", "All Agents instances", GH_ParamAccess.list);

        }
        #endregion
        #region MODULE BODY
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Clear runtime messages in objects
            bh.a("Clear runtime messages in objects", LogTag);
            bh.a("Start solving", LogTag);
            
            bool create = false;

            List<Melvofen_CA_AgentType> agentTypes = new List<Melvofen_CA_AgentType>();

            List<Melvofen_CA_Program> programs = new List<Melvofen_CA_Program>();

            Melvofen_CA_Environment environment = new Melvofen_CA_Environment();

            int seed = 0;

            // These defaults depend on bk from BeforeSolveInstance and are replaced only if the
            // settings input delivers a value.
            Melvofen_CA_SimulationDefaults simulationDefaults = new Melvofen_CA_SimulationDefaults(bk);

            // A failed read on any required input returns with no outputs set.
            if (!DA.GetData(createParam, ref create)) return;
            if (!DA.GetDataList(agentTypesParam, agentTypes)) return;
            if (!DA.GetDataList(programsParam, programs)) return;
            if (!DA.GetData(environmentParam, ref environment)) return;
            if (!DA.GetData(seedParam, ref seed)) return;
            // The return value is unchecked because settings are optional.
            DA.GetData(
                settingsParam,
                ref simulationDefaults);

            bh.a("Input Data Acquired", LogTag);

            // Problems are reported as Warnings rather than Errors, and the first failing check
            // returns.
            if (agentTypes.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "None of the agents has been provided");
                return;
            }

            // A single null agent type stops the solve.
            if (agentTypes.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Some of inputed agents are null");
                return;
            }

            if (programs.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "None of programs provided");
                return;
            }

            if (programs.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One of the programs is null");
                return;
            }
            // Catches a null that GetData passed through from the environment input.
            if (environment == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "None environment provided");
                return;
            }
            
            // Zero and negative seeds both stop the solve.
            if (seed <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Seed value should be greater zero!");
                return;
            }

            if (simulationDefaults._NewAgentsDelayTime <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "NewAgentsDelayTime should be greater 0!");
                return;
            }

            // The bounds are inclusive: 0.0 and 1.0 are accepted.
            if (simulationDefaults._AgeInfluence < 0.0 || simulationDefaults._AgeInfluence > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "AgeInfluence should be between 0 and 1!");
                return;
            }
            if (simulationDefaults._MassInfluence < 0.0 || simulationDefaults._MassInfluence > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "MassInfluence should be between 0 and 1!");
                return;
            }
            if (simulationDefaults._HeightInfluence < 0.0 || simulationDefaults._HeightInfluence > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "HeightInfluence should be between 0 and 1!");
                return;
            }
            if (simulationDefaults._SociabilityTolerance < 0.0 || simulationDefaults._SociabilityTolerance > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "SociabilityTolerance should be between 0 and 1!");
                return;
            }
            if (simulationDefaults._MovementHistoryInfluence < 0.0 || simulationDefaults._MovementHistoryInfluence > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "MovementHistoryInfluence should be between 0 and 1!");
                return;
            }
            // Only negativity is checked; Min may exceed Max.
            if (simulationDefaults._InteractionTime.Min < 0.0 || simulationDefaults._InteractionTime.Max < 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "InteractionTime values should be >= 0!");
                return;
            }
            // Create is checked last, so input problems show even while Create is false.
            if (!create)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No commnad to create a network model. Change the input Create to true.");
                return;
            }
            bh.a("Initiated network parameters", LogTag);


            // 1. Parallel sampling of the sociability of each program
            Parallel.For(0, programs.Count, index =>
            {
                Melvofen_CA_Program program = programs[index];
                Random programRandom = new Random(seed + 86 * index);
                // The draw, which lies in [0, 1), goes to ParameterAt on the program's jz member.
                double sociability = program.jz.ParameterAt(programRandom.NextDouble());
                program._Sociability = sociability;
            });

            // num2 starts at 91 and becomes the largest radius: radii 50 and 120 give 120, while
            // radii that are all below 91 leave 91.
            int num2 = 91;

            foreach (Melvofen_CA_AgentType item in agentTypes)
            {
                int radius = item._SociabilityDefaults._PersonalSpaceRange;
                if (radius > num2)
                {
                    num2 = radius;
                }
            }
            bh.a("Get Max Radius", LogTag);

            // environment.e receives the seed before the ground mesh and the cell dictionary are
            // built.
            environment.e(seed);
            
            // Construct Ground
            Mesh g = environment.a(environment._Ground);
            bh.a("Computed Ground", LogTag);

            // ad collects every agent in type order; d maps each gate's ka value to its agents
            // across all types.
            List<Melvofen_CA_AgentInstance> ad = new List<Melvofen_CA_AgentInstance>();
            Dictionary<int, List<Melvofen_CA_AgentInstance>> d = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();

            //4. INITIALIZATION OF AGENTS
            Dictionary<int, GroundCellClass> dictionary = environment.b(g, programs, num2, environment._MilieuDefaults._AgentCharacter);

            // The dictionary built just above from g, the programs, num2 and the agent character
            // is passed unchanged to the simulation.
            bh.a("Complete ambient", LogTag);
            for (int j = 0; j < agentTypes.Count; j++)
            {
                // dictionary2 groups one type's agents by key before they are merged into d.
                Dictionary<int, List<Melvofen_CA_AgentInstance>> dictionary2 = new Dictionary<int, List<Melvofen_CA_AgentInstance>>();
                List<Melvofen_CA_AgentInstance> list = new List<Melvofen_CA_AgentInstance>();
                for (int x = 0; x < agentTypes[j]._Count; x++)
                {
                    Melvofen_CA_AgentType agentType = agentTypes[j];
                    // Each agent receives the type, the ground mesh g, the seed, its type index j
                    // and its index x within that type.
                    Melvofen_CA_AgentInstance agent = new Melvofen_CA_AgentInstance(agentType, g, seed, j, x);
                    // The first agent with a given key creates that key's list.
                    if (!dictionary2.ContainsKey(agent._Characteristics._Gate.ka))
                    {
                        dictionary2.Add(agent._Characteristics._Gate.ka, new List<Melvofen_CA_AgentInstance>
                        {
                            agent
                        });
                    }
                    else
                    {
                        dictionary2[agent._Characteristics._Gate.ka].Add(agent);
                    }
                    list.Add(agent);
                }
                foreach (int key2 in dictionary2.Keys)
                {
                    if (!d.ContainsKey(key2))
                    {
                        // The first list for a key is stored in d as is, and later types append to
                        // that list.
                        d.Add(key2, dictionary2[key2]);
                    }
                    else
                    {
                        d[key2].AddRange(dictionary2[key2]);
                    }
                }
                // ad keeps creation order; the shuffle only affects the lists in d.
                ad.AddRange(list);
            }
            bh.a("Complete process -> Agent Type and Instance", LogTag);

            // One Random serves every key in d, so each list's draws depend on what the lists
            // visited earlier consumed.
            Random random = new Random(seed);
            foreach (int key3 in d.Keys)
            {
                // Each gate list is passed to global::i.b together with the shared random.
                global::i.b(d[key3], random);
            }
            bh.a("Complete Shaffle", LogTag);
            // 5. Simulation initialization
            bh.a("Start process -> Simulation", LogTag);
            // The simulation is built inline from the cell dictionary, the gate lists, the
            // environment, the programs with their sampled sociability, the seed and the defaults.
            DA.SetData(
                simulationOutParam,
                new Melvofen_CA_Simulation(dictionary, d, environment, programs, seed, simulationDefaults)
                );
            // The grid output is the same mesh g that the agents and the cell dictionary were
            // built on.
            DA.SetData(gridOutParam, g);
            DA.SetDataList(
                agentsOutParam,
                ad
                );
            bh.a("Complete process -> Simulation", LogTag);
        }
        #endregion
        protected override void BeforeSolveInstance()
        {
            // The version text under the component is refreshed before each solve.
            this.Message = GetVersion();
            // bk is reassigned from GetUnits before every solve, and SolveInstance reads it to
            // build the defaults.
            bk = GetUnits();
            bh.a("Before solve instance", LogTag);
        }

        protected override void AfterSolveInstance()
        {
            // Logs the step and then runs the base class's post-solve handling.
            bh.a("Compline", LogTag);
            base.AfterSolveInstance();
        }

        #region Base handling
        /// <summary>
        /// These indexes are filled by the Register methods and read in SolveInstance and at
        /// output, so they are valid only after registration.
        /// </summary>
        private int createParam;
        private int agentTypesParam;
        private int programsParam;
        private int environmentParam;
        private int seedParam;
        private int settingsParam;
        private int simulationOutParam;
        private int agentsOutParam;
        private int gridOutParam;
        #endregion
    }
}
