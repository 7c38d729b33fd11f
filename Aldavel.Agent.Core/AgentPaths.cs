namespace Aldavel.Agent.Core;

// One per-user folder that the launcher and the agent both read.
public static class AgentPaths
{
    public static string Directory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Aldavel");

    public static string SettingsFile => Path.Combine(Directory, "agent-settings.json");

    public static string StateFile => Path.Combine(Directory, "agent-state.json");
}
