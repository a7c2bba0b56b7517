/*
 * Launches an update file with the install switch, hidden and without the shell, and can
 * optionally wait for it and reject a nonzero exit code.
 */
namespace Foundation.Update
{
    using System.Diagnostics;
    using Annotations;
    
    	internal sealed class UpdateFileExecutor : IUpdateFileExecutor
    {
    		public void RunUpdate(string updateFileName, bool waitForExit)
    		{
    			Check.NotEmpty(updateFileName, nameof(updateFileName));
    
    			ProcessStartInfo processInfo = new ProcessStartInfo(updateFileName, Constants.InstallUpdateSwitch)
    			{
    				UseShellExecute = false,
    				CreateNoWindow = true
    			};
    
    			using (Process process = Process.Start(processInfo))
    			{
    				// Process.Start can return null when no new process is started; that case
    				// becomes an update error instead of a later null dereference.
    				if (process is null)
    				{
    					throw new UpdateException(UpdateError.InvalidUpdateFileProcess);
    				}
    
    				// When not waiting, the exit code is never checked, and disposing the process
    				// here releases only the handle while the update keeps running.
    				if (waitForExit)
    				{
    					process.WaitForExit();

    					if (process.ExitCode != 0)
    					{
    						throw new UpdateException(UpdateError.InvalidUpdateFileExitCode,
    							string.Format(
    								Strings.UpdateFileExitCodeError,
    								process.ExitCode));
    					}
    				}
    			}
    		}
    	}
}
