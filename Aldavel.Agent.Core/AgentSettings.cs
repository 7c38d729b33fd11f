namespace Aldavel.Agent.Core;

// What the user chose in the launcher; a fresh install runs the agent at
// sign-in and shows notifications.
public sealed record AgentSettings
{
    public bool AutostartEnabled { get; init; } = true;
    public bool NotificationsEnabled { get; init; } = true;
}

// What the agent remembers between runs.
public sealed record AgentState
{
    public long LastNotificationId { get; init; }
}
