/*
 * Runs checks on a timer, tells subscribers when a verified newer installer is ready, and starts
 * that installer on request. Each timer tick lets the checker check and download, then checks
 * again through IsUpdateReady. IsUpdateReady takes the last recorded info from the historian and
 * has the checker verify the file. UpdateFileReady is raised only for a newer version whose file
 * passes.
 */
namespace Foundation.Update
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using NLog;

    internal sealed class Updater : IUpdater
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly UpdateConfig _updateConfig;
        private readonly IUpdateHistorian _updateHistorian;
        private readonly IUpdateFileChecker _updateFileChecker;
        private readonly IUpdateFileExecutor _updateFileExecutor;
        /// <summary>
        /// Set by Start; null until then, which Dispose allows.
        /// </summary>
        private Timer _timer;

        public Updater(UpdateConfig updateConfig, IUpdateHistorian updateHistorian,
            IUpdateFileChecker updateFileChecker, IUpdateFileExecutor updateFileExecutor)
        {
            _updateConfig = Check.NotNull(updateConfig, nameof(updateConfig));
            _updateHistorian = Check.NotNull(updateHistorian, nameof(updateHistorian));
            _updateFileChecker = Check.NotNull(updateFileChecker, nameof(updateFileChecker));
            _updateFileExecutor = Check.NotNull(updateFileExecutor, nameof(updateFileExecutor));
        }

        public event EventHandler UpdateFileReady;

        public void Start(TimeSpan interval, bool once)
        {
            // Due time zero runs the first check at once; with once set the period is infinite, so
            // there is a single check.
            _timer = new Timer(_ => CheckUpdate(), null, TimeSpan.Zero, once ? Timeout.InfiniteTimeSpan : interval);
        }

        public async Task<bool> IsUpdateReady()
        {
            var updateInfo = _updateHistorian.GetLastUpdateInfo();
            // A recorded version at or below the running one counts as not ready, even if its file
            // is still present.
            if (updateInfo is null || updateInfo.Version <= _updateConfig.CurrentVersion)
                return false;

            try
            {
                await _updateFileChecker.CheckUpdateFile(_updateConfig, updateInfo);
                return true;
            }
            catch (UpdateException e)
            {
                Log.Warn(e, Strings.ErrorUpdateFile);
                return false;
            }
        }

        public Task RunUpdate()
        {
            // The executor runs on a pool thread; its exceptions surface through the returned
            // task.
            return Task.Run(() => _updateFileExecutor.RunUpdate(_updateConfig.UpdateFilePath, true));
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        /// <summary>
        /// async void because the timer callback can't await. So it catches every exception: one
        /// escaping an async void method would be rethrown on the thread pool and end the process.
        /// </summary>
        private async void CheckUpdate()
        {
            try
            {
                await _updateFileChecker.CheckUpdate(_updateConfig);
                if (await IsUpdateReady())
                    UpdateFileReady?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Log.Error(e, Strings.ErrorCheckUpdate);
            }
        }
    }
}
