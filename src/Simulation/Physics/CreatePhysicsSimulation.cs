using System;
using Eto.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using BellaNex.CustomObjectClasses;
using BellaNex.DefaultParameters;
using BellaNex.Properties;
using BellaNex.Templates;
using SixLabors.ImageSharp.Processing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Grasshopper.Kernel.Parameters;

namespace BellaNex.Simulation.Physics
{
    public class CompilePhysicsSimulation : Melvofen_ComponentTemplate
    {
        //_________________________________________________________________________________________________
        //___________________Fields________________________________________________________________________
        //_________________________________________________________________________________________________
        #region Fields
        private int _Index_Defaults;
        private int _Index_AgentTypes;
        private int _Index_Programs;
        private int _Index_Environment;
        private int _Index_Seed;
        private int _Index_SimulationDefaults;
        private int _Index_Output_Simulation;
        private int _Index_Output_Agents;
        private int _Index_Paths;
        #endregion Fields

        //_________________________________________________________________________________________________
        //___________________Constructor___________________________________________________________________
        //_________________________________________________________________________________________________
        #region Constructor
        public CompilePhysicsSimulation() : base(_WindowName, _NickName, _Description, _SubCategoryName, _Id)
        {
            m_Component = this;
        }//Constructor
        #endregion Constructor

        //_________________________________________________________________________________________________
        //___________________Attributes____________________________________________________________________
        //_________________________________________________________________________________________________
        #region Attributes
        public override void CreateAttributes()
        {
            m_attributes = new Grasshopper_CustomSliderButton_Attribute(this);
        }//CreateAttributes
        #endregion Attributes

        //_________________________________________________________________________________________________
        //___________________Register Params_______________________________________________________________
        //_________________________________________________________________________________________________
        #region Register Params
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            _Index_Environment = pManager.AddGenericParameter(
                "Environment", 
                "Env", 
                "Environment. This is the world for the simulation in which Actors exist and interact.", 
                GH_ParamAccess.item);

            _Index_AgentTypes = pManager.AddGenericParameter(
                "Agent Types List",
                "AgentTypes",
                "List Of Agent Types. The list of agent types that will exist inside the simulation. Use the Actor components to create specific Agent Types",
                GH_ParamAccess.list);

            _Index_Programs = pManager.AddGenericParameter(
                "Programs List",
                "Programs",
                "List Of Programs. The programs to be assigned to the agent types. Use the Program components to create programs.",
                GH_ParamAccess.list);

            _Index_Seed = pManager.AddIntegerParameter(
                "Seed",
                "S",
                "Simulation seed. This provides control over repeatable simulation results. Keep " +
                "in mind that results can differ when running on other machines, depending on their hardware",
                GH_ParamAccess.item,
                86000);

            _Index_Defaults = pManager.AddBooleanParameter(
                "Defaults", 
                "Defaults?", 
                "Use default values for the simulation? If you want to use custom simulation defaults, " +
                "provide them below, otherwise, set this toggle to false.",
                GH_ParamAccess.item,
                true);

            _Index_SimulationDefaults = pManager.AddGenericParameter(
                "Simulation Defaults", 
                "SimDefaults", 
                "Simulation Defaults. A custom defaults object governing the configuration of the " +
                "default values for this simulation",
                GH_ParamAccess.item);

            pManager[_Index_SimulationDefaults].Optional = true;

            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }//for each input parameter

        }//Register Input parameters

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            _Index_Output_Simulation =
                pManager.AddGenericParameter(
                    "Simulation Object", 
                    "Simulation", 
                    "Simulation Object. The compiled physics simulation, to be run by the run components", 
                    GH_ParamAccess.item);

            _Index_Output_Agents = pManager.AddGenericParameter(
                "Agents List (Starting Agents)", 
                "Agents", 
                "Agents List. The agent instances, with their set intial conditions, in their starting positions. Can be viewed by Populating Definition components. Not necessary for running the simulation itself.", 
                GH_ParamAccess.list);

            _Index_Paths =
                pManager.AddGenericParameter("Path Network", "Paths",
                    "Path Network. The path network that agents use to reach their targets. This is " +
                    "the Grasshopper-visible representation of the path network. The network itself will " +
                    "be created as a subobject of the simulation object and therefore will not need to be " +
                    "re-calculated when running the simulation.", 
                    GH_ParamAccess.item);

        }//Register Output Parameters
        #endregion Register Params

        //_________________________________________________________________________________________________
        //___________________Pre-Validation________________________________________________________________
        //_________________________________________________________________________________________________
        #region Pre-Validation
        protected override void BeforeSolveInstance()
        {
            m_Units = GetUnits();
            PP_UpdateConsole("Preparing simulation compiler ...", "Pre-Validation");
            this.Message = GetVersion();
        }//Before Solve Instance

        #endregion Pre-Validation

        //_________________________________________________________________________________________________
        //___________________Logic_________________________________________________________________________
        //_________________________________________________________________________________________________
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool defaults_Toggle = false;

            // 1) Environment & collections
            var agentTypes = new List<Melvofen_Physics_AgentType>();
            var programs = new List<Melvofen_Physics_Program>();
            var environment3 = new Melvofen_Physics_Environment();
            int seed = 0;
            Melvofen_Physics_SimulationDefaults simulationDefaults = new Melvofen_Physics_SimulationDefaults(m_Units);

            PP_UpdateConsole($"Initializing inputs ...");
            PP_UpdateConsole($"Fetching environment ...");

            // 2) Pull data in
            if (!DA.GetData(_Index_Defaults, ref defaults_Toggle)) return;
            if (!DA.GetDataList(_Index_AgentTypes, agentTypes)) return;
            if (!DA.GetDataList(_Index_Programs, programs)) return;
            if (!DA.GetData(_Index_Environment, ref environment3)) return;
            if (!DA.GetData(_Index_Seed, ref seed)) return;

            DA.GetData(_Index_SimulationDefaults, ref simulationDefaults);

            PP_UpdateConsole($"Component preconditions met ...");

            if (agentTypes.Count.IsEqual(0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"List of AgentTypes is empty. Cannot comple simulation without agents!");
                return;
            }
            if (agentTypes.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"AgentTypes list contains empty entries.Cannot comple simulation with broken agents!");
                return;
            }
            if (programs.Count.IsEqual(0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"List of Programs is empty. Cannot comple simulation without a program for agents!");
                return;
            }
            if (programs.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"Programs list contains empty entries.Cannot comple simulation with broken Programs!");
                return;
            }
            if (seed <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"Seed is empty. Cannot comple simulation without a seed!");
                return;
            }
            if (defaults_Toggle.IsFalse())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    $"Cannot generate a simulation without default values!");
                return;
            }

            PP_UpdateConsole($"Computing compound path network ...");
            // 3) Build global path network

            var branchedPaths = environment3.G_ComputeBranchedNetwork(
                programs, 
                simulationDefaults._PathOffset);

            var pathNetwork = new Melvofen_PathNetwork(branchedPaths);

            // 4) Seed programs
            for (int p = 0; p < programs.Count; p++)
            {
                programs[p].H_ComputeUtility(seed + p);
            }

            PP_UpdateConsole($"Seeding Environment Grid ...");

            // 5) Environment grid
            var cachedGrid = environment3.I_TileInformation();
            environment3.R_CreateAgentGrid(seed);

            double influenceRadiusPos = simulationDefaults._ProgramSociabilityRadius;
            int influenceRadiusInt = simulationDefaults._ProgramSociabilityInfluence;

            double influenceRadius = influenceRadiusPos * MasterConverters.SceneUnitScale;

            PP_UpdateConsole($"Computing Program Influence ...");

            pathNetwork.ComputeProgramInfluence(programs, influenceRadiusPos, influenceRadius, influenceRadiusInt);
            pathNetwork.FinalizeNetwork();

            // 6) Agent creations

            PP_UpdateConsole($"Creating Agent Instances ...");

            //Creates a list of all agents
            var allAgents = new List<Melvofen_Physics_AgentInstance>();


            //This creates a list of agents, organized by their gates. The target is only calculated once per gate that an agent type has. 
            //This speeds up the computation of agent positions and targets significantly, assuming users are port on their gate definitions.
            Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentsByStart = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();

            for (int t = 0; t < agentTypes.Count; t++)
            {
                //Dictionary to cache the paths by start, target, and awareness
                var pathCache = new Dictionary<Tuple<Point3d, Point3d, double>, List<Point3d>>();

                //This creates a list of agents, organized by their gates. The target is only calculated once per gate that an agent type has. 
                //This speeds up the computation of agent positions and targets significantly, assuming users are port on their gate definitions.
                Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> agentTypeByStart = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();

                //a list of all agents of a specific type.
                var agentsOfType = new List<Melvofen_Physics_AgentInstance>();

                //this is the agent type from which we will copy for all agents of this type in this iteration
                var agentType = agentTypes[t];

                for (int a = 0; a < agentType._Count; a++)
                {
                    //creation
                    var agentInstance = new Melvofen_Physics_AgentInstance(agentType, seed, t, a, pathNetwork);

                    //pathing
                    var currentStart = agentInstance._Characteristics._Gate._Location;
                    //Loop through each target (made into Melvofen_Point to represent their actual locations).
                    for (int i = 0; i < agentInstance._Characteristics._Targets.Count; i++)
                    {
                        var currentTarget = agentInstance._Characteristics._Targets[i]._Location;

                        //Creates a tuple with the branch start, target, and awareness for the key of the pathCache.
                        Tuple<Point3d, Point3d, double> tuple = new Tuple<Point3d, Point3d, double>(currentStart, currentTarget,
                            agentInstance._Characteristics._Awareness);

                        //Here we check to see if the target of the agent has already been calculated
                        if (pathCache.ContainsKey(tuple))
                        {
                            //If it has, then retrive the path form the path cache dictionary
                            var path_Old = pathCache[tuple];
                            //Since lists are objects, the path has to be **stored** in the new agent. This ADDS all the points in the cached path to the new agent's path.
                            agentInstance._Characteristics.CH_Path.AddRange(path_Old);
                        }//if agent targets contains key
                        else
                        {
                            //The below is a twisted if-else that serves as a failsafe. 
                            //The catch section of this if-else is the fail-safe. if the agent fails to find a path, then we straight up grab a path between the old and new points
                            //this is not ideal, because it will lead to agents walking through walls, potentially, in a super saddenning way.
                            //hopefully, this never triggers. At the moment, it would be very random. The AgentInstance checks to see if the agent's path has fewer than 3 nodes,
                            //once agents are made, and throws a Runtime Warning.
                            List<Point3d> path_New;
                            try
                            {
                                //See that magic number at the end, adding a tolerance value? Def need to find a better spot to do that.
                                var creationTolerance = agentInstance._Characteristics._Awareness * pathNetwork._RoomResolutionThreshold;
                                path_New = pathNetwork.BranchCalculate(currentStart, currentTarget, creationTolerance, 0.01);
                            }//try
                            catch
                            {
                                //this means that we couldnt' create a path, so we'll directly create one straight away.
                                path_New = pathNetwork.GeneratePathWithInterpolatedPoints(currentStart, currentTarget);
                            }//Catch
                            agentInstance._Characteristics.CH_Path.AddRange(path_New);
                            //We then add the newly calculated value to the dictionary.
                            pathCache.Add(tuple, path_New);
                        }//else


                        //We're gonna start moving from the current target to the next target, so we store that off here.
                        currentStart = currentTarget;
                    }//for each target

                    //This overrides the original default position of the agent by assigning them a starting point that is close to their first node in 
                    //their path.
                    agentInstance._State.Position = agentInstance._Characteristics.CH_Path[0];
                    agentInstance._State._CurrentVelocity = agentInstance._Characteristics.CH_Path[0] - agentInstance._Characteristics._Gate._Location;
                    agentInstance._State._CurrentVelocity.Unitize();

                    //This creates the gates, and by extension targeting behavior.
                    if (!agentTypeByStart.ContainsKey(agentInstance._Characteristics._Gate._Location))
                    {
                        agentTypeByStart.Add(agentInstance._Characteristics._Gate._Location,
                            new List<Melvofen_Physics_AgentInstance> { agentInstance });
                    }//if not contains key
                    else
                    {
                        agentTypeByStart[agentInstance._Characteristics._Gate._Location].Add(agentInstance);
                    }//else

                    agentsOfType.Add(agentInstance);
                }//for agents of type

                foreach (var gateLocation in agentTypeByStart.Keys)
                {
                    if (!agentsByStart.ContainsKey(gateLocation))
                    {
                        agentsByStart.Add(gateLocation, agentTypeByStart[gateLocation]);
                    }//if
                    else
                    {
                        agentsByStart[gateLocation].AddRange(agentTypeByStart[gateLocation]);
                    }//else
                }//for each key

                allAgents.AddRange(agentsOfType);
            }//for agent type

            //7) Build spatial indices

            //Obstacles
            var obstacleTree = new RTree();
            for (int i = 0; i < environment3._Obstacles.Count; i++)
            {
                var bb_Obstacle = environment3._Obstacles[i].GetBoundingBox(false);
                
                obstacleTree.Insert(bb_Obstacle, i);
            }//for each obstacle

            environment3._Tree_Obstacles = obstacleTree;

            // Gates
            var gateTree = new RTree();
            for (int gateIndex = 0; gateIndex < programs.Count; gateIndex++)
            {
                gateTree.Insert(programs[gateIndex]._Location, gateIndex);
            }//for each gate
            environment3._Tree_ProgramLocations = gateTree;

            PP_UpdateConsole($"Shuffling Agents ...");

            //for each agent type, shuffle the list.
            var shuffler = new System.Random(seed);
            foreach (var gate in agentsByStart.Keys)
            {
                agentsByStart[gate].Shuffle(shuffler);
            }//for each agent type

            PP_UpdateConsole($"Creating Compiled Simulation Object ...");

            var simulation =
                new Melvofen_Physics_Simulation(
                    pathNetwork,
                    cachedGrid,
                    agentsByStart,
                    environment3,
                    programs,
                    seed,
                    simulationDefaults);

            PP_UpdateConsole($"Outputting Compiled Simulation ...");

            DA.SetData(_Index_Output_Simulation, simulation);
            DA.SetDataList(_Index_Output_Agents, allAgents);
            DA.SetData(_Index_Paths, pathNetwork);

        }//SolveInstance

        #region Post-Validation
        protected override void AfterSolveInstance()
        {
            PP_UpdateConsole("Baking compiled simulation ...", "Post-Validation");

            base.AfterSolveInstance();

        }//After Solve Instance

        #endregion Post-Validation

        //_________________________________________________________________________________________________
        //___________________Utilities_____________________________________________________________________
        //_________________________________________________________________________________________________

        #region Metadata
        public override IEnumerable<string> Keywords => new[]
        {
            "Physics",
            "Simulation"
        };
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => Resources.Icon_Simulation_Physics12;
        public override Guid ComponentGuid => new Guid("51D3EA6C-B716-40D6-8B04-64C306F3FDF0");
        #endregion Metadata
    }//Component
}//NameSpace 
