namespace BellaNex.Components
{
    // Ribbon names of the plug-in's components.
    internal static class Melvofen_Wordings
    {
        internal const string Melvofen = "Melvofen";
        internal const string Construct = "Construct";
    }

    /// <summary>
    /// The plug-in name matches Melvofen_Wordings.Melvofen, so both must change together.
    /// </summary>
    internal static class PluginInfo
    {
        internal const string Melvofen_PluginName = "Melvofen";
    }

    // Output names (Name / NickName) of the CA agent type.
    internal static class Melvofen_Component
    {
        internal const string CAAgent = "CA Agent";
    }

    /// <summary>
    /// Same agent name as Melvofen_Component.CAAgent but without the space, for places that need a
    /// single token.
    /// </summary>
    internal static class Melvofen_CA_Wordings
    {
        internal const string CAAgent = "CAAgent";
    }

    // Names and descriptions of the components and their parameters.
    internal static class Melvofen_ComponentDescriptions
    {
        /// <summary>
        /// Texts for the CA environment component. Each nested class below covers one input
        /// parameter, in the order Mode, Geometry, Obstacles, Milieu, Ruleset, External Data, and
        /// is followed by the single output.
        /// </summary>
        internal static class CAEnvironment
        {
            internal const string t_Main_Nickname = "Construct CA Environment";
            internal const string t_Sub_Category = "CA Environment";
            internal const string t_Description = "Constructs the environment of a Cellular Automata (CA) simulation: its ground, obstacles, milieu, rulesets and external data.";
            internal const string t_Sub_Section = "CA";
            /// <summary>
            /// Fixed identifier text for this description set; keep it unchanged so anything
            /// already keyed to it still matches.
            /// </summary>
            internal const string t_Desc_GUID = "d7c13317-9e00-4387-8775-91740888b8a5";

            internal static class i_Mode
            {
                internal const string t_Name = "Mode";
                internal const string t_Nickname = "Mode";
                /// <summary>
                /// Only mode 0 is described, so 0 is the one value users are told to enter.
                /// </summary>
                internal const string t_Description = "Simulation mode of the environment: 0 = Trail (Attraction and Evacuation are not available yet).";
            }

            internal static class i_Geometry
            {
                internal const string t_Name = "Geometry";
                internal const string t_Nickname = "Geometry";
                internal const string t_Description = "Ground geometry (mesh, surface or Brep) that is divided into the cells the agents walk on.";
            }

            internal static class i_Obstacles
            {
                internal const string t_Name = "Obstacles";
                internal const string t_Nickname = "Obstacles";
                /// <summary>
                /// The "[Optional]" prefix in these descriptions tells users the input may be left
                /// unconnected.
                /// </summary>
                internal const string t_Description = "[Optional] Closed curves or Breps whose cells cannot be visited.";
            }

            internal static class i_Milieu
            {
                internal const string t_Name = "Milieu";
                internal const string t_Nickname = "Milieu";
                internal const string t_Description = "[Optional] Milieu defaults: grid size, month, time of day, noise and cell capacity.";
            }

            internal static class i_Ruleset
            {
                internal const string t_Name = "Ruleset";
                internal const string t_Nickname = "Ruleset";
                internal const string t_Description = "Behavioral ruleset of the simulation.";
            }

            internal static class i_ExternalData
            {
                internal const string t_Name = "External Data";
                internal const string t_Nickname = "External Data";
                internal const string t_Description = "[Optional] External data added to the sociability of the cells.";
            }

            internal static class o_CAEnvironment
            {
                internal const string t_Name = "CA Environment";
                internal const string t_Nickname = "CA Environment";
                internal const string t_Description = "The CA environment.";
            }

            /// <summary>
            /// Search keywords, one English and one Chinese entry.
            /// </summary>
            internal static class t_Additional_Info
            {
                internal const string t_Keywords_en = "CA environment";
                internal const string t_Keywords_cn = "元胞自动机环境";
            }
        }
    }
}
