/*
 * Lists a profile's optional mods and lets each one be toggled. The constructor starts LoadAsync
 * without awaiting it, so the list arrives later through the Mods and IsEmpty notifications. Each
 * ModItemViewModel carries a callback to SwitchAsync. Flipping a row's IsEnabled sends the new
 * state to the client manager and reports the outcome as a notification, or reports the backend as
 * offline on a network failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using Gml.Client.Interfaces;
using Gml.Dto.Profile;
using Gml.Launcher.Core;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

/// <summary>The selected profile's optional mods, each switched on or off through the client.</summary>
public class ModsPageViewModel : PageViewModelBase
{
    private readonly IGmlClientManager _manager = GetService<IGmlClientManager>();
    private IReadOnlyList<ModItemViewModel> _mods = [];
    private bool _isEmpty;

    public ModsPageViewModel(IScreen screen, ProfileReadDto profile) : base(screen)
    {
        Profile = profile;
        GoBackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute());
        // The load runs in the background; the page can be shown before the list arrives.
        _ = LoadAsync();
    }

    public ProfileReadDto Profile { get; }
    public IReadOnlyList<ModItemViewModel> Mods { get => _mods; set => this.RaiseAndSetIfChanged(ref _mods, value); }
    public bool IsEmpty { get => _isEmpty; set => this.RaiseAndSetIfChanged(ref _isEmpty, value); }

    public ReactiveCommand<Unit, IRoutableViewModel> GoBackCommand { get; }

    private async Task LoadAsync()
    {
        try
        {
            // Each row starts with the state the client manager reports for that mod.
            Mods = (await _manager.GetOptionalModsAsync(Profile))
                .Select(mod => new ModItemViewModel(mod, _manager.IsModEnabled(Profile, mod), SwitchAsync)).ToList();
            // IsEmpty is set only after a successful load, so it stays false when the load fails.
            IsEmpty = Mods.Count == 0;
        }
        catch (HttpRequestException)
        {
            ShowMessage(SystemConstants.Error, SystemConstants.BackendOffline, NotificationType.Error);
        }
    }

    private async Task SwitchAsync(ModItemViewModel item, bool enabled)
    {
        try
        {
            await _manager.SetModEnabledAsync(Profile, item.Mod, enabled);
            // The mod's name fills the message's format placeholder.
            ShowMessage(SystemConstants.Success, enabled ? SystemConstants.ModEnabled : SystemConstants.ModDisabled,
                NotificationType.Success, item.Name);
        }
        catch (HttpRequestException)
        {
            ShowMessage(SystemConstants.Error, SystemConstants.BackendOffline, NotificationType.Error);
        }
    }
}

public class ModItemViewModel : ReactiveObject
{
    private bool _isEnabled;

    public ModItemViewModel(ProfileFileReadDto mod, bool isEnabled, Func<ModItemViewModel, bool, Task> switchAsync)
    {
        Mod = mod;
        _isEnabled = isEnabled;
        // Skip(1) drops the current value that WhenAnyValue emits on subscribe, so building a row
        // does not call the backend; only later changes do.
        this.WhenAnyValue(x => x.IsEnabled).Skip(1).Subscribe(enabled => _ = switchAsync(this, enabled));
    }

    public ProfileFileReadDto Mod { get; }
    /// <summary>
    /// A path such as mods/example.jar gives example.
    /// </summary>
    public string Name => System.IO.Path.GetFileNameWithoutExtension(Mod.Path);
    public bool IsEnabled { get => _isEnabled; set => this.RaiseAndSetIfChanged(ref _isEnabled, value); }
}
