using System.Collections.Generic;

// The build's string pools that the decompiled sources call (StringLookup.j/Get/T),
// rebuilt from their callers: each key holds the text its call sites need, taken from
// the older copies of the same classes where they hold it. The first argument is the
// obfuscated text; it is empty at every call site, except for T where it is the text itself.
internal static class StringLookup
{
    private const string WikiLink = "https://github.com/example-dev/Melvofen-PedSim/wiki";
    private const string RepositoryLink = "https://github.com/example-dev/Melvofen-PedSim";
    private const string ChatLink = "https://chat.example/invite/melvofen";
    private const string SiteLink = "https://simulation-tools.example";

    // Panel ids shared by the panel builders and the ApplyPanelVisibility calls.
    private const string SettingsPanelId = "VISIBLE_ABF_SPACING_COLLECTED_GRADIENT2";
    private const string HelpPanelId = "Help";
    private const string ControlPanelId = "Melvofen_ControlPanel#";
    private const string LogPanelId = "tableLog";

    private static readonly Dictionary<int, string> _j = new Dictionary<int, string>
    {
        // AppTheme
        { 60908, "Montserrat, sans-serif" },

        // Melvofen_ComponentTemplate: panels and links
        { 61990, SettingsPanelId },
        { 59591, "" },
        { 57477, ControlPanelId },
        { 58220, "" },
        { 63555, LogPanelId },
        { 60380, HelpPanelId },
        { 63235, ControlPanelId },
        { 60050, WikiLink },
        { 58268, RepositoryLink },
        { 63095, "" }, // LabelText, the suffix of the version the components show: not inferable, kept plain
        { 62310, WikiLink },
        { 63607, ChatLink },
        { 61156, SiteLink },
        { 60093, WikiLink },
        { 62052, RepositoryLink },

        // Melvofen_ComponentTemplate.BuildSettingsLayout
        { 58586, "Windows Batch (CMD.exe) Path" },
        { 63711, "Install Directory" },
        { 60536, "Install Log" },
        { 58111, "Base Color" },
        { 58637, "Definition Tooltip" },
        { 60445, "Secondary Color" },
        { 59645, "Base Color" },
        { 63478, "Font Size" },
        { 61055, "Base Color" },
        { 61938, "Useful for synthetical experimentation" },
        { 63330, "Enable Unconnected Agents" },
        { 60358, "Disable Linear Tripartite Network" },
        { 59999, "Useful for presentation purposes" },
        { 58171, "Editor Color" },
        { 59517, "Logo" },
        { 59752, "Log Temp File" },
        { 59283, "Real Time Sync" },
        { 60879, "Rendered Title" },
        { 57898, SettingsPanelId },

        // Melvofen_ComponentTemplate.BuildHelpLayout (help and links panel)
        { 58737, "Help" },
        { 59040, "" },
        { 57870, "Contact" },
        { 60751, "Contact" },
        { 58270, "Site" },
        { 62958, "Help" },
        { 61261, "Documentation" },
        { 60147, "Issues" },
        { 62413, "Release notes" },
        { 57579, "" },
        { 60580, "" },
        { 58424, "" },
        { 57787, "" },
        { 60815, "" },
        { 59354, "" },
        { 60278, "Open" },
        { 62427, "Open" },
        { 61700, "Open" },
        { 58714, "Open" },
        { 59545, HelpPanelId },

        // DropDown_GUIAttributes: undo record of a selection
        { 62074, "Selection: " },
    };

    private static readonly Dictionary<int, string> _get = new Dictionary<int, string>
    {
        // RunNetworkSimulation: component
        { 58981, "Run Network Simulation" },
        { 61254, "Simulates agent behavior in a network environment" },
        { 57698, "BellaNex" },
        { 57581, "Simulation Setup" },
        { 61153, "Network" },
        { 59564, "Simulation" },
        { 58062, "{2E05F010-1A65-46B3-AD08-E69EFE30C8AB}" },
        { 57759, "Settings" },

        // RunNetworkSimulation: parameters
        { 59254, "Network2" },
        { 61064, "Inputs the network environment." },
        { 62746, "_ExecutionSpeed" },
        { 57360, "Control simulation speed [0 = Real time]" },
        { 62376, "_ThreadedSimulation" },
        { 62276, "MelvofenThreadedSimulation [False]" },
        { 59460, "Log_Agents" },
        { 59687, "Simulation Data" },
        { 59600, "Message" },
        { 58835, "Simulation State" },

        // RunNetworkSimulation: log
        { 59200, "Solution started" },
        { 61394, "BeforeSolveInstance" },
        { 60878, "Solution finished" },
        { 62505, "AfterSolveInstance" },
        { 60739, "Error: " },
        { 59556, "StartController" },
        { 58704, "ResetSimulation" },
        { 62986, "Error: " },
        { 58966, "Agent Distarction (Loop)" },

        // RunNetworkSimulation: Write keys and the Read keys of the same values
        { 59312, "FirstPickerColor" },
        { 58365, "FirstPickerColor" },
        { 60157, "SecondPickerColor" },
        { 61300, "SecondPickerColor" },
        { 59763, "FirstIntValue" },
        { 59737, "FirstIntValue" },
        { 60694, "MaximumIndex" },
        { 58877, "MaximumIndex" },
        { 60797, "DoubleValue" },
        { 60465, "DoubleValue" },
        { 58157, "SecondToggleOn" },
        { 57355, "SecondToggleOn" },
        { 61439, "FirstToggleOn" },
        { 58386, "FirstToggleOn" },
        { 59081, "IsRunning" },
        { 59432, "IsRunning" },
        { 61411, "IntOption1" },
        { 61569, "IntOption1" },
        { 62074, "IntOption2" },
        { 60877, "IntOption2" },
        { 60656, "IntOption4" },
        { 61373, "IntOption4" },
        { 61764, "IntOption3" },
        { 60297, "IntOption3" },
        { 60188, "TextOption2" },
        { 59239, "TextOption2" },
        { 62456, "TextOption1" },
        { 60070, "TextOption1" },
        { 58963, "GradientColorsCount" },
        { 61681, "GradientColorsCount" },
        { 62504, "GradientColor_" },
        { 59727, "GradientColor_" },
    };

    internal static string j(string text, int key)
    {
        return Lookup(_j, text, key);
    }

    internal static string Get(string text, int key)
    {
        return Lookup(_get, text, key);
    }

    internal static string T(string text, int key)
    {
        return text;
    }

    private static string Lookup(Dictionary<int, string> pool, string text, int key)
    {
        string value;
        if (pool.TryGetValue(key, out value))
        {
            return value;
        }
        return text ?? string.Empty;
    }
}
