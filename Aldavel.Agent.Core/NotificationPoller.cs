/*
 * Runs one notification poll per call and returns how long the caller should wait before the next.
 * Each call reads the last seen id from the state file, fetches newer items, saves the newest id,
 * then sanitizes and shows at most three. The interval and failure count persist in fields across
 * calls.
 */
namespace Aldavel.Agent.Core;

// Periodic fetch of launcher notifications. The interval adapts to the
// server's hint, and a failing network backs off.
public sealed class NotificationPoller
{
    private readonly Func<long, CancellationToken, Task<NotificationsResponse>> _fetch;
    private readonly Func<AgentSettings> _settings;
    private readonly Action<LauncherNotification> _show;
    private readonly string? _statePath;

    public const int DefaultPollSeconds = 300;
    public const int MinPollSeconds = 60;
    public const int MaxPollSeconds = 3600;
    public const int MaxToastsPerPoll = 3;

    private int _failures;
    private int _pollSeconds = DefaultPollSeconds;

    public NotificationPoller(
        Func<long, CancellationToken, Task<NotificationsResponse>> fetch,
        Func<AgentSettings> settings,
        Action<LauncherNotification> show,
        string? statePath = null)
    {
        _fetch = fetch;
        _settings = settings;
        _show = show;
        _statePath = statePath;
    }

    public async Task<TimeSpan> PollOnceAsync(CancellationToken cancellationToken)
    {
        // When notifications are disabled, the poll skips the network and the state file and asks
        // to be called again after an hour.
        if (!_settings().NotificationsEnabled)
            return TimeSpan.FromSeconds(MaxPollSeconds);

        var state = AgentStore.LoadState(_statePath);
        NotificationsResponse response;
        try
        {
            response = await _fetch(state.LastNotificationId, cancellationToken)
                .ConfigureAwait(false);
            _failures = 0;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException
                                          or System.Text.Json.JsonException
                                          or NotSupportedException)
        {
            // Caller cancellation is rethrown rather than counted. A TaskCanceledException without
            // it is a timeout and backs off.
            if (cancellationToken.IsCancellationRequested)
                throw;
            _failures = Math.Min(_failures + 1, 6);
            // Doubles from the current interval. With 300 s, failures 1, 2 and 3 give 600, 1200
            // and 2400 s, and the fourth reaches the 3600 s cap.
            return TimeSpan.FromSeconds(Math.Min(_pollSeconds * (1 << _failures), MaxPollSeconds));
        }

        if (response.PollSeconds is { } hint)
            _pollSeconds = Math.Clamp(hint, MinPollSeconds, MaxPollSeconds);

        var newItems = (response.Items ?? [])
            .Where(i => i.Id > state.LastNotificationId)
            .OrderBy(i => i.Id)
            .ToList();
        if (newItems.Count == 0)
            return TimeSpan.FromSeconds(_pollSeconds);

        // Remember the highest id first: even if showing fails, the same
        // announcement must not repeat forever.
        AgentStore.SaveState(state with { LastNotificationId = newItems[^1].Id }, _statePath);

        // Items are sorted ascending, so TakeLast shows the three newest. Older new items are
        // skipped but stay marked as seen by the save above.
        foreach (var item in newItems.TakeLast(MaxToastsPerPoll))
        {
            var clean = NotificationClient.Sanitize(item);
            if (clean is not null)
                _show(clean);
        }
        return TimeSpan.FromSeconds(_pollSeconds);
    }
}
