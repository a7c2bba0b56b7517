/*
 * Contract for running an update file by name, optionally waiting until it exits.
 */
namespace Foundation.Update
{
    internal interface IUpdateFileExecutor
    {
        void RunUpdate(string updateFileName, bool waitForExit);
    }
}
