/*
 * Names the possible outcomes of an update check, from an already running check through rejection
 * by the guard.
 */
namespace Foundation.Update
{
    internal enum CheckUpdateResult
    {
        AlreadyChecking, NoUpdateInfo, UpdateIsOld, UpdateFileReady, InvalidUpdateFile, UpdateGuardApplied
    }
}
