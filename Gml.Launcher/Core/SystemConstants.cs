/*
 * Holds named string constants, each equal to its own member name except MainPageTitle, which
 * carries the same string as DefaultPageTitle.
 */
namespace Gml.Launcher.Core
{
    /// <summary>
    /// These are const values, so they are copied into every compiled caller, and changing one
    /// takes a rebuild of each assembly that uses it. The class holds no state and needs no
    /// instance.
    /// </summary>
    public class SystemConstants
    {
        /// <summary>
        /// When a value is passed to ResourceLocalizationService.GetString, a resource entry with
        /// exactly that name must exist, or the call throws.
        /// </summary>
        public const string Success = "Success";
        public const string ModDisabled = "ModDisabled";
        public const string ModEnabled = "ModEnabled";
        public const string ModsEmpty = "ModsEmpty";
        public const string Empty = "Empty";
        public const string MinecraftExceptionStartException = "MinecraftExceptionStartException";
        public const string ProfileSuccessRemoved = "ProfileSuccessRemoved";
        /// <summary>
        /// MainPageTitle and DefaultPageTitle hold the same string, so a lookup by either returns
        /// the same text.
        /// </summary>
        public const string MainPageTitle = "DefaultPageTitle";
        public const string DefaultPageTitle = "DefaultPageTitle";
        public const string Error = "Error";
        public const string Information = "Information";
        public const string GameProfileError = "GameProfileError";
        public const string InvalidFolder = "InvalidFolder";
        public const string NotSetting = "NotSetting";
        public const string Updating = "Updating";
        public const string ProfileSizeTitle = "ProfileSizeTitle";
        public const string FolderLockedDuringInstall = "FolderLockedDuringInstall";
        public const string RunningFromTempTitle = "RunningFromTempTitle";
        public const string RunningFromTempMessage = "RunningFromTempMessage";
        public const string InstallationCancelled = "InstallationCancelled";
        public const string DownloadStalled = "DownloadStalled";
        public const string DownloadFileError = "DownloadFileError";
        public const string NeedSpace = "NeedSpace";
        public const string FreeSpace = "FreeSpace";
        public const string RepairFinished = "RepairFinished";
        public const string RepairFiles = "RepairFiles";
        public const string CancelButton = "CancelButton";
        public const string TimeLeft = "TimeLeft";
        public const string UnitMinutes = "UnitMinutes";
        public const string UnitSeconds = "UnitSeconds";
        public const string CopyLogs = "CopyLogs";
        public const string LogsCopied = "LogsCopied";
        public const string WhatsNewTitle = "WhatsNewTitle";
        public const string Stay = "Stay";
        public const string Files = "Files";
        public const string FilesProgress = "FilesProgress";
        public const string BytesProgress = "BytesProgress";
        public const string SpeedMegabits = "SpeedMegabits";
        public const string SpeedKilobits = "SpeedKilobits";
        /// <summary>
        /// The four DownloadRetry keys share a prefix, but nothing in this class links them, and
        /// each is looked up on its own.
        /// </summary>
        public const string DownloadRetryStalled = "DownloadRetryStalled";
        public const string DownloadRetryFailed = "DownloadRetryFailed";
        public const string DownloadRetryResume = "DownloadRetryResume";
        public const string DownloadRetryRestart = "DownloadRetryRestart";
        public const string DefaultDRpcText = "DefaultDRpcText";
        public const string PlayDRpcText = "PlayDRpcText";
        public const string Launching = "Launching";
        public const string PreparingLaunch = "PreparingLaunch";
        public const string CheckingFileIntegrity = "CheckingFileIntegrity";
        public const string ProfileNotConfigured = "ProfileNotConfigured";
        public const string UpdatingDescription = "UpdatingDescription";
        public const string InvalidAuthData = "InvalidAuthData";
        public const string InvalidSession = "InvalidSession";
        public const string Warning = "Warning";
        public const string VpnUse = "VpnUse";
        public const string Reconnecting = "Reconnecting";
        public const string LostConnection = "LostConnection";
        public const string CheckUpdates = "CheckUpdates";
        public const string InstallingUpdates = "InstallingUpdates";
        public const string FailedOs = "FailedOs";
        public const string JavaNotFound = "JavaNotFound";
        public const string IsDiskFull = "IsDiskFull";
        public const string BackendChecking = "BackendChecking";
        public const string BackendOffline = "BackendOffline";
        public const string BackendCheckingLonger = "BackendCheckingLonger";
        /// <summary>
        /// ResourceManager lookups are case-sensitive by default, so the capitals in SentrySDKInit
        /// must match the resource name exactly.
        /// </summary>
        public const string SentrySDKInit = "SentrySDKInit";
        public const string OfflineMode = "OfflineMode";
        public const string OfflineDescription = "OfflineDescription";
        public const string RestartButton = "RestartButton";
        public const string CheckBackendButton = "CheckBackendButton";
        public const string CheckBackendTitle = "CheckBackendTitle";
        public const string CheckBackendMessage = "CheckBackendMessage";
        public const string CheckBackendResultSuccessful = "CheckBackendResultSuccessful";
        public const string CheckBackendResultFailed = "CheckBackendResultFailed";
        public const string NewsOffline = "NewsOffline";
        public const string NewsEmptyTitle = "NewsEmptyTitle";
        /// <summary>
        /// Adding a key here adds no text by itself, and GetString still needs a matching resource
        /// entry to succeed.
        /// </summary>
        public const string NewsEmptyContent = "NewsEmptyContent";
    }
}
