using System;
using System.Reactive;
using System.Reactive.Linq;
using Aldavel.Agent.Core;
using Gml.Launcher.Core.Services;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

/// <summary>The agent's settings; each change is saved at once, so that the agent reads it.</summary>
public class SettingsPageViewModel : PageViewModelBase
{
    private bool _autostartEnabled;
    private bool _notificationsEnabled;

    public SettingsPageViewModel(IScreen screen) : base(screen)
    {
        var settings = DesktopIntegration.LoadSettings();
        _autostartEnabled = settings.AutostartEnabled;
        _notificationsEnabled = settings.NotificationsEnabled;
        GoBackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute());

        this.WhenAnyValue(x => x.AutostartEnabled, x => x.NotificationsEnabled)
            .Skip(1)
            .Subscribe(values => DesktopIntegration.SaveSettings(settings with
            {
                AutostartEnabled = values.Item1,
                NotificationsEnabled = values.Item2,
            }));
    }

    public bool AutostartEnabled { get => _autostartEnabled; set => this.RaiseAndSetIfChanged(ref _autostartEnabled, value); }
    public bool NotificationsEnabled { get => _notificationsEnabled; set => this.RaiseAndSetIfChanged(ref _notificationsEnabled, value); }

    public ReactiveCommand<Unit, IRoutableViewModel> GoBackCommand { get; }
}
