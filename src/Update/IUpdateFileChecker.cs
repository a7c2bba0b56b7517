/*
 * Contract for asynchronously checking for an update under a given configuration, and for checking
 * the update file that the given update information describes.
 */
namespace Foundation.Update
{
    using System.Threading.Tasks;
    using Foundation.Vpn.ServiceDiscovery;

    internal interface IUpdateFileChecker
    {
        Task CheckUpdate(UpdateConfig updateConfig);
        Task CheckUpdateFile(UpdateConfig updateConfig, UpdateInfo updateInfo);
    }
}
