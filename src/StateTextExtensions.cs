/// <summary>
/// Maps an AgentStatus value to display text through a switch, with a default branch for any value
/// outside the four listed cases.
/// </summary>
internal static class StateTextExtensions
{
    internal static string ToDisplayText(this AgentStatus status)
    {
        string result;

        switch (status)
        {
            case AgentStatus.Connection:  result = ""; break;
            case AgentStatus.Generic:     result = ""; break;
            case AgentStatus.Module:      result = ""; break;
            case AgentStatus.Preview:     result = ""; break;
            default:                      result = ""; break;
        }

        return result;
    }
}
