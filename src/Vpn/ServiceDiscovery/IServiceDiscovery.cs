namespace Foundation.Vpn.ServiceDiscovery
{
    using System.Threading.Tasks;

    /// <summary>
    /// The host's service discovery; gives null when there is no update info.
    /// </summary>
    public interface IServiceDiscovery
    {
        Task<UpdateInfo> GetUpdateInfo();
    }
}
