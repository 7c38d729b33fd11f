using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velopack;
using Velopack.Locators;
using Aldavel.Agent.Core;

namespace Gml.Launcher.Core.Services;

/// <summary>
/// Мост между лаунчером и агентом. Лаунчер отвечает за установку/обновление
/// (Velopack) и запуск агента: в этом же каталоге лежит AldavelAgent.exe. Настройки оба
/// процесса читают через Aldavel.Agent.Core, UI-синхронизация идёт через именованное событие.
/// </summary>
public static class DesktopIntegration
{
    /// <summary>Адрес ленты обновлений: из переменной окружения, иначе адрес по умолчанию</summary>
    public static string UpdateFeed =>
        Environment.GetEnvironmentVariable("ALDAVEL_UPDATE_URL") is { Length: > 0 } url
            ? url
            : DefaultUpdateFeed;

    /// <summary>
    /// Used when ALDAVEL_UPDATE_URL is unset or empty.
    /// </summary>
    public const string DefaultUpdateFeed = "https://launcher.aldavel.example/updates/win-x64";

    /// <summary>Событие в Local\-пространстве: сигнал «покажи окно» для уже запущенной копии лаунчера</summary>
    private const string ShowWindowEventName = "Local\\Aldavel-Launcher-Show";

    /// <summary>
    /// The agent must sit next to the launcher executable. Without it, IsAvailable is false and no
    /// agent work is done.
    /// </summary>
    private static string AgentPath => Path.Combine(AppContext.BaseDirectory, "AldavelAgent.exe");

    /// <summary>
    /// Установленная сборка на Windows с агентом в том же каталоге.
    /// </summary>
    public static bool IsAvailable => OperatingSystem.IsWindows() && IsInstalled && File.Exists(AgentPath);

    public static bool IsInstalled
    {
        get
        {
            try
            {
                // Any failure while asking Velopack counts as not installed.
                return VelopackLocator.IsCurrentSet && VelopackLocator.Current.CurrentlyInstalledVersion is not null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Регистрации применяются после установки и обновления и снимаются перед удалением.
    /// </summary>
    public static VelopackApp ConfigureInstallerHooks(VelopackApp app)
    {
        if (OperatingSystem.IsWindows())
        {
            // Install and update apply the same registrations, so paths are rewritten after every
            // update.
            app.OnAfterInstallFastCallback(_ => ApplyRegistrations())
                .OnAfterUpdateFastCallback(_ => ApplyRegistrations())
                .OnBeforeUninstallFastCallback(_ => RemoveRegistrations());
        }

        return app;
    }

    /// <summary>
    /// Один и тот же набор для install и update. Исключения здесь глотаются: отказ реестра
    /// не должен мешать пользователю зайти на сервер.
    /// </summary>
    public static void ApplyRegistrations()
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            // Autostart follows the saved agent setting and points at the agent executable, not
            // the launcher.
            WindowsIntegration.SetAutostart(AgentStore.LoadSettings().AutostartEnabled, AgentPath);
            // The link protocol opens Aldavel.exe from this same folder.
            WindowsIntegration.RegisterProtocol(Path.Combine(AppContext.BaseDirectory, "Aldavel.exe"));
            WindowsIntegration.RegisterToastIdentity("Aldavel");
        }
        catch (Exception)
        {
        }
    }

    private static void RemoveRegistrations()
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            WindowsIntegration.RemoveAll();
        }
        catch (Exception)
        {
        }
    }

    public static AgentSettings LoadSettings() => AgentStore.LoadSettings();

    public static void SaveSettings(AgentSettings settings)
    {
        AgentStore.SaveSettings(settings);

        // Settings are saved regardless. Registry changes and the agent notification happen only
        // for an installed Windows build with the agent present.
        if (!IsAvailable || !OperatingSystem.IsWindows())
        {
            return;
        }

        // Автозапуск держится ссылкой на исполняемый файл агента — обновить её нужно самому.
        WindowsIntegration.SetAutostart(settings.AutostartEnabled, AgentPath);
        // Sent after autostart is updated, so the agent rereads settings that are already on disk.
        AgentSignals.NotifySettingsChanged();
    }

    /// <summary>
    /// Запускает агент, если сборка установлена и агент ещё не работает.
    /// </summary>
    public static void EnsureAgentRunning()
    {
        if (!IsAvailable)
        {
            return;
        }

        try
        {
            // Prevents starting a second agent.
            if (AgentSignals.IsAgentRunning())
            {
                return;
            }

            // The process handle is released at once. The agent is neither awaited nor tracked,
            // and a start failure is ignored.
            Process.Start(new ProcessStartInfo(AgentPath)
            {
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            })?.Dispose();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Проверка обновлений через Velopack по ленте UpdateFeed.
    /// </summary>
    public static async Task<UpdateInfo> CheckInstalledUpdateAsync() =>
        await new UpdateManager(UpdateFeed).CheckForUpdatesAsync().ConfigureAwait(false);

    /// <summary>
    /// Процесс завершается здесь: Velopack применяет скачанное обновление и перезапускает лаунчер.
    /// </summary>
    public static async Task DownloadAndRestartAsync(UpdateInfo update, Action<int> progress)
    {
        var manager = new UpdateManager(UpdateFeed);

        // The download is cancelled after 30 minutes. The cancellation propagates as an exception,
        // so the apply step below is never reached.
        using var timeout = new CancellationTokenSource(TimeSpan.FromMinutes(30));
        await manager.DownloadUpdatesAsync(update, progress, timeout.Token).ConfigureAwait(false);
        // Reached only after a complete download. The launcher restarts here.
        manager.ApplyUpdatesAndRestart(update.TargetFullRelease);
    }

    /// <summary>
    /// Просьба «покажи окно» для уже работающей копии.
    /// </summary>
    public static bool SignalRunningCopy()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        try
        {
            // No event means no copy is listening. False lets the caller continue its own startup.
            if (!EventWaitHandle.TryOpenExisting(ShowWindowEventName, out var handle))
            {
                return false;
            }

            using (handle)
            {
                // The AutoReset event releases one waiting listener once.
                handle.Set();
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void ListenForShowRequests(Action show)
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            // If the name already exists, the existing event is opened. The handle is kept for the
            // life of the process.
            var handle = new EventWaitHandle(false, EventResetMode.AutoReset, ShowWindowEventName);

            new Thread(() =>
            {
                while (handle.WaitOne())
                {
                    // Runs on this background thread, not the UI thread. The callback must marshal
                    // UI work itself.
                    show();
                }
            })
            { IsBackground = true, Name = "show-window-listener" }.Start();
        }
        catch (Exception)
        {
        }
    }
}
