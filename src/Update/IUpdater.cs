/*
 * Disposable contract for starting update checks at an interval, with a flag for running only
 * once, raising an event when an update file is ready, and asynchronously reporting readiness or
 * running the update.
 */
namespace Foundation.Update
{
    using System;
    using System.Threading.Tasks;

    internal interface IUpdater : IDisposable
    {
        event EventHandler UpdateFileReady;

        void Start(TimeSpan interval, bool once);
        
        Task<bool> IsUpdateReady();

        Task RunUpdate();
    }
}
