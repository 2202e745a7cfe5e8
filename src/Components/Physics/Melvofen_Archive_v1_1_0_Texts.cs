namespace BellaNex.Components.Physics
{
    /// <summary>
    /// Display texts, log texts and guid of the Compile Physics Simulation component.
    /// The parameter texts are those of the v1.1 copy of the component (Simulation/Physics/CreatePhysicsSimulation.cs).
    /// </summary>
    internal static class Melvofen_Archive_v1_1_0_Texts
    {
        /// <summary>
        /// Canvas texts of the component; name and nickname are identical.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Name = "Compile Physics Simulation";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Nickname = "Compile Physics Simulation";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Description = "Compiles a physics simulation from agent types, programs and a physics environment into a simulation that can be run.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Category = "BellaNex";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Subcategory = "Physics";
        /// <summary>
        /// Grasshopper finds saved instances by this guid, so the string must stay unchanged.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Guid = "51D3EA6C-B716-40D6-8B04-64C306F3FDF0";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Keyword1 = "Physics";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Keyword2 = "Simulation";

        /// <summary>
        /// Toggle input: according to its description and the log text below, compiling happens
        /// only when it is true.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Name = "AgentArrayChanged";
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Nickname = "AgentArrayChanged";
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentArrayChanged_Description = "Set to true to compile the simulation.";
        /// <summary>
        /// The inputs for agent types and programs take lists; the log texts below reject them when
        /// empty or when they hold null entries.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentTypes_Name = "Agent Types List";
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentTypes_NickName = "AgentTypes";
        internal const string Simulation_Physics_CompilePhysicsSimulation_AgentTypes_Description = "List Of Agent Types. The list of agent types that will exist inside the simulation. Use the Actor components to create specific Agent Types";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Programs_Name = "Programs List";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Programs_NickName = "Programs";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Programs_Description = "List Of Programs. The programs to be assigned to the agent types. Use the Program components to create programs.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Environment_Name = "Environment";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Environment_Nickname = "Env";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Environment_Description = "Environment. This is the world for the simulation in which Actors exist and interact.";
        /// <summary>
        /// The description notes that the same seed can still give different results on other
        /// hardware.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Seed_Name = "Seed";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Seed_Nickname = "S";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Seed_Description = "Simulation seed. This provides control over repeatable simulation results. Keep in mind that results can differ when running on other machines, depending on their hardware";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Defaults_Name = "Simulation Defaults";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Defaults_Nickname = "SimDefaults";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Defaults_Description = "Simulation Defaults. A custom defaults object governing the configuration of the default values for this simulation";
        /// <summary>
        /// Output texts. The agents list is informational only and is not needed to run the
        /// simulation.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Simulation_Name = "Simulation Object";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Simulation_Nickname = "Simulation";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Simulation_Description = "Simulation Object. The compiled physics simulation, to be run by the run components";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Agents_Name = "Agents List (Starting Agents)";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Agents_Nickname = "Agents";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Agents_Description = "Agents List. The agent instances, with their set intial conditions, in their starting positions. Can be viewed by Populating Definition components. Not necessary for running the simulation itself.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Path_Name = "Path Network";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Path_Nickname = "Paths";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Path_Description = "Path Network. The path network that agents use to reach their targets.";

        /// <summary>
        /// Tag shared by the compile log entries. The texts that follow appear in the order of the
        /// compile steps.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_Tag = "CompilePhysicsSimulation";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_StartedSolveInstance = "Started solve instance.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_InitializingComponentData = "Initializing component data.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_ExtractedComponentData = "Extracted component data.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_ValidatedComponentData = "Validated component data.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_ExtractedPathData = "Extracted path data.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_CompiledPathNetwork = "Compiled path network.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_OuterSeed = "Seeded environment.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_CompiledEnvironment = "Compiled environment.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_ActivatedAgents = "Activated agents.";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_CompiledSimulation = "Compiled simulation.";
        /// <summary>
        /// Failure texts, paired as "list empty" and "list has null entries" for agent types and
        /// for programs.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_NoAgentTypesDetected = "List of AgentTypes is empty. Cannot compile simulation without agents!";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_NullAgentTypesDetected = "AgentTypes list contains empty entries. Cannot compile simulation with broken agents!";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_NoProgramDetected = "List of Programs is empty. Cannot compile simulation without a program for agents!";
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_NullProgramDetected = "Programs list contains empty entries. Cannot compile simulation with broken Programs!";
        /// <summary>
        /// Reported when the seed is empty.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_RunIndexZero = "Seed is empty. Cannot compile simulation without a seed!";
        /// <summary>
        /// Tells the user that compiling waits until the toggle is set to true.
        /// </summary>
        internal const string Simulation_Physics_CompilePhysicsSimulation_Log_AgentsNotChanged = "AgentArrayChanged is false: set it to true to compile the simulation.";

        /// <summary>
        /// Message and tag pairs for the template's before-solve and after-solve log entries.
        /// </summary>
        internal const string Melvofen_ComponentTemplate_Log_BeforeSolveInstance = "Before solve instance";
        internal const string Melvofen_ComponentTemplate_Log_BeforeSolveInstanceTag = "BeforeSolveInstance";
        internal const string Melvofen_ComponentTemplate_Log_AfterSolveInstance = "After solve instance";
        internal const string Melvofen_ComponentTemplate_Log_AfterSolveInstanceTag = "AfterSolveInstance";
    }
}
