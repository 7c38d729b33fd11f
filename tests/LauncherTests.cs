/*
 * End-to-end tests of the launcher's view models and views against the shared backend, each
 * starting a fresh launcher through the harness. They sign in, run commands, and check navigation,
 * error lists, posted messages and the files written under a profile's folder. Expected text comes
 * from the same localization service the launcher uses, so the checks follow the resources rather
 * than fixed strings. Data served by the backend shows through: users player and guard, profiles
 * Survival and Creative, two news items and optional mods including minimap.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Aldavel.Agent.Core;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Gml.Launcher.Assets.Resources;
using Gml.Launcher.Core;
using Gml.Launcher.Core.Services;
using Gml.Launcher.ViewModels.Pages;
using ReactiveUI;
using Gml.Launcher.Views;
using Gml.Launcher.Views.Pages;
using static Tests.LauncherHarness;

namespace Tests;

public class LauncherTests
{
    /// <summary>
    /// A new service for each lookup; an unknown key throws.
    /// </summary>
    private static string Text(string key) => new ResourceLocalizationService().GetString(key);

    [AvaloniaFact]
    public async Task Start_opens_the_login_page_and_a_stopped_backend_gives_the_offline_state()
    {
        var main = await StartAsync(backendOnline: false);

        // An unreachable backend still lands on the login page, sets the global offline flag and
        // posts the offline message.
        Assert.IsType<LoginPageViewModel>(main.Router.GetCurrentViewModel());
        Assert.True(GlobalVariables.BackendInactive);
        Assert.Contains(Messages, m => m.Message == Text(SystemConstants.BackendOffline));
        // Assert.Throws matches the exact type, so an unknown key must throw plain Exception, not
        // a subclass.
        Assert.Throws<Exception>(() => Text("NoSuchKey"));
    }

    [AvaloniaFact]
    public async Task Each_page_view_opens_with_its_view_model()
    {
        var main = await StartAsync();
        // A real shown window creates the page views, which are found by walking the visual tree.
        var window = new MainWindow { DataContext = main };
        window.Show();
        var overview = await SignInAsync(main);
        await overview.OpenProfileMenuCommand.Execute();
        // The view appears after navigation settles, so wait instead of asserting at once.
        await Until(() => window.GetVisualDescendants().OfType<ProfilePageView>().Any());
        await main.Router.NavigateBack.Execute();
        await overview.OpenSettingsCommand.Execute();
        await Until(() => window.GetVisualDescendants().OfType<SettingsPageView>().Any());
        await main.Router.NavigateBack.Execute();
        await overview.OpenModsMenuCommand.Execute();
        await Until(() => window.GetVisualDescendants().OfType<ModsPageView>().Any());
        await main.Router.NavigateBack.Execute();
        await Until(() => window.GetVisualDescendants().OfType<OverviewPageView>().Any());
        // Logout returns to the login page.
        await overview.Logout.Execute();
        await Until(() => window.GetVisualDescendants().OfType<LoginPageView>().Any());
    }

    [AvaloniaFact]
    public async Task Sign_in_opens_the_overview_with_the_users_profiles_news_and_header()
    {
        var overview = await SignInAsync(await StartAsync());

        Assert.Equal("player", overview.User.Name);
        Assert.NotNull(overview.SkinUrl);
        // Profiles keep the backend's order and the first one is selected.
        Assert.Equal(["Survival", "Creative"], overview.Users.Profiles.Select(p => p.Name));
        Assert.Equal("Survival", overview.Users.SelectedProfile?.Name);
        Assert.Equal(2, overview.NewsItems.Count);
        Assert.True(overview.BackendIsOnline);
        // Support for the second API version is found after sign-in, so wait for it.
        await Until(() => overview.BackendIsSupportsV2);
        // Nothing is installed yet, so the size line shows 0.
        Assert.Equal(string.Format(Text(SystemConstants.ProfileSizeTitle), 0.0), overview.ProfileSize);
    }

    [AvaloniaFact]
    public async Task Sign_in_errors_show_in_Errors()
    {
        var page = (LoginPageViewModel)(await StartAsync()).Router.GetCurrentViewModel()!;
        await page.LogInCommand.Execute();
        // Empty login and password give the EmptyFields text.
        Assert.Equal([Resources.EmptyFields], page.Errors);

        page.Login = "player";
        page.Password = "wrong";
        await page.LogInCommand.Execute();
        // A wrong password gives the localized InvalidAuthData text.
        Assert.Equal([Text(SystemConstants.InvalidAuthData)], page.Errors);

        // A fresh offline launcher: right credentials now fail with the offline text.
        page = (LoginPageViewModel)(await StartAsync(backendOnline: false)).Router.GetCurrentViewModel()!;
        page.Login = "player";
        page.Password = "secret";
        await page.LogInCommand.Execute();
        Assert.Equal([Text(SystemConstants.BackendOffline)], page.Errors);
    }

    [AvaloniaFact]
    public async Task Two_factor_user_signs_in_with_the_right_code_only()
    {
        var main = await StartAsync();
        var page = (LoginPageViewModel)main.Router.GetCurrentViewModel()!;
        page.Login = "guard";
        page.Password = "secret";
        await page.LogInCommand.Execute();
        // Guard needs a second step: the flag is set, there are no errors, and the page stays.
        Assert.True(page.IsTwoFactorRequired);
        Assert.Empty(page.Errors);

        page.TwoFactorCode = "000000";
        await page.ConfirmTwoFactorCommand.Execute();
        Assert.Equal([Text(SystemConstants.InvalidAuthData)], page.Errors);
        // A wrong code keeps the login page current.
        Assert.Same(page, main.Router.GetCurrentViewModel());

        page.TwoFactorCode = "123456";
        await page.ConfirmTwoFactorCommand.Execute();
        Assert.Equal("guard", Assert.IsType<OverviewPageViewModel>(main.Router.GetCurrentViewModel()).User.Name);
    }

    [AvaloniaFact]
    public async Task Register_checks_the_repeated_password_then_signs_the_new_account_in()
    {
        var main = await StartAsync();
        var page = (LoginPageViewModel)main.Router.GetCurrentViewModel()!;
        // A new login each run, since the backend process and its accounts are shared by every
        // test.
        page.Login = $"new{Guid.NewGuid():N}";
        page.Email = "new@aldavel.example";
        page.Password = "secret";
        page.PasswordRepeat = "other";
        await page.RegisterCommand.Execute();
        // Mismatched passwords are rejected with PasswordMismatch.
        Assert.Equal([Resources.PasswordMismatch], page.Errors);

        page.PasswordRepeat = "secret";
        await page.RegisterCommand.Execute();
        Assert.Equal(page.Login, Assert.IsType<OverviewPageViewModel>(main.Router.GetCurrentViewModel()).User.Name);

        // A second launcher registers the same login; the backend's own message is shown as it
        // comes, not translated.
        var again = (LoginPageViewModel)(await StartAsync()).Router.GetCurrentViewModel()!;
        (again.Login, again.Email, again.Password, again.PasswordRepeat) = (page.Login, page.Email, "secret", "secret");
        await again.RegisterCommand.Execute();
        Assert.Equal(["This login is taken"], again.Errors);
    }

    [AvaloniaFact]
    public async Task Links_open_in_the_browser()
    {
        var opened = Path.Combine(Directory.CreateTempSubdirectory().FullName, "opened");
        var browser = opened + ".sh";
        // A shell script that appends its first argument to a file; with BROWSER pointing to it,
        // the test expects links to open through it. The file modes need a Unix system.
        File.WriteAllText(browser, $"#!/bin/sh\necho \"$1\" >> {opened}\n");
        File.SetUnixFileMode(browser, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("BROWSER", browser);

        var overview = await SignInAsync(await StartAsync());
        await overview.OpenWebResourceCommand.Execute("https://ds.community.example");
        // Opening happens in the background, so poll the file.
        await Until(() => File.Exists(opened) && File.ReadAllText(opened).Contains("https://ds.community.example"));
    }

    [AvaloniaFact]
    public async Task Play_downloads_the_files_and_starts_the_game_for_the_user()
    {
        var overview = await SignInAsync(await StartAsync());

        await overview.PlayCommand.Execute();

        // Play downloads the files and then starts the game, which writes game.log naming user and
        // profile.
        Assert.Equal("render-distance=12\n", File.ReadAllText(ProfileFile("Survival", "config/options.txt")));
        Assert.Equal(1_500_000, new FileInfo(ProfileFile("Survival", "world.bin")).Length);
        Assert.Equal("started for player with profile Survival", File.ReadAllText(ProfileFile("Survival", "game.log")).Trim());
        // Play has finished, so no operation is active and the size line no longer shows 0.
        Assert.False(overview.IsActiveProcess);
        Assert.NotEqual(string.Format(Text(SystemConstants.ProfileSizeTitle), 0.0), overview.ProfileSize);
    }

    [AvaloniaFact]
    public async Task Cancel_stops_the_download_and_one_operation_runs_at_a_time()
    {
        var overview = await SignInAsync(await StartAsync());

        // Not awaited, so the download is still running.
        var play = overview.PlayCommand.Execute().ToTask();
        Assert.True(overview.IsActiveProcess && overview.CancelIsPossible);
        // Remove during a download must not run: no removal message appears later.
        await overview.RemoveCommand.Execute();
        await overview.CancelCommand.Execute();
        await play;

        Assert.Contains(Messages, m => m.Message == Text(SystemConstants.InstallationCancelled));
        Assert.DoesNotContain(Messages, m => m.Message == Text(SystemConstants.ProfileSuccessRemoved));
        // Cancelled before the game started, so no game.log exists.
        Assert.False(File.Exists(ProfileFile("Survival", "game.log")));
    }

    [AvaloniaFact]
    public async Task Changed_and_broken_files_are_fetched_again_and_remove_deletes_them()
    {
        var overview = await SignInAsync(await StartAsync());
        // Reinstall first, so every file is in place before damaging two of them.
        await overview.ReinstallCommand.Execute();
        File.WriteAllText(ProfileFile("Survival", "config/options.txt"), "render-distance=2\n");
        // OpenWrite does not truncate: the first 100 bytes become zeros and the length stays
        // 1,500,000, so only a hash check can spot it.
        using (var world = File.OpenWrite(ProfileFile("Survival", "world.bin")))
            world.Write(new byte[100]);

        await overview.RepairCommand.Execute();

        Assert.Equal("render-distance=12\n", File.ReadAllText(ProfileFile("Survival", "config/options.txt")));
        // Repair must fetch world.bin again, so its start is no longer 100 zeros.
        Assert.NotEqual(new byte[100], File.ReadAllBytes(ProfileFile("Survival", "world.bin")).Take(100));
        Assert.Contains(Messages, m => m.Message == Text(SystemConstants.RepairFinished));

        await overview.RemoveCommand.Execute();
        // Remove deletes the profile's whole folder and resets the size line to 0.
        Assert.False(Directory.Exists(ProfileFile("Survival", "")));
        Assert.Equal(string.Format(Text(SystemConstants.ProfileSizeTitle), 0.0), overview.ProfileSize);
        Assert.Contains(Messages, m => m.Message == Text(SystemConstants.ProfileSuccessRemoved));
    }

    [AvaloniaFact]
    public async Task Backend_state_follows_the_checker_and_offline_disables_logout()
    {
        var main = await StartAsync(backendOnline: false);
        // Point at the live backend and register services again; the login page is made anew so it
        // takes the new services.
        Environment.SetEnvironmentVariable("ALDAVEL_BACKEND_URL", BackendUrl);
        Gml.Launcher.App.RegisterLocatorServices();
        await main.Router.NavigateAndReset.Execute(new LoginPageViewModel(main));
        var overview = await SignInAsync(main);
        Assert.True(overview.BackendIsOnline);

        // Switch to the closed port; only view models built after this registration see the
        // backend as offline.
        Environment.SetEnvironmentVariable("ALDAVEL_BACKEND_URL", "http://127.0.0.1:1");
        Gml.Launcher.App.RegisterLocatorServices();

        var offline = new OverviewPageViewModel(main, overview.User);
        await Until(() => !offline.BackendIsOnline);

        // Logout cannot run while the backend is offline.
        Assert.False(await offline.Logout.CanExecute.FirstAsync());
        Assert.Contains(Messages, m => m.Message == Text(SystemConstants.BackendOffline));
    }

    [AvaloniaFact]
    public async Task Profile_page_shows_the_full_skin_and_goes_back()
    {
        var main = await StartAsync();
        var overview = await SignInAsync(main);

        await overview.OpenProfileMenuCommand.Execute();
        var profile = Assert.IsType<ProfilePageViewModel>(main.Router.GetCurrentViewModel());
        // The full skin address from the backend ends in this path.
        Assert.EndsWith("/skins/full.png", profile.FullSkinUrl);
        await profile.GoBackCommand.Execute();

        // Going back returns the same overview instance, not a new one.
        Assert.Same(overview, main.Router.GetCurrentViewModel());
    }

    [AvaloniaFact]
    public async Task Settings_page_saves_the_agents_settings()
    {
        var main = await StartAsync();
        await (await SignInAsync(main)).OpenSettingsCommand.Execute();
        var settings = Assert.IsType<SettingsPageViewModel>(main.Router.GetCurrentViewModel());

        // Setting the property saves at once, with no separate save command.
        settings.NotificationsEnabled = false;

        // LoadSettings with no path reads the default file, and a new page reads back the saved
        // value.
        Assert.Equal(new AgentSettings { NotificationsEnabled = false }, AgentStore.LoadSettings());
        Assert.False(new SettingsPageViewModel(main).NotificationsEnabled);
    }

    [AvaloniaFact]
    public async Task Mods_page_switches_optional_mods_on_and_off()
    {
        var main = await StartAsync();
        var overview = await SignInAsync(main);
        await overview.OpenModsMenuCommand.Execute();
        var mods = Assert.IsType<ModsPageViewModel>(main.Router.GetCurrentViewModel());
        // Mods load in the background; Survival has two optional mods.
        await Until(() => mods.Mods.Count == 2);
        var minimap = mods.Mods.Single(m => m.Name == "minimap");

        // Enabling writes mods/minimap.jar into the profile folder and disabling deletes it, both
        // in the background.
        minimap.IsEnabled = true;
        await Until(() => File.Exists(ProfileFile("Survival", "mods/minimap.jar")));
        minimap.IsEnabled = false;
        await Until(() => !File.Exists(ProfileFile("Survival", "mods/minimap.jar")));

        // Creative has no optional mods, so the page ends up empty.
        var empty = new ModsPageViewModel(main, overview.Users.Profiles.Single(p => p.Name == "Creative"));
        await Until(() => empty.IsEmpty);
    }
}
