/*
 * Fetches the notification feed over HTTP from a base URL chosen in this order: constructor
 * argument, environment variable, then default. FetchAsync asks for items after a given id and
 * returns the parsed response, throwing on a non-success status. The static Sanitize cleans title
 * and body before display and drops links that IsAllowedUrl rejects.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Serialization;

namespace Aldavel.Agent.Core;

public sealed record LauncherNotification
{
    [JsonPropertyName("id")] public long Id { get; init; }
    [JsonPropertyName("title")] public string? Title { get; init; }
    [JsonPropertyName("body")] public string? Body { get; init; }
    [JsonPropertyName("url")] public string? Url { get; init; }
    [JsonPropertyName("createdAt")] public DateTimeOffset? CreatedAt { get; init; }
}

public sealed record NotificationsResponse
{
    [JsonPropertyName("items")] public List<LauncherNotification>? Items { get; init; }
    [JsonPropertyName("pollSeconds")] public int? PollSeconds { get; init; }
}

// Fetches launcher notifications.
public sealed class NotificationClient : IDisposable
{
    public const string DefaultBaseUrl = "https://aldavel.example";
    public const int MaxTitleLength = 80;
    public const int MaxBodyLength = 400;

    private readonly System.Net.Http.HttpClient _http;
    private readonly Uri _endpoint;

    public NotificationClient(string launcherVersion, string? baseUrl = null,
                              HttpMessageHandler? handler = null)
    {
        // The environment variable overrides the server for local testing.
        baseUrl ??= Environment.GetEnvironmentVariable("ALDAVEL_NOTIFY_URL") ?? DefaultBaseUrl;
        _endpoint = new Uri(new Uri(baseUrl.TrimEnd('/') + "/"),
                            "api/launcher/notifications");
        _http = new System.Net.Http.HttpClient(handler ?? new SocketsHttpHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.All,
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(20),
            PooledConnectionLifetime = TimeSpan.FromMinutes(10),
        })
        {
            Timeout = TimeSpan.FromSeconds(20),
        };
        _http.DefaultRequestHeaders.Add("X-WL-Launcher", launcherVersion);
        _http.DefaultRequestHeaders.UserAgent.ParseAdd($"AldavelAgent/{launcherVersion}");
    }

    public async Task<NotificationsResponse> FetchAsync(long since, CancellationToken cancellationToken)
    {
        // Negative ids clamp to 0, so since=-5 sends "?since=0".
        var url = new Uri(_endpoint.ToString() + "?since=" + Math.Max(0, since));
        using var response = await _http.GetAsync(url, cancellationToken).ConfigureAwait(false);
        // A non-success status throws HttpRequestException, which NotificationPoller counts as a
        // failure and backs off from.
        response.EnsureSuccessStatusCode();
        return await response.Content
            .ReadFromJsonAsync(AgentJsonContext.Default.NotificationsResponse, cancellationToken)
            .ConfigureAwait(false)
            ?? new NotificationsResponse();
    }

    public void Dispose() => _http.Dispose();

    // Defensive rendering: the launcher must never trust server content.
    // Returns null for items that would render useless.
    public static LauncherNotification? Sanitize(LauncherNotification item)
    {
        var title = Clean(item.Title, MaxTitleLength);
        var body = Clean(item.Body, MaxBodyLength);
        // Emptiness is checked after cleaning, so a title made only of control characters counts
        // as empty. Items without a positive id are dropped too.
        if (item.Id <= 0 || (title.Length == 0 && body.Length == 0))
            return null;
        return item with
        {
            Title = title,
            Body = body,
            Url = IsAllowedUrl(item.Url) ? item.Url : null,
        };
    }

    // Only our own site opens from a notification.
    public static bool IsAllowedUrl(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)
            || !Uri.TryCreate(url, UriKind.Absolute, out var uri)
            || uri.Scheme != Uri.UriSchemeHttps
            || !string.IsNullOrEmpty(uri.UserInfo)
            || !uri.IsDefaultPort)
            return false;
        var host = uri.IdnHost.ToLowerInvariant();
        // Requiring the leading dot rejects hosts such as "evilaldavel.example". IdnHost gives the
        // ASCII form, so international hosts compare in punycode.
        return host == "aldavel.example" || host.EndsWith(".aldavel.example", StringComparison.Ordinal);
    }

    private static string Clean(string? text, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(text))
            return string.Empty;
        var builder = new StringBuilder(Math.Min(text.Length, maxLength));
        var trimmed = text.Trim();
        for (var i = 0; i < trimmed.Length; i++)
        {
            var ch = trimmed[i];
            if (builder.Length >= maxLength)
                break;
            // Newlines survive, but other control characters such as '\r' and '\t' are dropped, so
            // "Hi\r\nthere" becomes "Hi\nthere". The cap counts kept characters.
            if (ch == '\n' || !char.IsControl(ch))
                builder.Append(ch);
        }
        return builder.ToString().Trim();
    }
}
