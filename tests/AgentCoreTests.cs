/*
 * Tests cover the agent core's settings and state store, the notification client with its link and
 * text filters, and the poller that picks what to show and how long to wait. Each test gets its
 * own temporary folder, created when the class is built and deleted recursively in Dispose, so
 * files written by one test never reach another. The client runs through an in-memory handler that
 * records the requested address and answers with fixed JSON. The poller runs through delegates for
 * fetching, reading settings and showing an item.
 */
using System.Net;
using System.Text;
using Aldavel.Agent.Core;

namespace Tests;

public class AgentCoreTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts with an empty folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("agent-tests").FullName;
    private string SettingsPath => Path.Combine(_folder, "settings.json");
    private string StatePath => Path.Combine(_folder, "state.json");

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void Store_saves_and_loads_and_falls_back_to_defaults()
    {
        // A settings file that does not exist yet must load as defaults; Assert.Equal relies on
        // the settings type's own equality.
        Assert.Equal(new AgentSettings(), AgentStore.LoadSettings(SettingsPath));

        var settings = new AgentSettings { AutostartEnabled = false, NotificationsEnabled = false };
        AgentStore.SaveSettings(settings, SettingsPath);
        Assert.Equal(settings, AgentStore.LoadSettings(SettingsPath));
        // Exactly one file after saving, so the save must leave no temporary or backup file beside
        // settings.json.
        Assert.Single(Directory.GetFiles(_folder));

        // Unparsable state must load as a default state with LastNotificationId 0 instead of
        // throwing.
        File.WriteAllText(StatePath, "{ not json");
        Assert.Equal(0, AgentStore.LoadState(StatePath).LastNotificationId);
    }

    [Fact]
    public async Task Client_fetches_since_the_last_id()
    {
        var handler = new JsonHandler("""{"items":[{"id":7,"title":"Hi","body":"There"}],"pollSeconds":90}""");
        // The handler answers every request, so nothing is ever sent to port 1 on loopback.
        using var client = new NotificationClient("1.0", "http://127.0.0.1:1/", handler);

        var response = await client.FetchAsync(6, CancellationToken.None);

        // The id given to FetchAsync, 6, becomes the since query under the base address.
        Assert.Equal("http://127.0.0.1:1/api/launcher/notifications?since=6", handler.LastUri?.ToString());
        Assert.Equal(90, response.PollSeconds);
        Assert.Equal("Hi", Assert.Single(response.Items!).Title);
    }

    /// <summary>
    /// Allowed: https on the own host or a subdomain. Rejected: plain http, a host that only begins
    /// with the own domain, embedded user info, an explicit port, and a script scheme.
    /// </summary>
    [Theory]
    [InlineData("https://aldavel.example/news", true)]
    [InlineData("https://shop.aldavel.example/", true)]
    [InlineData("http://aldavel.example/", false)]
    [InlineData("https://aldavel.example.evil.example/", false)]
    [InlineData("https://user@aldavel.example/", false)]
    [InlineData("https://aldavel.example:8443/", false)]
    [InlineData("javascript:alert(1)", false)]
    public void Only_own_https_links_are_allowed(string url, bool allowed)
        => Assert.Equal(allowed, NotificationClient.IsAllowedUrl(url));

    [Fact]
    public void Sanitize_cleans_cuts_and_drops_empty_items()
    {
        // The title has padding, a bell character and a long run of x; the body has a newline; the
        // link is plain http.
        var clean = NotificationClient.Sanitize(new LauncherNotification
        {
            Id = 1, Title = "  Hi\u0007 " + new string('x', 100), Body = "a\nb", Url = "http://aldavel.example/",
        })!;

        Assert.Equal(NotificationClient.MaxTitleLength, clean.Title!.Length);
        // After trimming and filtering, the title must begin with Hi, one space and the x run, cut
        // to MaxTitleLength.
        Assert.StartsWith("Hi x", clean.Title);
        // A newline survives in the body, while the bell character does not survive in the title.
        Assert.Equal("a\nb", clean.Body);
        // A bad link is set to null and the rest of the item is kept.
        Assert.Null(clean.Url);
        // Whitespace-only title plus control-character-only body leaves nothing to show, so the
        // item is dropped.
        Assert.Null(NotificationClient.Sanitize(new LauncherNotification { Id = 2, Title = " ", Body = "\u0001" }));
        // Id 0 drops the item even with a good title.
        Assert.Null(NotificationClient.Sanitize(new LauncherNotification { Id = 0, Title = "Hi" }));
    }

    [Fact]
    public async Task Poller_shows_each_new_notification_once_and_at_most_three()
    {
        var items = Enumerable.Range(1, 5)
            .Select(i => new LauncherNotification { Id = i, Title = $"N{i}" }).ToList();
        var shown = new List<string?>();
        var poller = new NotificationPoller(
            (since, _) => Task.FromResult(new NotificationsResponse { Items = items, PollSeconds = 120 }),
            () => new AgentSettings(), item => shown.Add(item.Title), StatePath);

        // The 120-second hint becomes the delay. Only the three highest ids are shown, oldest
        // first, yet the stored last id moves to 5, the highest fetched.
        Assert.Equal(TimeSpan.FromSeconds(120), await poller.PollOnceAsync(CancellationToken.None));
        Assert.Equal(["N3", "N4", "N5"], shown);
        Assert.Equal(5, AgentStore.LoadState(StatePath).LastNotificationId);

        // The fetch delegate ignores since and returns ids 1 to 5 again; all are at or below the
        // stored 5, so nothing more is shown.
        await poller.PollOnceAsync(CancellationToken.None);
        Assert.Equal(3, shown.Count);
    }

    [Fact]
    public async Task Poller_is_off_when_disabled()
    {
        var fetched = false;
        var poller = new NotificationPoller((_, _) => { fetched = true; return Task.FromResult(new NotificationsResponse()); },
            () => new AgentSettings { NotificationsEnabled = false }, _ => { }, StatePath);

        // With notifications off the poller waits an hour and never fetches.
        Assert.Equal(TimeSpan.FromHours(1), await poller.PollOnceAsync(CancellationToken.None));
        Assert.False(fetched);
    }

    [Fact]
    public async Task Poller_backs_off_on_failure_and_clamps_the_hint()
    {
        var fail = true;
        var poller = new NotificationPoller(
            (_, _) => fail ? throw new HttpRequestException("down")
                           : Task.FromResult(new NotificationsResponse { PollSeconds = 5 }),
            () => new AgentSettings(), _ => { }, StatePath);

        // Each failure doubles the wait: 600, then 1200 seconds.
        Assert.Equal(TimeSpan.FromSeconds(600), await poller.PollOnceAsync(CancellationToken.None));
        Assert.Equal(TimeSpan.FromSeconds(1200), await poller.PollOnceAsync(CancellationToken.None));
        fail = false;
        // After recovery the 5-second hint is raised to MinPollSeconds, and the doubled failure
        // wait no longer applies.
        Assert.Equal(TimeSpan.FromSeconds(NotificationPoller.MinPollSeconds), await poller.PollOnceAsync(CancellationToken.None));
    }

    /// <summary>
    /// Records the last request address and answers every request with 200 and the given JSON.
    /// </summary>
    private sealed class JsonHandler(string json) : HttpMessageHandler
    {
        public Uri? LastUri { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            LastUri = request.RequestUri;
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
            });
        }
    }
}
