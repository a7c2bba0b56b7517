/*
 * Contract that returns a boolean verdict on whether given update information passes the check.
 */
namespace Foundation.Update
{
    using Foundation.Vpn.ServiceDiscovery;

    public interface IUpdateGuard
    {
        bool Check(UpdateInfo updateInfo);
    }
}
