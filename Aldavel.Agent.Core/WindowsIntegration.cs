/*
 * Writes and removes per-user registry entries under HKCU. These are a Run value that starts the
 * agent with the autostart argument, an AppUserModelId key holding the toast identity and its
 * activator, and a URL protocol that opens the launcher. The setters open or create their keys.
 * RemoveAll deletes all three and ignores entries that are already gone.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Aldavel.Agent.Core;

// Windows-specific registration kept in one place: autostart, the toast
// identity and the launcher protocol. Everything is per-user (HKCU).
public static class WindowsIntegration
{
    // One AUMID for the whole launcher.
    public const string Aumid = "velopack.AldavelLauncher";

    // COM class registered as the toast activator; a stable constant so the
    // registry survives launcher updates.
    private const string ToastActivatorClsid = "{6F0A3E52-8C1B-4B7E-9D2A-57D1C0E4A913}";

    public const string ProtocolScheme = "aldavel-launcher";
    public const string OpenLauncherUri = ProtocolScheme + "://open";

    // First command-line argument of an autostart launch, distinguishing it
    // from the user's own launch.
    public const string AutostartArgument = "--autostart";

    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunValue = "Aldavel";
    private const string AumidKey = @"Software\Classes\AppUserModelId\" + Aumid;
    private const string ProtocolKey = @"Software\Classes\" + ProtocolScheme;

    [SupportedOSPlatform("windows")]
    public static bool IsAutostartRegistered()
    {
        using var run = Registry.CurrentUser.OpenSubKey(RunKey);
        // Only a string value counts as registered; a value of another type reads as absent.
        return run?.GetValue(RunValue) is string;
    }

    [SupportedOSPlatform("windows")]
    public static void SetAutostart(bool enabled, string agentExePath)
    {
        using var run = Registry.CurrentUser.CreateSubKey(RunKey)!;
        if (enabled)
            run.SetValue(RunValue, $"\"{agentExePath}\" {AutostartArgument}");
        else
            run.DeleteValue(RunValue, throwOnMissingValue: false);
    }

    [SupportedOSPlatform("windows")]
    public static void RegisterToastIdentity(string displayName, string? iconPath = null)
    {
        using var key = Registry.CurrentUser.CreateSubKey(AumidKey)!;
        key.SetValue("DisplayName", displayName);
        key.SetValue("CustomActivator", ToastActivatorClsid);
        // A path to a file that doesn't exist is not stored.
        if (iconPath is not null && File.Exists(iconPath))
            key.SetValue("IconUri", iconPath);
    }

    [SupportedOSPlatform("windows")]
    public static void RegisterProtocol(string launcherExePath)
    {
        using var root = Registry.CurrentUser.CreateSubKey(ProtocolKey)!;
        root.SetValue(string.Empty, "URL:Aldavel Launcher");
        root.SetValue("URL Protocol", string.Empty);
        using var command = root.CreateSubKey(@"shell\open\command")!;
        command.SetValue(string.Empty, $"\"{launcherExePath}\" \"%1\"");
    }

    [SupportedOSPlatform("windows")]
    public static void RemoveAll()
    {
        using (var run = Registry.CurrentUser.OpenSubKey(RunKey, writable: true))
            run?.DeleteValue(RunValue, throwOnMissingValue: false);
        // Deleting the subtree also removes the shell\open\command child, and missing keys are
        // ignored, so calling this again is harmless.
        Registry.CurrentUser.DeleteSubKeyTree(AumidKey, throwOnMissingSubKey: false);
        Registry.CurrentUser.DeleteSubKeyTree(ProtocolKey, throwOnMissingSubKey: false);
    }
}
