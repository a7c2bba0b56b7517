/*
 * Wires the update parts together at the host's start and chooses between installing now and
 * checking in the background. Configure builds the config, a historian over the host's store, the
 * checker and the Updater. If a verified newer installer from an earlier run is waiting, it runs
 * that installer and returns. Otherwise, or when running it fails with an UpdateException, it
 * connects UpdateFileReady to the notificator and starts the periodic check. Dispose stops that
 * timer.
 */
namespace Foundation.Update
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using Annotations;
    using Common.Data;
    using NLog;
    using Vpn.ServiceDiscovery;

    internal sealed class UpdateConfigurator : IUpdateConfigurator, IDisposable
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly IDataContainer _dataContainer;
        private readonly IServiceDiscovery _serviceDiscovery;
        private readonly IEnumerable<IUpdateGuard> _updateGuards;
        private readonly IUpdateNotificator _updateNotificator;
        private IUpdater _updater;

        public UpdateConfigurator(IDataContainer dataContainer, IServiceDiscovery serviceDiscovery,
            IEnumerable<IUpdateGuard> updateGuards, IUpdateNotificator updateNotificator)
        {
            _dataContainer = Check.NotNull(dataContainer, nameof(dataContainer));
            _serviceDiscovery = Check.NotNull(serviceDiscovery, nameof(serviceDiscovery));
            _updateGuards = Check.NotNull(updateGuards, nameof(updateGuards));
            _updateNotificator = Check.NotNull(updateNotificator, nameof(updateNotificator));
        }

        public async Task Configure()
        {
            // GetEntryAssembly gives the process's entry assembly, so the version compared with
            // offers is the host's, not this module's.
            var updateConfig = new UpdateConfig(
                Assembly.GetEntryAssembly().GetName().Version,
                Path.Combine(Path.GetTempPath(), Constants.UpdateFileName),
                Constants.MaxDownloadUpdateTries,
                Constants.PauseBetweenTries);
            var updateHistorian = new UpdateHistorian(
                new JsonEnumerableStorage<UpdateInfo>(_dataContainer, Constants.UpdateInfosKey),
                new JsonEnumerableStorage<UpdateAttempt>(_dataContainer, Constants.UpdateAttemptsKey),
                Constants.UpdateAttemptsToKeep);
            var updateFileChecker = new UpdateFileChecker(
                _serviceDiscovery, updateHistorian, new UpdateFileDownloader(updateConfig), _updateGuards);
            _updater = new Updater(updateConfig, updateHistorian, updateFileChecker, new UpdateFileExecutor());

            if (await _updater.IsUpdateReady())
            {
                try
                {
                    await _updater.RunUpdate();
                    // On success no timer is started, so this process runs no further check and
                    // shows no notification.
                    return;
                }
                catch (UpdateException e)
                {
                    Log.Error(e, Strings.ErrorRunUpdate);
                }
            }

            // Subscribe before Start: the timer's due time is zero, so its first check starts at
            // once and could raise the event before a later subscription.
            _updater.UpdateFileReady += (sender, args) => _updateNotificator.ShowNotification();
            _updater.Start(Constants.CheckUpdateInterval, false);
        }

        public void Dispose()
        {
            _updater?.Dispose();
        }
    }
}
