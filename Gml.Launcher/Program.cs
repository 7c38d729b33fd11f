using System;
using Avalonia;
using Avalonia.ReactiveUI;
using Gml.Launcher.Core.Services;
using Velopack;

namespace Gml.Launcher;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack's install and update hooks run first and may end the process.
        DesktopIntegration.ConfigureInstallerHooks(VelopackApp.Build()).Run();

        // A running copy shows its own window instead.
        if (DesktopIntegration.SignalRunningCopy())
            return;

        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace()
            .UseReactiveUI();
}
