/*
 * Sets up a headless Avalonia application for xUnit and one backend process on loopback that every
 * test shares. The assembly attributes make Avalonia build its app through this class and turn off
 * parallel tests, which matters because StartAsync rewrites process-wide environment variables and
 * static fields. StartAsync points the launcher at a fresh data folder and either the backend or a
 * closed port, registers services again, then starts the main view model and collects its
 * messages. SignInAsync and Until then drive the pages and poll for results that arrive
 * asynchronously.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls.Notifications;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Gml.Launcher;
using Gml.Launcher.ViewModels;
using Gml.Launcher.ViewModels.Pages;
using ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Tests.LauncherHarness))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The launcher as its start joins it, headless, against the backend stand-in on 127.0.0.1 and a fresh
/// per-user folder for each test.
/// </summary>
public sealed class LauncherHarness
{
    /// <summary>
    /// Lazy, so the backend process starts once, on the first read of BackendUrl; offline starts
    /// never read it.
    /// </summary>
    private static readonly Lazy<string> Backend = new(StartBackend);

    /// <summary>
    /// Headless drawing is off, so rendering goes through Skia.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
            .WithInterFont().UseReactiveUI();

    public static string BackendUrl => Backend.Value;

    /// <summary>
    /// Replaced on every StartAsync; ProfileFile builds paths under the latest folder.
    /// </summary>
    public static string DataFolder { get; private set; } = "";

    public static List<Notification> Messages { get; } = [];

    /// <summary>Starts the launcher's main view model on the login page, as the window does.</summary>
    public static async Task<MainWindowViewModel> StartAsync(bool backendOnline = true)
    {
        DataFolder = Directory.CreateTempSubdirectory("launcher-tests").FullName;
        // On Linux per-user data goes under XDG_DATA_HOME, so all launcher files land in the fresh
        // folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        // Port 1 on loopback gives a refused connection for the offline case.
        Environment.SetEnvironmentVariable("ALDAVEL_BACKEND_URL", backendOnline ? BackendUrl : "http://127.0.0.1:1");
        // Runs after both variables are set, so the services take the new folder and address; the
        // backend-state test repeats this to switch address.
        App.RegisterLocatorServices();
        var main = new MainWindowViewModel();
        Messages.Clear();
        // Subscribed before StartAsync, so messages raised while starting, such as the offline
        // notice, are caught.
        main.Messages.Subscribe(Messages.Add);
        await main.StartAsync();
        return main;
    }

    public static async Task<OverviewPageViewModel> SignInAsync(MainWindowViewModel main, string login = "player")
    {
        var page = (LoginPageViewModel)main.Router.GetCurrentViewModel()!;
        page.Login = login;
        page.Password = "secret";
        await page.LogInCommand.Execute();
        var overview = (OverviewPageViewModel)main.Router.GetCurrentViewModel()!;
        // The overview page is current before its profiles and news have arrived, so wait for
        // both.
        await Until(() => overview.Users.HasProfiles && overview.NewsItems.Count > 0);
        return overview;
    }

    /// <summary>
    /// Checks every 20 ms and fails the test after about 20 seconds.
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < 20_000, "timed out");
            await Task.Delay(20);
        }
    }

    public static string ProfileFile(string profile, string path)
        => Path.Combine(DataFolder, "Aldavel", "clients", profile, path);

    /// <summary>
    /// Binding port 0 lets the OS pick a free loopback port, which is released and handed to the
    /// backend.
    /// </summary>
    private static string StartBackend()
    {
        using var probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        var backend = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Backend.dll"), "--urls", url])
        {
            RedirectStandardOutput = true,
        })!;
        // Stops the backend when the test process exits.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => backend.Kill();
        using var http = new HttpClient();
        // Up to 100 health probes; a refused connection surfaces from .Result as
        // AggregateException and waits 200 ms, while a non-success reply tries again at once.
        for (var i = 0; i < 100; i++)
        {
            try
            {
                if (http.GetAsync(url + "/api/v1/health").Result.IsSuccessStatusCode)
                    return url;
            }
            catch (AggregateException)
            {
                Thread.Sleep(200);
            }
        }
        throw new InvalidOperationException("the backend stand-in did not start");
    }
}
