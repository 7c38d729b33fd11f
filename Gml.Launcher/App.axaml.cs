/*
 * Starts the Avalonia app. It registers the shared services and page views in Splat's locator,
 * then, under a desktop lifetime, opens the main window with its view model. The services must be
 * registered before any page view model is built, because page view models resolve them when they
 * are constructed and throw ServiceNotFoundException when one is missing.
 */
using System;
using Aldavel.Agent.Core;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Gml.Client;
using Gml.Client.Interfaces;
using Gml.Launcher.Core.Services;
using Gml.Launcher.ViewModels;
using Gml.Launcher.ViewModels.Pages;
using Gml.Launcher.Views;
using Gml.Launcher.Views.Pages;
using ReactiveUI;
using Splat;

namespace Gml.Launcher;

public partial class App : Application
{
    /// <summary>Used when ALDAVEL_BACKEND_URL is unset or empty.</summary>
    public const string DefaultBackendUrl = "https://launcher.aldavel.example";

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        RegisterLocatorServices();
        // Other lifetimes get no main window.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new MainWindow { DataContext = new MainWindowViewModel() };

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>The backend from ALDAVEL_BACKEND_URL; profiles live in the per-user folder beside the agent's.</summary>
    public static void RegisterLocatorServices()
    {
        // A variable that is set and has at least one character wins; an unset or empty one falls
        // back to DefaultBackendUrl.
        var backend = Environment.GetEnvironmentVariable("ALDAVEL_BACKEND_URL") is { Length: > 0 } url
            ? url
            : DefaultBackendUrl;
        // RegisterConstant keeps one instance that every resolve returns, so all pages share one
        // client manager, one backend checker and one localization service.
        Locator.CurrentMutable.RegisterConstant<IGmlClientManager>(new GmlClientManager(backend, AgentPaths.Directory));
        Locator.CurrentMutable.RegisterConstant<IBackendChecker>(new BackendChecker());
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new ResourceLocalizationService());
        // Register takes a factory, so every resolve builds a new view; ReactiveUI's view locator
        // finds a page's view through these IViewFor entries.
        Locator.CurrentMutable.Register<IViewFor<LoginPageViewModel>>(() => new LoginPageView());
        Locator.CurrentMutable.Register<IViewFor<OverviewPageViewModel>>(() => new OverviewPageView());
        Locator.CurrentMutable.Register<IViewFor<ProfilePageViewModel>>(() => new ProfilePageView());
        Locator.CurrentMutable.Register<IViewFor<SettingsPageViewModel>>(() => new SettingsPageView());
        Locator.CurrentMutable.Register<IViewFor<ModsPageViewModel>>(() => new ModsPageView());
    }
}
