/*
 * Contract for downloading the update described by update information, cancellable through a
 * token, and for deleting the downloaded update file.
 */
namespace Foundation.Update
{
    using System.Threading.Tasks;
    using Foundation.Vpn.ServiceDiscovery;
    using System.Threading;

    internal interface IUpdateFileDownloader
    {
        Task Download(UpdateInfo updateInfo, CancellationToken cancellationToken);

        void DeleteUpdateFile();
    }
}
