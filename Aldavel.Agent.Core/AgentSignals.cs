using System.Threading;

namespace Aldavel.Agent.Core;

// IPC between the launcher and the agent: a named mutex marks a running
// agent, and a named event tells it that the settings changed.
//
// Kernel objects use the Local\ namespace: the agent never crosses user
// sessions.
public static class AgentSignals
{
    public const string AgentMutexName = @"Local\Aldavel-Agent";
    public const string SettingsChangedEventName = @"Local\Aldavel-Agent-Settings";

    public static bool IsAgentRunning()
    {
        if (!OperatingSystem.IsWindows())
            return false;
        if (!Mutex.TryOpenExisting(AgentMutexName, out var mutex))
            return false;
        mutex.Dispose();
        return true;
    }

    public static void NotifySettingsChanged()
    {
        if (!OperatingSystem.IsWindows())
            return;
        try
        {
            if (EventWaitHandle.TryOpenExisting(SettingsChangedEventName, out var changed))
            {
                using (changed)
                    changed.Set();
            }
        }
        catch (Exception)
        {
            // Closed between our check and Set, or a permission quirk: the
            // agent picks the change up at its next start anyway.
        }
    }
}
