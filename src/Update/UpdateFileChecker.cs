/*
 * Decides whether a newer installer is offered and keeps a verified copy at the configured path.
 * CheckUpdate lets one check run at a time and logs its outcome. CheckUpdateCore asks service
 * discovery for the offer, drops the history and the file when the offer isn't newer, asks the
 * guards, and reuses a recorded file that still passes. Otherwise it downloads with retries and
 * records each attempt. CheckUpdateFile checks presence, size and SHA-256 against the offer and
 * fails with UpdateException, which TryRun turns into an UpdateError.
 */
namespace Foundation.Update
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using NLog;
    using Vpn.ServiceDiscovery;

    internal sealed class UpdateFileChecker : IUpdateFileChecker
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IServiceDiscovery _serviceDiscovery;
        private readonly IUpdateHistorian _updateHistorian;
        private readonly IUpdateFileDownloader _updateFileDownloader;
        private readonly IEnumerable<IUpdateGuard> _updateGuards;
        /// <summary>
        /// 1 while a check runs, 0 otherwise; only Interlocked and Volatile touch it.
        /// </summary>
        private int _checking;

        public UpdateFileChecker(IServiceDiscovery serviceDiscovery, IUpdateHistorian updateHistorian,
            IUpdateFileDownloader updateFileDownloader, IEnumerable<IUpdateGuard> updateGuards)
        {
            _serviceDiscovery = Check.NotNull(serviceDiscovery, nameof(serviceDiscovery));
            _updateHistorian = Check.NotNull(updateHistorian, nameof(updateHistorian));
            _updateFileDownloader = Check.NotNull(updateFileDownloader, nameof(updateFileDownloader));
            _updateGuards = Check.NotNull(updateGuards, nameof(updateGuards));
        }

        public async Task CheckUpdate(UpdateConfig updateConfig)
        {
            Check.NotNull(updateConfig, nameof(updateConfig));

            var result = CheckUpdateResult.AlreadyChecking;
            // Exchange returns the old value, so only the caller that moved it from 0 to 1 runs
            // the check; an overlapping timer tick just logs AlreadyChecking.
            if (Interlocked.Exchange(ref _checking, 1) == 0)
            {
                try
                {
                    result = await CheckUpdateCore(updateConfig);
                }
                finally
                {
                    // Reset in finally, so an exception from CheckUpdateCore can't leave every
                    // later check stuck at AlreadyChecking.
                    Volatile.Write(ref _checking, 0);
                }
            }

            Log.Info(Strings.CheckUpdateDone, result);
        }

        public async Task CheckUpdateFile(UpdateConfig updateConfig, UpdateInfo updateInfo)
        {
            Check.NotNull(updateConfig, nameof(updateConfig));
            Check.NotNull(updateInfo, nameof(updateInfo));

            var file = new FileInfo(updateConfig.UpdateFilePath);
            if (!file.Exists)
                throw new UpdateException(UpdateError.NoUpdateFile);
            // Size is checked before the hash, so a truncated or wrong file is rejected without
            // reading it.
            if (file.Length != updateInfo.FileSize)
                throw new UpdateException(UpdateError.InvalidUpdateFileSize);

            using (FileStream stream = file.OpenRead())
            {
                // Convert.ToHexString gives upper-case hex, hence the case-insensitive comparison
                // with the offered hash.
                var hash = Convert.ToHexString(await SHA256.HashDataAsync(stream));
                if (!hash.Equals(updateInfo.FileHash, StringComparison.OrdinalIgnoreCase))
                    throw new UpdateException(UpdateError.InvalidUpdateFileHash);
            }
        }

        private async Task<CheckUpdateResult> CheckUpdateCore(UpdateConfig updateConfig)
        {
            var updateInfo = await _serviceDiscovery.GetUpdateInfo();
            if (updateInfo is null)
                return CheckUpdateResult.NoUpdateInfo;

            // An offer at or below the running version, e.g. 2.0 while 2.0 runs, means nothing to
            // install, so the recorded info and any leftover installer are removed.
            if (updateInfo.Version <= updateConfig.CurrentVersion)
            {
                _updateHistorian.ClearUpdateInfos();
                _updateFileDownloader.DeleteUpdateFile();
                return CheckUpdateResult.UpdateIsOld;
            }

            // All stops at the first guard that returns false; with no guards it is true.
            if (!_updateGuards.All(guard => guard.Check(updateInfo)))
                return CheckUpdateResult.UpdateGuardApplied;

            var lastUpdateInfo = _updateHistorian.GetLastUpdateInfo();
            // The download is skipped only when the recorded info matches in version and hash and
            // the file still passes. With no recorded info the null-conditional makes the first
            // test false. A failed file check is logged by TryRun and falls through to a new
            // download.
            if (lastUpdateInfo?.Version == updateInfo.Version && lastUpdateInfo.FileHash == updateInfo.FileHash &&
                await TryRun(() => CheckUpdateFile(updateConfig, updateInfo)) == UpdateError.None)
                return CheckUpdateResult.UpdateFileReady;

            // With 3 tries and a 5-second pause, a file that keeps failing costs three downloads
            // and two pauses, since no pause follows the last try.
            for (var attemptNo = 1; attemptNo <= updateConfig.MaxDownloadUpdateTries; attemptNo++)
            {
                var error = await TryRun(async () =>
                {
                    await _updateFileDownloader.Download(updateInfo, CancellationToken.None);
                    await CheckUpdateFile(updateConfig, updateInfo);
                });
                // Every try is recorded with its number and error, the successful one included.
                _updateHistorian.SaveUpdateAttempt(new UpdateAttempt
                {
                    AttemptTime = DateTime.UtcNow,
                    AttemptNo = attemptNo,
                    LastError = error,
                    UpdateUrl = updateInfo.UpdateUrl,
                    OldVersion = updateConfig.CurrentVersion,
                    UpdateVersion = updateInfo.Version
                });

                if (error == UpdateError.None)
                {
                    // The info is saved only after the file passed, which is what lets the
                    // shortcut above and Updater.IsUpdateReady rely on it.
                    _updateHistorian.SaveUpdateInfo(updateInfo);
                    return CheckUpdateResult.UpdateFileReady;
                }

                if (attemptNo < updateConfig.MaxDownloadUpdateTries)
                    await Task.Delay(updateConfig.PauseBetweenTries);
            }

            // After the last failed try the file is deleted; the recorded info is left as it is.
            _updateFileDownloader.DeleteUpdateFile();
            return CheckUpdateResult.InvalidUpdateFile;
        }

        private static async Task<UpdateError> TryRun(Func<Task> action)
        {
            try
            {
                await action();
                return UpdateError.None;
            }
            catch (Exception e)
            {
                Log.Warn(e, Strings.ErrorUpdateFile);
                // Exceptions other than UpdateException, such as HTTP or IO failures, become
                // UpdateError.Unknown.
                return (e as UpdateException)?.Error ?? UpdateError.Unknown;
            }
        }
    }
}
