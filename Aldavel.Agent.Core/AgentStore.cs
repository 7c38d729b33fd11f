/*
 * Reads and writes the agent's settings and state as JSON through AgentJsonContext, with an
 * optional path that falls back to AgentPaths. Loads turn a missing or unreadable file into a
 * fresh default object, so callers always get a value. Saves write a temp file named after the
 * process and then move it over the target.
 */
using System.Text.Json;

namespace Aldavel.Agent.Core;

public static class AgentStore
{
    public static AgentSettings LoadSettings(string? path = null)
        => Load(path ?? AgentPaths.SettingsFile, AgentJsonContext.Default.AgentSettings)
            ?? new AgentSettings();

    public static void SaveSettings(AgentSettings settings, string? path = null)
        => Save(path ?? AgentPaths.SettingsFile, settings, AgentJsonContext.Default.AgentSettings);

    public static AgentState LoadState(string? path = null)
        => Load(path ?? AgentPaths.StateFile, AgentJsonContext.Default.AgentState)
            ?? new AgentState();

    public static void SaveState(AgentState state, string? path = null)
        => Save(path ?? AgentPaths.StateFile, state, AgentJsonContext.Default.AgentState);

    // Never throw: a missing or corrupt file means defaults. FileShare lets the
    // launcher read while the agent holds the file.
    private static T? Load<T>(string path, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> type) where T : class
    {
        try
        {
            // A missing file is the normal first-run case and returns null without an exception,
            // which the public loaders turn into defaults.
            if (!File.Exists(path))
                return null;
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read,
                                             FileShare.ReadWrite | FileShare.Delete);
            return JsonSerializer.Deserialize(stream, type);
        }
        catch (IOException) { return null; }
        catch (JsonException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }

    // Atomic via temp + replace: the launcher may read mid-write.
    private static void Save<T>(string path, T value,
                                System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> type)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // The process id in the name keeps two processes saving the same file from writing into
        // one temp file.
        var temp = $"{path}.{Environment.ProcessId}.tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(value, type));
        // Moving with overwrite swaps the file in one step, so a reader finds the previous file or
        // the full new one rather than partial JSON.
        File.Move(temp, path, overwrite: true);
    }
}
