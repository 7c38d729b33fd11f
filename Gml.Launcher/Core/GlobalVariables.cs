namespace Gml.Launcher.Core
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Set by BackendChecker.UpdateBackendStatus: true while the backend does not answer.
        /// </summary>
        public static bool BackendInactive { get; set; }
    }
}
