/*
 * Contract for recording update information and update attempts, reading back the last one of
 * each, and clearing the stored update information.
 */
namespace Foundation.Update
{
    using Foundation.Vpn.ServiceDiscovery;

    internal interface IUpdateHistorian
    {
        void ClearUpdateInfos();

        void SaveUpdateInfo(UpdateInfo updateInfo);
        
        void SaveUpdateAttempt(UpdateAttempt updateAttempt);

        UpdateInfo GetLastUpdateInfo();

        UpdateAttempt GetLastUpdateAttempt();
    }
}
