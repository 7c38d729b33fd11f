/*
 * Main page after sign-in. It shows the user's profiles, news and backend state, and runs play,
 * reinstall, repair and remove on the selected profile. Each of those four goes through RunAsync,
 * which hands the work to an InstallationSession with a cancellation token, sets the busy flags
 * around it and maps failures to notifications. Downloads report through ShowProgress, which turns
 * each DownloadProgress into the headline, percentages, file line and speed on screen. Backend
 * failures lead to RecheckBackendAsync, which refreshes the shared checker and the BackendIsOnline
 * flag that also gates Logout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using Gml.Client;
using Gml.Client.Interfaces;
using Gml.Dto.News;
using Gml.Dto.Profile;
using Gml.Dto.User;
using Gml.Launcher.Core;
using Gml.Launcher.Core.Services;
using Gml.Launcher.ViewModels.Components;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

public class OverviewPageViewModel : PageViewModelBase
{
    private readonly IGmlClientManager _manager = GetService<IGmlClientManager>();
    private readonly IBackendChecker _backend = GetService<IBackendChecker>();
    private readonly InstallationSession _session = new();
    private bool _backendIsOnline;
    private bool _backendIsSupportsV2;
    private bool _isActiveProcess;
    private bool _cancelIsPossible;
    private string? _profileSize;
    private string? _headLine;
    private string? _description;
    private double? _percentage;
    private string? _currentFile;
    private string? _currentFileProgress;
    private double _currentFileBarValue;
    private string? _speedDownload;
    private string? _retryNotice;
    private IReadOnlyList<NewsReadDto> _newsItems = [];

    public OverviewPageViewModel(IScreen screen, UserReadDto user) : base(screen)
    {
        User = user;
        // Starts from the checker's last known state; LoadAsync checks it again right away.
        BackendIsOnline = !_backend.IsOffline;
        var online = this.WhenAnyValue(x => x.BackendIsOnline);

        PlayCommand = ReactiveCommand.CreateFromTask(() => RunAsync(PlayAsync));
        ReinstallCommand = ReactiveCommand.CreateFromTask(() => RunAsync(async (profile, token) =>
        {
            // Reinstall removes the profile through the manager before downloading it again.
            _manager.RemoveProfile(profile);
            await DownloadAsync(profile, token);
        }));
        RepairCommand = ReactiveCommand.CreateFromTask(() => RunAsync(async (profile, token) =>
        {
            // Repair runs the same download that starts play, then reports success instead of
            // launching.
            await DownloadAsync(profile, token);
            ShowMessage(SystemConstants.Success, SystemConstants.RepairFinished, NotificationType.Success);
        }));
        // Remove has nothing to await, yet it still goes through RunAsync, so the busy flags and
        // the size refresh apply to it too.
        RemoveCommand = ReactiveCommand.CreateFromTask(() => RunAsync((profile, _) =>
        {
            _manager.RemoveProfile(profile);
            ShowMessage(SystemConstants.Success, SystemConstants.ProfileSuccessRemoved, NotificationType.Success);
            return Task.CompletedTask;
        }));
        // A cancelled operation surfaces in RunAsync as OperationCanceledException, which shows
        // the cancelled message.
        CancelCommand = ReactiveCommand.Create(_session.Cancel);
        // Enabled only while BackendIsOnline is true; it waits for the session to stop before
        // returning to the login page with a fresh navigation stack.
        Logout = ReactiveCommand.CreateFromTask(async () =>
        {
            await _session.StopAsync();
            await HostScreen.Router.NavigateAndReset.Execute(new LoginPageViewModel(HostScreen));
        }, online);
        OpenSettingsCommand = ReactiveCommand.CreateFromObservable(
            () => HostScreen.Router.Navigate.Execute(new SettingsPageViewModel(HostScreen)));
        OpenModsMenuCommand = ReactiveCommand.CreateFromObservable(
            () => HostScreen.Router.Navigate.Execute(new ModsPageViewModel(HostScreen, Users.SelectedProfile!)));
        OpenProfileMenuCommand = ReactiveCommand.CreateFromObservable(
            () => HostScreen.Router.Navigate.Execute(new ProfilePageViewModel(HostScreen, User)));

        // Recomputes the shown size whenever the selection changes, including the initial null
        // that WhenAnyValue emits on subscribe.
        Users.WhenAnyValue(x => x.SelectedProfile).Subscribe(_ => UpdateProfileSize());
        // Started without awaiting, so the page appears before profiles and news arrive.
        _ = LoadAsync();
    }

    public UserReadDto User { get; }
    public string? SkinUrl => User.SkinUrl;
    public ProfileListViewModel Users { get; } = new();

    public bool BackendIsOnline { get => _backendIsOnline; set => this.RaiseAndSetIfChanged(ref _backendIsOnline, value); }
    public bool BackendIsSupportsV2 { get => _backendIsSupportsV2; set => this.RaiseAndSetIfChanged(ref _backendIsSupportsV2, value); }
    public bool IsActiveProcess { get => _isActiveProcess; set => this.RaiseAndSetIfChanged(ref _isActiveProcess, value); }
    public bool CancelIsPossible { get => _cancelIsPossible; set => this.RaiseAndSetIfChanged(ref _cancelIsPossible, value); }
    public string? ProfileSize { get => _profileSize; set => this.RaiseAndSetIfChanged(ref _profileSize, value); }
    public string? HeadLine { get => _headLine; set => this.RaiseAndSetIfChanged(ref _headLine, value); }
    public string? Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }
    public double? Percentage { get => _percentage; set => this.RaiseAndSetIfChanged(ref _percentage, value); }
    public string? CurrentFile { get => _currentFile; set => this.RaiseAndSetIfChanged(ref _currentFile, value); }
    public string? CurrentFileProgress { get => _currentFileProgress; set => this.RaiseAndSetIfChanged(ref _currentFileProgress, value); }
    public double CurrentFileBarValue { get => _currentFileBarValue; set => this.RaiseAndSetIfChanged(ref _currentFileBarValue, value); }
    public string? SpeedDownload { get => _speedDownload; set => this.RaiseAndSetIfChanged(ref _speedDownload, value); }
    public string? RetryNotice { get => _retryNotice; set => this.RaiseAndSetIfChanged(ref _retryNotice, value); }
    public IReadOnlyList<NewsReadDto> NewsItems { get => _newsItems; set => this.RaiseAndSetIfChanged(ref _newsItems, value); }

    public ReactiveCommand<Unit, Unit> PlayCommand { get; }
    public ReactiveCommand<Unit, Unit> ReinstallCommand { get; }
    public ReactiveCommand<Unit, Unit> RepairCommand { get; }
    public ReactiveCommand<Unit, Unit> RemoveCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    public ReactiveCommand<Unit, Unit> Logout { get; }
    public ReactiveCommand<Unit, IRoutableViewModel> OpenSettingsCommand { get; }
    public ReactiveCommand<Unit, IRoutableViewModel> OpenModsMenuCommand { get; }
    public ReactiveCommand<Unit, IRoutableViewModel> OpenProfileMenuCommand { get; }
    public ReactiveCommand<string, Unit> OpenWebResourceCommand => OpenLinkCommand;

    private async Task LoadAsync()
    {
        try
        {
            // The backend is checked first, so the offline state is known before the data
            // requests.
            await RecheckBackendAsync();
            await Users.LoadAsync(_manager, User);
            NewsItems = await _manager.GetNewsAsync();
            // A failure in any earlier step skips the rest, so the news and the version flag keep
            // their defaults.
            BackendIsSupportsV2 = await _manager.GetApiVersionAsync() >= 2;
        }
        catch (HttpRequestException)
        {
            // Only HttpRequestException is handled here; it leads to another check, which may show
            // the offline message.
            await RecheckBackendAsync();
        }
    }

    private async Task PlayAsync(ProfileReadDto profile, CancellationToken token)
    {
        await DownloadAsync(profile, token);
        // Once the files are in place the cancel flag drops, though the token still ends the wait
        // for exit by throwing OperationCanceledException.
        CancelIsPossible = false;
        HeadLine = Localization.GetString(SystemConstants.Launching);
        // The game handle is disposed when the wait ends, whether by exit, cancellation or error.
        using var game = _manager.StartGame(profile, User);
        await game.WaitForExitAsync(token);
    }

    private Task DownloadAsync(ProfileReadDto profile, CancellationToken token)
    {
        HeadLine = Localization.GetString(SystemConstants.CheckingFileIntegrity);
        Description = profile.Name;
        // Null clears the previous run's percentage until the first progress report arrives.
        Percentage = null;
        // Progress<T> posts each report to the synchronization context captured here, so
        // ShowProgress runs on the UI thread when the download starts there.
        return _manager.DownloadProfileAsync(profile, new Progress<DownloadProgress>(ShowProgress), token);
    }

    private void ShowProgress(DownloadProgress progress)
    {
        const double megabyte = 1024 * 1024;
        HeadLine = Localization.GetString(SystemConstants.Updating);
        Description = string.Format(Localization.GetString(SystemConstants.FilesProgress), progress.FilesDone, progress.FilesTotal);
        // A total of zero bytes counts as done and avoids dividing by zero; 30 MB done of 120 MB
        // gives 25.
        Percentage = progress.BytesTotal == 0 ? 100 : 100.0 * progress.BytesDone / progress.BytesTotal;
        CurrentFile = progress.CurrentFile;
        // Byte counts are shown in mebibytes: 5,242,880 bytes becomes 5.
        CurrentFileProgress = string.Format(Localization.GetString(SystemConstants.BytesProgress),
            progress.FileBytes / megabyte, progress.FileSize / megabyte);
        CurrentFileBarValue = progress.FileSize == 0 ? 100 : 100.0 * progress.FileBytes / progress.FileSize;
        // Bytes per second become megabits per second: 1,250,000 B/s times 8 is 10,000,000 bits,
        // shown as 10.
        SpeedDownload = string.Format(Localization.GetString(SystemConstants.SpeedMegabits), progress.BytesPerSecond * 8 / 1e6);
        // Shown only while the latest report says a retry is under way; cleared by the next report
        // or when the operation ends.
        RetryNotice = progress.Retrying ? Localization.GetString(SystemConstants.DownloadRetryFailed) : null;
    }

    /// <summary>One operation at a time through the session; its end, or why it stopped, is shown.</summary>
    private async Task RunAsync(Func<ProfileReadDto, CancellationToken, Task> operation)
    {
        // With no profile selected, every operation command does nothing.
        if (Users.SelectedProfile is not { } profile)
            return;
        // Exceptions other than the four types caught below propagate to the command.
        try
        {
            await _session.RunAsync(async token =>
            {
                // Set inside the callback, so the flags follow the work that the session actually
                // runs rather than the button press.
                IsActiveProcess = CancelIsPossible = true;
                try
                {
                    await operation(profile, token);
                }
                finally
                {
                    // Reset in finally, so the page leaves the busy state even after failure or
                    // cancellation; the size is recomputed because installing or removing changes
                    // it.
                    IsActiveProcess = CancelIsPossible = false;
                    RetryNotice = null;
                    UpdateProfileSize();
                }
            });
        }
        catch (OperationCanceledException)
        {
            // Cancellation during the download or during the wait for game exit ends here as an
            // information message.
            ShowMessage(SystemConstants.Information, SystemConstants.InstallationCancelled, NotificationType.Information);
        }
        catch (HttpRequestException)
        {
            // A network failure rechecks the backend; BackendIsOnline may turn false, which also
            // disables Logout.
            await RecheckBackendAsync();
        }
        catch (Win32Exception)
        {
            ShowMessage(SystemConstants.Error, SystemConstants.JavaNotFound, NotificationType.Error);
        }
        catch (IOException)
        {
            ShowMessage(SystemConstants.Error, SystemConstants.DownloadFileError, NotificationType.Error);
        }
    }

    /// <summary>A backend call failed: check the backend again and show whether it is offline.</summary>
    private async Task RecheckBackendAsync()
    {
        // The checker is one shared instance from the locator, so this refresh also updates the
        // state that other pages read.
        await _backend.UpdateBackendStatus();
        BackendIsOnline = !_backend.IsOffline;
        if (!BackendIsOnline)
            ShowMessage(SystemConstants.Error, SystemConstants.BackendOffline, NotificationType.Error);
    }

    /// <summary>
    /// The local size is shown in mebibytes through the ProfileSizeTitle text; 2,147,483,648 bytes
    /// gives 2048.
    /// </summary>
    private void UpdateProfileSize()
        => ProfileSize = Users.SelectedProfile is { } profile
            ? string.Format(Localization.GetString(SystemConstants.ProfileSizeTitle), _manager.GetProfileSize(profile) / (1024.0 * 1024))
            : null;
}
