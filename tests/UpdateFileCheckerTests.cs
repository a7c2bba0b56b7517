/*
 * Tests UpdateFileChecker against the local server, with a fresh temp store and a unique installer
 * path per test. The config runs as version 2.0, with two download tries and no pause. Each test
 * counts server requests to tell whether a download happened, and Dispose stops the server and
 * removes the file.
 */
namespace Foundation.Update
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Vpn.ServiceDiscovery;
    using Xunit;

    public sealed class UpdateFileCheckerTests : IDisposable
    {
        private static readonly byte[] Installer = { 1, 2, 3 };
        private readonly InstallerServer _server = new InstallerServer(Installer);
        private readonly UpdateConfig _config = new UpdateConfig(
            new Version(2, 0), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe"), 2, TimeSpan.Zero);
        private readonly FixedServiceDiscovery _serviceDiscovery = new FixedServiceDiscovery();
        private readonly List<IUpdateGuard> _guards = new List<IUpdateGuard>();
        private readonly UpdateHistorian _historian = UpdateTests.NewHistorian(
            new FileDataContainer(Directory.CreateTempSubdirectory().FullName));
        private readonly UpdateFileChecker _checker;

        public UpdateFileCheckerTests()
        {
            _checker = new UpdateFileChecker(_serviceDiscovery, _historian, new UpdateFileDownloader(_config), _guards);
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_config.UpdateFilePath);
        }

        [Fact]
        public async Task CheckUpdate_WithoutInfoOrRefusedByAGuard_DownloadsNothing()
        {
            // The first check has no offer (NoUpdateInfo), the second a newer offer refused by the
            // guard; neither may reach the server.
            await _checker.CheckUpdate(_config);
            _serviceDiscovery.UpdateInfo = _server.UpdateInfo(new Version(3, 0));
            _guards.Add(new RefusingGuard());
            await _checker.CheckUpdate(_config);

            Assert.Equal(0, _server.Requests);
        }

        [Fact]
        public async Task CheckUpdate_OldVersion_ClearsInfosAndDeletesTheFile()
        {
            // A recorded 3.0 and a file on disk must both go, because the offered 2.0 equals the
            // configured current version.
            _historian.SaveUpdateInfo(_server.UpdateInfo(new Version(3, 0)));
            File.WriteAllBytes(_config.UpdateFilePath, Installer);
            _serviceDiscovery.UpdateInfo = _server.UpdateInfo(new Version(2, 0));

            await _checker.CheckUpdate(_config);

            Assert.Null(_historian.GetLastUpdateInfo());
            Assert.False(File.Exists(_config.UpdateFilePath));
        }

        [Fact]
        public async Task CheckUpdate_WrongHash_RecordsEveryTryAndDeletesTheFile()
        {
            _serviceDiscovery.UpdateInfo = _server.UpdateInfo(new Version(3, 0));
            // "00" can't match the served bytes' hash, so both tries download, both fail the hash
            // check, and the file is deleted afterwards.
            _serviceDiscovery.UpdateInfo.FileHash = "00";

            await _checker.CheckUpdate(_config);

            Assert.Equal(2, _server.Requests);
            // The last recorded attempt is the second one, with the hash error; no info is saved
            // for a failed file.
            Assert.Equal(2, _historian.GetLastUpdateAttempt().AttemptNo);
            Assert.Equal(UpdateError.InvalidUpdateFileHash, _historian.GetLastUpdateAttempt().LastError);
            Assert.Null(_historian.GetLastUpdateInfo());
            Assert.False(File.Exists(_config.UpdateFilePath));
        }

        [Fact]
        public async Task CheckUpdate_GoodFile_SavesItsInfoAndIsNotDownloadedAgain()
        {
            _serviceDiscovery.UpdateInfo = _server.UpdateInfo(new Version(3, 0));

            await _checker.CheckUpdate(_config);
            // The second check finds the saved info and a still valid file, so the server sees
            // only one request.
            await _checker.CheckUpdate(_config);

            // Assert.Same expects the very instance that was saved back from the historian, not an
            // equal copy.
            Assert.Same(_serviceDiscovery.UpdateInfo, _historian.GetLastUpdateInfo());
            Assert.Equal(1, _server.Requests);
        }

        [Fact]
        public async Task CheckUpdateFile_RejectsAMissingFileAWrongSizeAndAWrongHash()
        {
            var updateInfo = _server.UpdateInfo(new Version(3, 0));
            async Task<UpdateError> Error() =>
                (await Assert.ThrowsAsync<UpdateException>(() => _checker.CheckUpdateFile(_config, updateInfo))).Error;

            // The failures come in the order CheckUpdateFile tests them: no file, then 1 byte
            // against 3, then 3 zero bytes with the right size but a different hash.
            Assert.Equal(UpdateError.NoUpdateFile, await Error());
            File.WriteAllBytes(_config.UpdateFilePath, new byte[1]);
            Assert.Equal(UpdateError.InvalidUpdateFileSize, await Error());
            File.WriteAllBytes(_config.UpdateFilePath, new byte[Installer.Length]);
            Assert.Equal(UpdateError.InvalidUpdateFileHash, await Error());
        }

        private sealed class RefusingGuard : IUpdateGuard
        {
            public bool Check(UpdateInfo updateInfo) => false;
        }
    }
}
