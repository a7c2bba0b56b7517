/*
 * Log messages of the update module.
 */
namespace Foundation.Update
{
    /// <summary>
    /// The update module's messages.
    /// </summary>
    internal static class Strings
    {
        public const string UpdateFileExitCodeError = "The update file exited with code {0}.";
        public const string ErrorHistorianLoad = "Failed to load the update history.";
        public const string ErrorCheckUpdate = "Failed to check for an update.";
        /// <summary>
        /// UpdateFileChecker logs this with the CheckUpdateResult of each check as its {0}.
        /// </summary>
        public const string CheckUpdateDone = "Update check: {0}.";
        public const string ErrorRunUpdate = "Failed to run the update file.";
        public const string ErrorUpdateFile = "Failed to get or check the update file.";
    }
}
