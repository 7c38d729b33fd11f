// Stand-in for the launcher's backend and the agent's notification server: a
// plain ASP.NET Core app that answers from the data folder beside it. Sign-in
// is a stand-in as well: the accounts of users.json and those registered while
// it runs, no real accounts.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

var app = WebApplication.CreateBuilder(args).Build();
var data = Path.Combine(AppContext.BaseDirectory, "data");
var served = Path.Combine(data, "public");
var accounts = JsonSerializer.Deserialize<List<Account>>(
    File.ReadAllText(Path.Combine(data, "users.json")), JsonSerializerOptions.Web)!;
var sessions = new ConcurrentDictionary<string, string>();

JsonNode Read(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, name)))!;
string Host(HttpRequest request) => $"{request.Scheme}://{request.Host}";

// Each file under a folder of data/public with its size, hash and address.
IEnumerable<object> List(HttpRequest request, params string[] folders) =>
    folders.Select(folder => Path.Combine(served, folder)).Where(Directory.Exists)
        .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(file => new
        {
            path = Path.GetRelativePath(folder, file).Replace('\\', '/'),
            size = new FileInfo(file).Length,
            hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(file))),
            url = $"{Host(request)}/data/{Path.GetRelativePath(served, file).Replace('\\', '/')}",
        }));

app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(served), RequestPath = "/data", ServeUnknownFileTypes = true,
});

app.MapGet("/api/launcher/notifications", (long since) =>
{
    var notifications = Read("notifications.json");
    return new
    {
        items = notifications["items"]!.AsArray().Where(item => (long)item!["id"]! > since).ToList(),
        pollSeconds = (int?)notifications["pollSeconds"],
    };
});

app.MapGet("/api/v1/health", () => new { version = 2 });

app.MapPost("/api/v1/users/signin", (SignIn request, HttpRequest http) =>
{
    Account? account;
    lock (accounts)
        account = accounts.FirstOrDefault(a => a.Login == request.Login && a.Password == request.Password);
    if (account is null)
        return Results.Json(new { errors = new[] { "Invalid login or password" } }, statusCode: 401);
    if (account.TwoFactorCode is { } code && request.TwoFactorCode != code)
        return Results.Json(new
        {
            twoFactorRequired = true,
            errors = request.TwoFactorCode is null ? [] : new[] { "Wrong confirmation code" },
        }, statusCode: 401);

    var token = Guid.NewGuid().ToString("N");
    sessions[token] = account.Login;
    return Results.Ok(new
    {
        user = new
        {
            name = account.Login,
            accessToken = token,
            skinUrl = $"{Host(http)}/data/skins/texture.png",
            fullSkinUrl = $"{Host(http)}/data/skins/full.png",
        },
    });
});

app.MapPost("/api/v1/users/signup", (Account request) =>
{
    lock (accounts)
    {
        if (accounts.Any(a => a.Login == request.Login))
            return Results.Json(new { errors = new[] { "This login is taken" } }, statusCode: 400);
        accounts.Add(request with { TwoFactorCode = null });
    }
    return Results.Ok(new { });
});

app.MapGet("/api/v1/profiles", (HttpRequest http) =>
{
    if (!sessions.ContainsKey(http.Headers.Authorization.ToString().Replace("Bearer ", "")))
        return Results.Unauthorized();
    var profiles = Read("profiles.json").AsArray();
    foreach (var profile in profiles)
        profile!["background"] = Host(http) + (string)profile["background"]!;
    return Results.Ok(profiles);
});

app.MapGet("/api/v1/profiles/{name}/files", (string name, HttpRequest http) =>
    List(http, "files/common", $"files/{name}"));

app.MapGet("/api/v1/profiles/{name}/mods", (string name, HttpRequest http) => List(http, $"mods/{name}"));

app.MapGet("/api/v1/news", () => Read("news.json"));

app.Run();

internal sealed record Account(string Login, string Password, string? Email, string? TwoFactorCode);

internal sealed record SignIn(string Login, string Password, string? TwoFactorCode);
