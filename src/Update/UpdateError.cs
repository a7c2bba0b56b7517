/*
 * Error codes for failed updates: general problems take the implicit values 0 to 4, while problems
 * with the update file itself form a separate block from 100.
 */
namespace Foundation.Update
{
    public enum UpdateError
    {
        None,
        Unknown,
        NoUpdateInfo,
        NoUpdateFile,
        InvalidUpdateDirectory,
        /// <summary>
        /// The explicit 100 makes the following members 101 to 104 in order.
        /// </summary>
        InvalidUpdateFileSize = 100,
        InvalidUpdateFileHash,
        InvalidUpdateFileSignature,
        InvalidUpdateFileProcess,
        InvalidUpdateFileExitCode
    }
}
