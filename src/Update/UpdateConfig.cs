/*
 * Holds update settings that are fixed at construction and exposed read-only: the current version,
 * the update file path, the number of download tries and the pause between tries.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Update
{
    internal sealed class UpdateConfig
    {
        private readonly Version _currentVersion;
        private readonly string _updateFilePath;
        private readonly int _maxDownloadUpdateTries;
        private readonly TimeSpan _pauseBetweenTries;

        public UpdateConfig(Version currentVersion, string updateFilePath, int maxDownloadUpdateTries, TimeSpan pauseBetweenTries)
        {
            // Only the version and the path are checked; the try count and the pause are stored as
            // given, so zero or negative values pass through unchanged.
            _currentVersion         = currentVersion.NotNull(nameof(currentVersion));
            _updateFilePath         = updateFilePath.NotEmpty(nameof(updateFilePath));
            _maxDownloadUpdateTries = maxDownloadUpdateTries;
            _pauseBetweenTries      = pauseBetweenTries;
        }

        public Version CurrentVersion => _currentVersion;
        public string UpdateFilePath => _updateFilePath;
        public int MaxDownloadUpdateTries => _maxDownloadUpdateTries;

        /// <remarks>
        ///     <para>Controls the pause between unsucessful tries.</para>
        /// </remarks>
        public TimeSpan PauseBetweenTries => _pauseBetweenTries;
    }
}
