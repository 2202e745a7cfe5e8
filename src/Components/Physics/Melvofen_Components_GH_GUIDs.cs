namespace BellaNex.Components.Physics
{
    /// <summary>
    /// Parameter texts of the Construct Physics Environment component.
    /// </summary>
    internal static class Melvofen_Components_GH_GUIDs
    {
        /// <summary>
        /// Each parameter has a Name, a NickName and a Descr. The environment component passes all
        /// three to its Add*Parameter calls.
        /// </summary>
        internal const string PedSim_Physics_Environment_Input_SpeedDistribution_Name = "SpeedDistribution";
        internal const string PedSim_Physics_Environment_Input_SpeedDistribution_NickName = "SpeedDistribution";
        internal const string PedSim_Physics_Environment_Input_SpeedDistribution_Descr = "Speed distribution of the environment (its sociability).";

        internal const string PedSim_Physics_Environment_Input_Objects_Name = "Objects";
        internal const string PedSim_Physics_Environment_Input_Objects_NickName = "Objects";
        /// <summary>
        /// The component checks this rule: Breps must be solid and curves must be closed.
        /// </summary>
        internal const string PedSim_Physics_Environment_Input_Objects_Descr = "Obstacles: Breps (3d) or closed planar Curves (2d).";

        internal const string PedSim_Physics_Environment_Input_Boundary_Name = "Boundary";
        internal const string PedSim_Physics_Environment_Input_Boundary_NickName = "Boundary";
        internal const string PedSim_Physics_Environment_Input_Boundary_Descr = "Closed boundary curve of the environment.";

        internal const string PedSim_Physics_Environment_Input_Milieu_Name = "Milieu";
        internal const string PedSim_Physics_Environment_Input_Milieu_NickName = "Milieu";
        /// <summary>
        /// The component validates month and time of day from the milieu.
        /// </summary>
        internal const string PedSim_Physics_Environment_Input_Milieu_Descr = "Optional milieu defaults (month, time of day, noise, grid size).";

        internal const string PedSim_Physics_Environment_Input_Ruleset_Name = "Ruleset";
        internal const string PedSim_Physics_Environment_Input_Ruleset_NickName = "Ruleset";
        /// <summary>
        /// Rulesets and external data are optional and get flattened into single lists.
        /// </summary>
        internal const string PedSim_Physics_Environment_Input_Ruleset_Descr = "Optional rulesets.";

        internal const string PedSim_Physics_Environment_Input_ExternalData_Name = "ExternalData";
        internal const string PedSim_Physics_Environment_Input_ExternalData_NickName = "ExternalData";
        internal const string PedSim_Physics_Environment_Input_ExternalData_Descr = "Optional external data.";

        /// <summary>
        /// Single item output carrying the built environment.
        /// </summary>
        internal const string PedSim_Physics_Environment_Outputs_Environment_Name = "PhysicsEnvironment";
        internal const string PedSim_Physics_Environment_Outputs_Environment_NickName = "PhysicsEnvironment";
        internal const string PedSim_Physics_Environment_Outputs_Environment_Descr = "The physics environment.";
    }
}
