// Stand-in for the Gml.Client package: the launcher's client of its backend,
// over HTTP, keeping each profile's files in its own folder.
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using Gml.Client.Interfaces;
using Gml.Dto.News;
using Gml.Dto.Profile;
using Gml.Dto.User;

namespace Gml.Client;

public class GmlClientManager : IGmlClientManager
{
    private const int Attempts = 3;
    private readonly HttpClient _http;
    private readonly string _installationDirectory;

    public GmlClientManager(string hostUrl, string installationDirectory)
    {
        HostUri = new Uri(hostUrl.TrimEnd('/') + "/");
        _http = new HttpClient { BaseAddress = HostUri, Timeout = TimeSpan.FromSeconds(30) };
        _installationDirectory = installationDirectory;
    }

    public Uri HostUri { get; }

    /// <summary>True when the backend answers its health check; a refused connection throws.</summary>
    public static async Task<bool> CheckApiAsync(string hostUrl)
    {
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        using var response = await http.GetAsync(hostUrl.TrimEnd('/') + "/api/v1/health");
        return response.IsSuccessStatusCode;
    }

    public Task<AuthResult> AuthorizeAsync(string login, string password, string? twoFactorCode = null)
        => PostAsync("api/v1/users/signin", new { login, password, twoFactorCode });

    public Task<AuthResult> RegisterAsync(string login, string email, string password)
        => PostAsync("api/v1/users/signup", new { login, email, password });

    public async Task<List<ProfileReadDto>> GetProfilesAsync(UserReadDto user)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/profiles");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", user.AccessToken);
        using var response = await _http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<ProfileReadDto>>() ?? [];
    }

    public async Task<List<NewsReadDto>> GetNewsAsync()
        => await _http.GetFromJsonAsync<List<NewsReadDto>>("api/v1/news") ?? [];

    public async Task<int> GetApiVersionAsync()
        => (await _http.GetFromJsonAsync<HealthAnswer>("api/v1/health"))?.Version ?? 0;

    public async Task DownloadProfileAsync(ProfileReadDto profile, IProgress<DownloadProgress> progress,
                                           CancellationToken cancellationToken)
    {
        var folder = ProfileFolder(profile);
        var files = await _http.GetFromJsonAsync<List<ProfileFileReadDto>>(
            $"api/v1/profiles/{Uri.EscapeDataString(profile.Name)}/files", cancellationToken) ?? [];
        var stale = files.Where(file => !IsIntact(Path.Combine(folder, file.Path), file)).ToList();
        var total = stale.Sum(file => file.Size);
        var done = 0L;
        var clock = Stopwatch.StartNew();

        for (var index = 0; index < stale.Count; index++)
        {
            var file = stale[index];
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    await DownloadFileAsync(file, Path.Combine(folder, file.Path), bytes => progress.Report(
                        new DownloadProgress(file.Path, bytes, file.Size, index, stale.Count, done + bytes, total,
                                             (done + bytes) / Math.Max(clock.Elapsed.TotalSeconds, 0.001), attempt > 1)),
                        cancellationToken);
                    break;
                }
                catch (Exception ex) when (ex is HttpRequestException or IOException && attempt < Attempts)
                {
                    progress.Report(new DownloadProgress(file.Path, 0, file.Size, index, stale.Count, done, total, 0, true));
                }
            }
            done += file.Size;
        }
        progress.Report(new DownloadProgress(string.Empty, 0, 0, stale.Count, stale.Count, total, total, 0, false));
    }

    public void RemoveProfile(ProfileReadDto profile)
    {
        if (Directory.Exists(ProfileFolder(profile)))
            Directory.Delete(ProfileFolder(profile), true);
    }

    public long GetProfileSize(ProfileReadDto profile)
        => Directory.Exists(ProfileFolder(profile))
            ? new DirectoryInfo(ProfileFolder(profile)).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)
            : 0;

    public async Task<List<ProfileFileReadDto>> GetOptionalModsAsync(ProfileReadDto profile)
        => await _http.GetFromJsonAsync<List<ProfileFileReadDto>>(
            $"api/v1/profiles/{Uri.EscapeDataString(profile.Name)}/mods") ?? [];

    public bool IsModEnabled(ProfileReadDto profile, ProfileFileReadDto mod) => File.Exists(ModPath(profile, mod));

    public async Task SetModEnabledAsync(ProfileReadDto profile, ProfileFileReadDto mod, bool enabled)
    {
        if (enabled)
            await DownloadFileAsync(mod, ModPath(profile, mod), _ => { }, CancellationToken.None);
        else
            File.Delete(ModPath(profile, mod));
    }

    /// <summary>Starts the game among the profile's files with the machine's java.</summary>
    public Process StartGame(ProfileReadDto profile, UserReadDto user)
        => Process.Start(new ProcessStartInfo("java", ["Game.java", user.Name, profile.Name])
        {
            WorkingDirectory = ProfileFolder(profile),
            UseShellExecute = false,
        })!;

    private string ProfileFolder(ProfileReadDto profile) => Path.Combine(_installationDirectory, "clients", profile.Name);

    private string ModPath(ProfileReadDto profile, ProfileFileReadDto mod)
        => Path.Combine(ProfileFolder(profile), "mods", mod.Path);

    private async Task<AuthResult> PostAsync(string path, object body)
    {
        using var response = await _http.PostAsJsonAsync(path, body);
        return await response.Content.ReadFromJsonAsync<AuthResult>() ?? new AuthResult();
    }

    private static bool IsIntact(string path, ProfileFileReadDto file)
    {
        if (!File.Exists(path) || new FileInfo(path).Length != file.Size)
            return false;
        using var stream = File.OpenRead(path);
        return string.Equals(Convert.ToHexString(SHA256.HashData(stream)), file.Hash, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Into a temporary file first, so that a cancelled or broken download leaves no half file.</summary>
    private async Task DownloadFileAsync(ProfileFileReadDto file, string path, Action<long> report,
                                         CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var temp = path + ".part";
        try
        {
            using (var response = await _http.GetAsync(file.Url, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                await using var source = await response.Content.ReadAsStreamAsync(cancellationToken);
                await using var target = File.Create(temp);
                var buffer = new byte[81920];
                long bytes = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                    report(bytes += read);
                }
            }
            if (!IsIntact(temp, file))
                throw new IOException($"{file.Path} arrived broken");
            File.Move(temp, path, true);
        }
        finally
        {
            File.Delete(temp);
        }
    }

    private sealed record HealthAnswer(int Version);
}
