/*
 * Builds a ready-to-run agent simulation inside Grasshopper from agent types, programs, an
 * environment, a seed and optional defaults, and outputs the simulation, every created agent and
 * the path network. SolveInstance first reads and checks the inputs. It then builds a path network
 * from the environment's neighbour points, samples each program's sociability from the seed,
 * applies that influence and builds the graph. Next it creates agents type by type and routes each
 * one through its targets, reusing legs it has already computed. Finally it attaches spatial
 * indexes to the environment, shuffles each gate's agents with a seeded Random and passes all of
 * this to the simulation constructor. The index fields are assigned during parameter registration
 * and read in SolveInstance, so registration has to run first.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

using System.Drawing;
using System.Collections.Generic;
using BellaNex.Domain.Physics;
using System.Linq;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Infrastructure.Grasshopper;

namespace BellaNex.Components.Physics
{

    public class CompilePhysicsSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// These hold the positions the parameter managers return at registration; SolveInstance
        /// reads and writes data only through them, so adding or reordering parameters stays
        /// consistent as long as each index is taken from its own Add call.
        /// </summary>
        private int agentArrayChangedIndex, agentTypesIndex, programsIndex, environmentIndex, simulationOuterSeedIndex, simulationDefaultsIndex, simulationIndex, agentsIndex, pathIndex;

        public CompilePhysicsSimulation() : base(
            Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Name,
            Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Nickname,
            Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Description,
            Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Category,
            Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Subcategory
            )
        {
            InitializeComponentState(false, false);
        }

        public override void CreateAttributes()
        {
            this.m_attributes = new NetworkComponentAttributes2(this);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The default is false, and SolveInstance stops with an error while this is false, so
            // the component produces no output until the toggle is set to true.
            agentArrayChangedIndex = pManager.AddBooleanParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Description,
                GH_ParamAccess.item,
                false
                );
            agentTypesIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentTypes_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentTypes_NickName,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_AgentTypes_Description,
                GH_ParamAccess.list
                );

            programsIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Programs_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Programs_NickName,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Programs_Description,
                GH_ParamAccess.list
                );
            environmentIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Environment_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Environment_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Environment_Description,
                GH_ParamAccess.item
                );
            // The default seed of 0 also fails validation (runIndex must be at least 1), so a
            // positive seed must be supplied before anything is built.
            simulationOuterSeedIndex = pManager.AddIntegerParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Seed_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Seed_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Seed_Description,
                GH_ParamAccess.item,
                0
                );
            simulationDefaultsIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Defaults_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Defaults_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Defaults_Description,
                GH_ParamAccess.item
                );
            // When this runs, the last registered input is the defaults parameter, so it is the
            // only optional input; every other input must supply data.
            pManager[pManager.ParamCount - 1].Optional = true;
            // This loop applies to every input registered above, so any input added later gets the
            // faint wire style automatically.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The outputs are the compiled simulation, the flat list of all agents across types
            // and the path network that was used to route them.
            simulationIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Simulation_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Simulation_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Simulation_Description,
                GH_ParamAccess.item
                );
            agentsIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Agents_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Agents_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Agents_Description,
                GH_ParamAccess.list
                );
            pathIndex = pManager.AddGenericParameter(
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Path_Name,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Path_Nickname,
                Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Path_Description,
                GH_ParamAccess.item
                );
        }

        protected override void BeforeSolveInstance()
        {
            // The template preparation runs before the log entry, so anything the template resets
            // happens before this solve is recorded.
            PrepareBeforeSolveInstance(false);
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Melvofen_ComponentTemplate_Log_BeforeSolveInstance, Melvofen_Archive_v1_1_0_Texts.Melvofen_ComponentTemplate_Log_BeforeSolveInstanceTag);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_StartedSolveInstance, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_InitializingComponentData, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);
            List<Melvofen_Physics_AgentType> agentTypes = new List<Melvofen_Physics_AgentType>();
            List<Melvofen_Physics_Program> programs = new List<Melvofen_Physics_Program>();
            Melvofen_Physics_Environment environment = new Melvofen_Physics_Environment();
            int runIndex = 0;
            bool agentArrayChanged = false;
            // The defaults are first built from the model units so that, when the optional
            // defaults input is empty, GetData leaves these unit-based values in place.
            Melvofen_Physics_SimulationDefaults generalDefaults = new Melvofen_Physics_SimulationDefaults(ModelUnits);
            // If any required input fails to fetch, the method returns with no runtime message and
            // no outputs; only the defaults input is read without a check.
            if (!DA.GetData(agentArrayChangedIndex, ref agentArrayChanged)) return;
            if (!DA.GetDataList(agentTypesIndex, agentTypes)) return;
            if (!DA.GetDataList(programsIndex, programs)) return;
            if (!DA.GetData(environmentIndex, ref environment)) return;
            if (!DA.GetData(simulationOuterSeedIndex, ref runIndex)) return;
            DA.GetData(simulationDefaultsIndex, ref generalDefaults);
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_ExtractedComponentData, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);

            #region Component Const

            // The checks run in order and the first failure reports its error and ends the solve,
            // so only one problem is shown at a time.
            if (agentTypes.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_NoAgentTypesDetected);
                return;
            }
            // An input list can hold null entries even when its count is positive, so these are
            // rejected separately from an empty list.
            if (agentTypes.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_NullAgentTypesDetected);
                return;
            }
            if (programs.Count <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_NoProgramDetected);
                return;
            }
            if (programs.Contains(null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_NullProgramDetected);
                return;
            }
            // Zero and negative seeds are refused; runIndex later seeds the program sampling, the
            // noise level, each agent and the gate shuffle.
            if (runIndex <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_RunIndexZero);
                return;
            }
            // This acts as a gate: with valid data but the toggle off, nothing is rebuilt.
            if (agentArrayChanged == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_AgentsNotChanged);
                return;
            }
            #endregion

            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_ValidatedComponentData, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);
            /////////////// Path network creationf///
            Dictionary<Point3d, List<Point3d>> sortedPaths = environment.BuildPointNeighbours(programs, generalDefaults._PathOffset);
            Melvofen_PathNetwork pathNetwork = new Melvofen_PathNetwork(sortedPaths);
            // Each program gets its own seed, runIndex + k. For example, runIndex 5 with three
            // programs gives seeds 5, 6 and 7. Reordering the programs therefore changes which
            // program gets which seed, and neighbouring run indexes share seeds with an offset.
            for (int k = 0; k < programs.Count; k++)
            {
                programs[k].SampleSociability(runIndex + k);
            }
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_ExtractedPathData, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);

            //////////////// Schedule creation ///////
            pathNetwork.ApplyProgramInfluence(programs, generalDefaults._ProgramSociabilityInfluence);

            // The graph is built after sociability sampling and ApplyProgramInfluence have run on
            // the network; keep this order when inserting steps here.
            pathNetwork.BuildGraph();
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_CompiledPathNetwork, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);
            // The ground cells are built before the noise level is set from runIndex; both act on
            // the same environment instance that is later passed to the simulation.
            Dictionary<int, Melvofen_Physics_GroundCell> groundCells = environment.BuildGroundCells();
            environment.SetNoiseLevel(runIndex);
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_OuterSeed, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);
            /////////////// Agent creationf///
            Dictionary<Rhino.Geometry.Point3d, List<Melvofen_Physics_AgentInstance>> agentGates = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();
            // allAgents collects agents from every type in creation order, while agentGates groups
            // the same agents by spawn gate location across all types.
            List<Melvofen_Physics_AgentInstance> allAgents = new List<Melvofen_Physics_AgentInstance>();
            for (int attIndex = 0; attIndex < agentTypes.Count; attIndex++)
            {
                // This cache of computed legs is rebuilt for each agent type, so paths are reused
                // only between agents of the same type. The key is the start point, end point and
                // awareness, so two agents with equal awareness and the same leg share one search.
                Dictionary<Tuple<Point3d, Point3d, double>, List<Point3d>> preExistingPaths = new Dictionary<Tuple<Point3d, Point3d ,double>, List<Point3d>>(); // Spawn - Target - Awareness
                Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>> checkPreExistingGates = new Dictionary<Point3d, List<Melvofen_Physics_AgentInstance>>();
                List<Melvofen_Physics_AgentInstance> checkPreExistingAgents= new List<Melvofen_Physics_AgentInstance>();

                // The number of instances created for this type comes from the type's _Count; a
                // count of zero creates no agents and leaves no gates for this type.
                for (int agtIndex = 0; agtIndex < agentTypes[attIndex]._Count; agtIndex++)
                {
                    Melvofen_Physics_AgentType agentType = agentTypes[attIndex];
                    Melvofen_Physics_AgentInstance agentInstance = new Melvofen_Physics_AgentInstance(agentType, runIndex, attIndex, agtIndex);

                    // The route is built leg by leg: the start point begins at the gate and moves
                    // to each target in turn. For gate G with targets A and B, the legs are G to A
                    // and then A to B, cached under (G, A, awareness) and (A, B, awareness), and
                    // appended in that order to the agent's Path.
                    Point3d spawnLocation = agentInstance._Characteristics._Gate._Location;
                    for (int i = 0; i < agentInstance._Characteristics._Targets.Count; i++)
                    {
                        Point3d targetLocation = agentInstance._Characteristics._Targets[i]._Location;
                        Tuple<Point3d, Point3d, double> pathFingerprint = new Tuple<Point3d, Point3d, double>(spawnLocation, targetLocation, agentInstance._Characteristics._Awareness);
                        if (preExistingPaths.ContainsKey(pathFingerprint))
                        {
                            List<Point3d> path = preExistingPaths[pathFingerprint];
                            agentInstance._Characteristics.Path.AddRange(path);
                        }
                        else
                        {
                            List<Point3d> path;
                            try
                            {
                                // The weighted search uses the agent's awareness scaled by the
                                // network's average influence. If that search throws, the
                                // unweighted FindPath is used instead, and an exception from
                                // FindPath leaves SolveInstance.
                                double awareness = agentInstance._Characteristics._Awareness * pathNetwork.AverageInfluence;
                                path = pathNetwork.FindWeightedPath(spawnLocation, targetLocation, awareness);
                            }
                            catch
                            {
                                path = pathNetwork.FindPath(spawnLocation, targetLocation);
                            }
                            agentInstance._Characteristics.Path.AddRange(path);
                            // The cache stores the found list itself; later agents copy its points
                            // into their own Path through AddRange.
                            preExistingPaths.Add(pathFingerprint, path);
                        }
                        spawnLocation = targetLocation;
                    }
                    // This assumes the agent has at least one path point. The first point of the
                    // first leg becomes the initial destination.
                    agentInstance._State.Destination = agentInstance._Characteristics.Path[0];
                    // The starting heading is the direction from the gate to the first waypoint.
                    // If the two points coincide, the vector is zero and Unitize leaves it zero.
                    agentInstance._State._CurrentVelocity = agentInstance._Characteristics.Path[0] - agentInstance._Characteristics._Gate._Location;
                    agentInstance._State._CurrentVelocity.Unitize();

                    // Within one type, agents are grouped by the exact gate point, so gates count
                    // as the same only when their coordinates match exactly.
                    if (checkPreExistingGates.ContainsKey(agentInstance._Characteristics._Gate._Location) == false)
                    {                        
                        checkPreExistingGates.Add(agentInstance._Characteristics._Gate._Location, new List<Melvofen_Physics_AgentInstance>() { agentInstance });
                    }
                    else
                    {
                        checkPreExistingGates[agentInstance._Characteristics._Gate._Location].Add(agentInstance);
                    }
                    checkPreExistingAgents.Add(agentInstance);
                }

                // This type's gate groups are merged into the shared dictionary. At a gate used by
                // several types, agents of earlier types come before later ones until the shuffle
                // below.
                foreach (Point3d key in checkPreExistingGates.Keys)
                {
                    if (agentGates.ContainsKey(key) == false)
                    {
                        agentGates.Add(key, checkPreExistingGates[key]);
                    }
                    else
                    {
                        agentGates[key].AddRange(checkPreExistingGates[key]); // All spawn gates found in this iteration are added to the totatl spawn gate dictionary
                    }
                }

                allAgents.AddRange(checkPreExistingAgents);
            }


            // Rtree ENV bounding boxes
            RTree obstacleRtree = new RTree();
            // Each surface's bounding box is stored with its list index as the id, so a hit in the
            // tree maps straight back to environment.Surfaces[i].
            for (int i = 0; i < environment.Surfaces.Count; i++)
            {
                BoundingBox bbox = environment.Surfaces[i].GetBoundingBox(false);
                obstacleRtree.Insert(bbox, i);
            }
            environment.SurfaceIndex = obstacleRtree;

            // Program locations are indexed by their position in the programs list, the same order
            // used for the sociability seeds.
            RTree targetRtree = new RTree();
            for (int i = 0; i < programs.Count; i++)
            {
                targetRtree.Insert(programs[i]._Location, i);
            }
            environment.PointIndex = targetRtree;

            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_CompiledEnvironment, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);

            // Agent Acitvation
            Random innerSeededAgentRandom = new Random(runIndex);
            // One Random seeded with runIndex is shared by all gates, so the order each gate's
            // agents are released in depends on the seed and on how many gates were shuffled
            // before it.
            foreach (Point3d key in agentGates.Keys)
            {
                GeometryHelpers.Shuffle<Melvofen_Physics_AgentInstance>(agentGates[key], innerSeededAgentRandom); 
            }
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_ActivatedAgents, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);

            // Simulation creation
            Melvofen_Physics_Simulation simulation = new Melvofen_Physics_Simulation(pathNetwork, groundCells, agentGates, environment, programs, runIndex, generalDefaults);
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_CompiledSimulation, Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Log_Tag);

            #region Component Output
            // These outputs are written only when every check above passed; every earlier return
            // leaves all three outputs empty.
            DA.SetData(simulationIndex, simulation);
            DA.SetDataList(agentsIndex, allAgents);
            DA.SetData(pathIndex, pathNetwork);

            #endregion

            return;
        }

        protected override void AfterSolveInstance()
        {
            // The log entry is written before the base implementation runs, so it is recorded
            // ahead of any work the base class does after solving.
            MessageLog.Write(Melvofen_Archive_v1_1_0_Texts.Melvofen_ComponentTemplate_Log_AfterSolveInstance, Melvofen_Archive_v1_1_0_Texts.Melvofen_ComponentTemplate_Log_AfterSolveInstanceTag);
            base.AfterSolveInstance();
        }

        public override IEnumerable<string> Keywords
        {
            get
            {
                // These search terms come from the text resources, like the names and descriptions
                // used at registration.
                return new string[]
                {
                        Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Keyword1,
                        Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Keyword2
                };
            }
        }

        /// <summary>
        /// Primary exposure places the component in the first group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The toolbar icon is loaded from the embedded project resources.
                return BellaNex.Properties.Resources.ResourceImage33;
            }
        }

        public override Guid ComponentGuid
        {
            // The GUID is parsed from a text resource, and new Guid throws if that text is not a
            // valid GUID. Grasshopper matches saved definitions to components by this value, so it
            // must stay the same.
            get { return new Guid(Melvofen_Archive_v1_1_0_Texts.Simulation_Physics_CompilePhysicsSimulation_Guid); }
        }

    }
}
