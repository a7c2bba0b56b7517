/*
 * Contract for asynchronously showing and closing an update notification.
 */
namespace Foundation.Update
{
    using System.Threading.Tasks;

    public interface IUpdateNotificator
    {
        Task CloseNotification();

        Task ShowNotification();
    }
}
