using System;
using System.Net.Http;
using Avalonia.Controls.Notifications;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Gml.Launcher.Core.Services;
using Gml.Launcher.ViewModels;

namespace Gml.Launcher.Views;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    public MainWindow()
    {
        InitializeComponent();
    }

    protected override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        var notifications = new WindowNotificationManager(this) { Position = NotificationPosition.BottomRight, MaxItems = 3 };
        ViewModel!.Messages.Subscribe(message => Dispatcher.UIThread.Post(() => notifications.Show(message)));

        // A second launcher asks this one to come to the front.
        DesktopIntegration.ListenForShowRequests(() => Dispatcher.UIThread.Post(() =>
        {
            Show();
            Activate();
        }));
        DesktopIntegration.EnsureAgentRunning();

        await ViewModel.StartAsync();

        if (!DesktopIntegration.IsInstalled)
            return;
        try
        {
            if (await DesktopIntegration.CheckInstalledUpdateAsync() is { } update)
                await DesktopIntegration.DownloadAndRestartAsync(update, _ => { });
        }
        catch (HttpRequestException)
        {
            // No update feed now: the next start tries again.
        }
    }
}
