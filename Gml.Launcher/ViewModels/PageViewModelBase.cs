/*
 * Base of the routed pages. It keeps the hosting screen and uses its own type name as the route
 * segment. It resolves services from Splat's locator and sends localized messages to the main
 * window's notification stream.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using Avalonia.Controls.Notifications;
using Gml.Launcher.Core.Exceptions;
using Gml.Launcher.Core.Services;
using ReactiveUI;
using Splat;
using Notification = Avalonia.Controls.Notifications.Notification;

namespace Gml.Launcher.ViewModels;

public abstract class PageViewModelBase : ReactiveObject, IRoutableViewModel
{
    protected PageViewModelBase(IScreen screen)
    {
        HostScreen = screen;
        OpenLinkCommand = ReactiveCommand.Create<string>(OpenLink);
    }

    public IScreen HostScreen { get; }

    public string UrlPathSegment => GetType().Name;

    /// <summary>Opens an address in the browser.</summary>
    public ReactiveCommand<string, Unit> OpenLinkCommand { get; }

    /// <summary>
    /// Resolved when the page is built, so the localization service must be registered before any
    /// page exists.
    /// </summary>
    protected ILocalizationService Localization { get; } = GetService<ILocalizationService>();

    /// <summary>
    /// A missing registration throws ServiceNotFoundException instead of returning null.
    /// </summary>
    protected static T GetService<T>() => Locator.Current.GetService<T>() ?? throw new ServiceNotFoundException(typeof(T));

    /// <summary>Shows a message as the main window's notification; both keys are SystemConstants keys.</summary>
    public void ShowMessage(string titleKey, string messageKey, NotificationType type, params object[] args)
        => ((MainWindowViewModel)HostScreen).Messages.OnNext(new Notification(Localization.GetString(titleKey),
            string.Format(Localization.GetString(messageKey), args), type));

    /// <summary>
    /// UseShellExecute lets the operating system open the address with its default handler; the
    /// returned process handle is disposed at once.
    /// </summary>
    private static void OpenLink(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
}
