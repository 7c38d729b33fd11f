// The background agent: one copy a user, it polls launcher notifications and
// shows each once. Showing is a plain stand-in for Windows toasts: each
// notification is printed as a line (title, body, link).
using Aldavel.Agent.Core;

using var mutex = new Mutex(true, AgentSignals.AgentMutexName, out var createdNew);
if (!createdNew)
    return;

// The launcher sets this event after it saved new settings.
using var settingsChanged = OperatingSystem.IsWindows()
    ? new EventWaitHandle(false, EventResetMode.AutoReset, AgentSignals.SettingsChangedEventName)
    : null;

var settings = AgentStore.LoadSettings();
using var client = new NotificationClient(typeof(AgentStore).Assembly.GetName().Version?.ToString() ?? "0");
var poller = new NotificationPoller(client.FetchAsync, () => settings,
    item => Console.WriteLine($"{item.Title} | {item.Body} | {item.Url}"));

while (true)
{
    var delay = await poller.PollOnceAsync(CancellationToken.None);
    if (settingsChanged is null)
        await Task.Delay(delay);
    else
        settingsChanged.WaitOne(delay);
    settings = AgentStore.LoadSettings();
}
