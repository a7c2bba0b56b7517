/*
 * Fetches the installer from the offer's URL into the configured path, replacing any earlier file,
 * and deletes it on request. All instances share one static HttpClient.
 */
namespace Foundation.Update
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using Vpn.ServiceDiscovery;

    internal sealed class UpdateFileDownloader : IUpdateFileDownloader
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly UpdateConfig _updateConfig;

        public UpdateFileDownloader(UpdateConfig updateConfig)
        {
            _updateConfig = Check.NotNull(updateConfig, nameof(updateConfig));
        }

        public async Task Download(UpdateInfo updateInfo, CancellationToken cancellationToken)
        {
            Check.NotNull(updateInfo, nameof(updateInfo));

            // The token reaches both the request and the copy; UpdateFileChecker passes
            // CancellationToken.None.
            using (Stream source = await HttpClient.GetStreamAsync(updateInfo.UpdateUrl, cancellationToken))
            using (FileStream file = File.Create(_updateConfig.UpdateFilePath))
            {
                await source.CopyToAsync(file, cancellationToken);
            }

            // The executor starts the file itself, so elsewhere than on Windows it must be executable.
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(_updateConfig.UpdateFilePath,
                    File.GetUnixFileMode(_updateConfig.UpdateFilePath) | UnixFileMode.UserExecute);
            }
        }

        public void DeleteUpdateFile()
        {
            // File.Delete doesn't throw for a missing file, so this may be called when nothing was
            // downloaded.
            File.Delete(_updateConfig.UpdateFilePath);
        }
    }
}
