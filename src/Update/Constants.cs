/*
 * Fixed settings of the update module: the store keys for its history, the installer's name and
 * switch, how many attempts the history keeps, and the retry and check timings.
 */
namespace Foundation.Update
{
    using System;

    /// <summary>
    /// The update module's fixed settings.
    /// </summary>
    internal static class Constants
    {
        public const string InstallUpdateSwitch = "/install";
        public const string UpdateFileName = "FoundationUpdate.exe";
        public const string UpdateInfosKey = "Update.Infos";
        public const string UpdateAttemptsKey = "Update.Attempts";
        public const int UpdateAttemptsToKeep = 10;
        public const int MaxDownloadUpdateTries = 3;

        public static readonly TimeSpan PauseBetweenTries = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Period that UpdateConfigurator passes to Updater.Start; the first check runs at once,
        /// not after this interval.
        /// </summary>
        public static readonly TimeSpan CheckUpdateInterval = TimeSpan.FromHours(4);
    }
}
