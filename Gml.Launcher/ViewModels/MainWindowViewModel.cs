using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using Gml.Launcher.Core;
using Gml.Launcher.Core.Services;
using Gml.Launcher.ViewModels.Pages;
using ReactiveUI;
using Splat;
using Notification = Avalonia.Controls.Notifications.Notification;

namespace Gml.Launcher.ViewModels;

/// <summary>Hosts the pages and carries their messages to the window's notifications.</summary>
public class MainWindowViewModel : ReactiveObject, IScreen
{
    public RoutingState Router { get; } = new();

    public Subject<Notification> Messages { get; } = new();

    /// <summary>Opens the login page, then checks the backend; a stopped one gives the offline state.</summary>
    public async Task StartAsync()
    {
        var login = new LoginPageViewModel(this);
        await Router.NavigateAndReset.Execute(login);
        var backend = Locator.Current.GetService<IBackendChecker>()!;
        await backend.UpdateBackendStatus();
        if (backend.IsOffline)
            login.ShowMessage(SystemConstants.Error, SystemConstants.BackendOffline, NotificationType.Error);
    }
}
