/*
 * Tests the module through the example's Host, with a fresh temp folder as the store for each
 * test. It covers registration, the full download-then-install cycle across two starts, the
 * executor's switch and exit code, the history's persistence and limit, and UpdateException
 * serialization. NewHistorian builds the history the way UpdateConfigurator does, but keeps only
 * two attempts.
 */
namespace Foundation.Update
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading.Tasks;
    using Common.Data;
    using Microsoft.Extensions.DependencyInjection;
    using Newtonsoft.Json.Linq;
    using Vpn.ServiceDiscovery;
    using Xunit;

    public class UpdateTests
    {
        private readonly FileDataContainer _dataContainer = new FileDataContainer(Directory.CreateTempSubdirectory().FullName);

        internal static UpdateHistorian NewHistorian(IDataContainer dataContainer) => new UpdateHistorian(
            new JsonEnumerableStorage<UpdateInfo>(dataContainer, Constants.UpdateInfosKey),
            new JsonEnumerableStorage<UpdateAttempt>(dataContainer, Constants.UpdateAttemptsKey), 2);

        [Fact]
        public void Register_GivesTheHostTheConfiguratorAndTheGuard()
        {
            using (var provider = Host.Start(_dataContainer, new FixedServiceDiscovery(), new ConsoleNotificator()))
            {
                Assert.IsType<UpdateConfigurator>(provider.GetRequiredService<IUpdateConfigurator>());
                // The single registered guard accepts even an offer with no fields set.
                Assert.True(provider.GetServices<IUpdateGuard>().Single().Check(new UpdateInfo()));
            }
        }

        [Fact]
        public async Task Configure_DownloadsANewerUpdateAndNotifies_ThenInstallsItOnTheNextStart()
        {
            var marker = Path.GetTempFileName();
            // The installer is a shell script that writes its first argument into the marker file
            // and exits with 1; as the RunUpdate test shows, a non-zero exit throws
            // UpdateException, which Configure catches and logs.
            using (var server = new InstallerServer(Encoding.ASCII.GetBytes($"#!/bin/sh\necho \"$1\" > '{marker}'; exit 1\n")))
            {
                // 1000.0 has to be above the entry assembly's version for the offer to count as
                // newer.
                var serviceDiscovery = new FixedServiceDiscovery { UpdateInfo = server.UpdateInfo(new Version(1000, 0)) };
                var notificator = new ConsoleNotificator();
                using (var provider = Host.Start(_dataContainer, serviceDiscovery, notificator))
                {
                    await provider.GetRequiredService<IUpdateConfigurator>().Configure();
                    // First start: with no history, Configure starts the timer; its immediate
                    // check downloads, verifies and saves the info, and the notification completes
                    // Shown.
                    await notificator.Shown.Task.WaitAsync(TimeSpan.FromSeconds(30));
                }

                // Second start over the same store: IsUpdateReady finds the saved info and the
                // still valid file, so Configure runs the installer instead of downloading again.
                using (var provider = Host.Start(_dataContainer, serviceDiscovery, new ConsoleNotificator()))
                {
                    await provider.GetRequiredService<IUpdateConfigurator>().Configure();
                }

                Assert.Equal(1, server.Requests);
                // One request in total, and the marker holds the switch the installer received;
                // Trim drops the newline echo adds.
                Assert.Equal(Constants.InstallUpdateSwitch, File.ReadAllText(marker).Trim());
            }
        }

        [Fact]
        public void RunUpdate_GivesTheSwitch_AndANonZeroExitCodeThrowsWithTheCode()
        {
            var updateFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sh");
            // The script exits 3 only when its first argument is /install; otherwise the failed
            // test ends it with 1, so a "3" in the message proves the switch was passed.
            File.WriteAllText(updateFile, "#!/bin/sh\ntest \"$1\" = /install && exit 3\n");
            // The executable bit lets the executor start the script directly.
            File.SetUnixFileMode(updateFile, UnixFileMode.UserRead | UnixFileMode.UserExecute);

            var e = Assert.Throws<UpdateException>(() => new UpdateFileExecutor().RunUpdate(updateFile, true));

            Assert.Equal(UpdateError.InvalidUpdateFileExitCode, e.Error);
            Assert.Contains("3", e.Message);
        }

        [Fact]
        public void Historian_KeepsTheInfoAndTheLastAttemptsForANewHistorian()
        {
            var historian = NewHistorian(_dataContainer);
            historian.SaveUpdateInfo(new UpdateInfo { Version = new Version(3, 0) });
            // Three attempts against a limit of two: the last attempt reported must be 3, while
            // the stored array holds only two entries.
            for (var attemptNo = 1; attemptNo <= 3; attemptNo++)
                historian.SaveUpdateAttempt(new UpdateAttempt { AttemptNo = attemptNo });

            // A new historian over the same store shows the data was written to the container, not
            // only kept in memory.
            historian = NewHistorian(_dataContainer);

            Assert.Equal(new Version(3, 0), historian.GetLastUpdateInfo().Version);
            Assert.Equal(3, historian.GetLastUpdateAttempt().AttemptNo);
            _dataContainer.TryReadSecure(Constants.UpdateAttemptsKey, out var json);
            Assert.Equal(2, JArray.Parse(json).Count);
        }

        [Fact]
        public void Historian_UnreadableData_GivesAnEmptyHistory()
        {
            // One key holds malformed JSON, the other JSON null; both must read as an empty
            // history rather than throw.
            _dataContainer.TryWriteSecure(Constants.UpdateInfosKey, "{ broken");
            _dataContainer.TryWriteSecure(Constants.UpdateAttemptsKey, "null");

            var historian = NewHistorian(_dataContainer);

            Assert.Null(historian.GetLastUpdateInfo());
            Assert.Null(historian.GetLastUpdateAttempt());
        }

        [Fact]
        public void UpdateException_ShowsAndKeepsItsErrorKind()
        {
            var e = new UpdateException(UpdateError.InvalidUpdateFileHash, "bad hash");
            // GetObjectData fills the info, and the non-public serialization constructor must
            // restore Error from it.
            var info = new SerializationInfo(typeof(UpdateException), new FormatterConverter());
            e.GetObjectData(info, new StreamingContext());

            var restored = (UpdateException)Activator.CreateInstance(typeof(UpdateException),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { info, new StreamingContext() }, null);

            // ToString gives the error kind, a colon, then the message.
            Assert.Equal("InvalidUpdateFileHash: bad hash", e.ToString());
            Assert.Equal(UpdateError.InvalidUpdateFileHash, restored.Error);
        }
    }
}
