/*
 * Keeps the last update info and a bounded list of update attempts in memory as immutable lists,
 * and writes the whole list to its storage after every change. Both lists are loaded once, from
 * the constructor, so the storages must be usable before construction. A failed load is logged and
 * leaves that list empty, so later saves overwrite the unreadable data.
 */
namespace Foundation.Update
{
    using System.Collections.Immutable;
    using System.Linq;
    using Annotations;
    using Vpn.ServiceDiscovery;

    internal sealed class UpdateHistorian : IUpdateHistorian
    {
    		private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IEnumerableStorage<UpdateInfo> _updateInfoStorage;
        private readonly IEnumerableStorage<UpdateAttempt> _updateAttemptStorage;
        /// <summary>
        /// Upper bound on stored attempts; SaveUpdateAttempt drops the oldest entries first to stay
        /// within it.
        /// </summary>
        private readonly int _attemptsToKeep;
    
        private ImmutableList<UpdateInfo> _updateInfos = ImmutableList<UpdateInfo>.Empty;
        private ImmutableList<UpdateAttempt> _updateAttempts = ImmutableList<UpdateAttempt>.Empty;
    
    		public UpdateHistorian(IEnumerableStorage<UpdateInfo> updateInfoStorage, IEnumerableStorage<UpdateAttempt> updateAttemptStorage, int attemptsToKeep)
    		{
    			_updateInfoStorage = Check.NotNull(updateInfoStorage, nameof(updateInfoStorage));
    			_updateAttemptStorage = Check.NotNull(updateAttemptStorage, nameof(updateAttemptStorage));
    
    			_attemptsToKeep = attemptsToKeep;
    
    			InitializeHistorian();
    		}
    
    		public void ClearUpdateInfos()
    		{
    			_updateInfos = _updateInfos.Clear();
    
    			SaveUpdateInfos();
    		}
    
    		public void SaveUpdateInfo(UpdateInfo updateInfo)
    		{
    			Check.NotNull(updateInfo, nameof(updateInfo));
    
    			// Replaces the list instead of appending, so it holds only the newest info, which
    			// GetLastUpdateInfo returns.
    			_updateInfos = ImmutableList.Create(updateInfo);
    
    			SaveUpdateInfos();
    		}
    
    		public void SaveUpdateAttempt(UpdateAttempt updateAttempt)
    		{
    			Check.NotNull(updateAttempt, nameof(updateAttempt));
    
    			var attempts = _updateAttempts.Add(updateAttempt);
    
    			// Trims from the front so the newest attempts remain: with a limit of 3 and 3
    			// stored, adding a fourth gives Count 4 and removes 4 - 3 = 1 item at index 0. A
    			// limit of 0 removes every attempt, including the new one.
    			if (attempts.Count > _attemptsToKeep)
    			{
    				attempts = attempts.RemoveRange(0, attempts.Count - _attemptsToKeep);
    			}
    
    			_updateAttempts = attempts;
    
    			SaveUpdateAttempts();
    		}
    
    		public UpdateInfo GetLastUpdateInfo()
    		{
    			// Returns the default value when nothing has been saved or loaded.
    			return _updateInfos.LastOrDefault();
    		}
    
    		public UpdateAttempt GetLastUpdateAttempt()
    		{
    			return _updateAttempts.LastOrDefault();
    		}
    
    		private void SaveUpdateInfos()
    		{
    			_updateInfoStorage.Save(_updateInfos);
    		}
    
    		private void SaveUpdateAttempts()
    		{
    			_updateAttemptStorage.Save(_updateAttempts);
    		}
    
    		private void InitializeHistorian()
    		{
    			try
    			{
    				_updateInfos = _updateInfoStorage.Load().ToImmutableList();
    			}
    			catch (System.Exception e)
    			{
    				Logger.Error(e, Strings.ErrorHistorianLoad);
    				_updateInfos = _updateInfos.Clear();
    			}
    
    			// Each store is loaded in its own try block, so a failure in one does not discard
    			// the other.
    			try
    			{
    				_updateAttempts = _updateAttemptStorage.Load().ToImmutableList();
    			}
    			catch (System.Exception e)
    			{
    				Logger.Error(e, Strings.ErrorHistorianLoad);
    				_updateAttempts = _updateAttempts.Clear();
    			}
    		}
    }
}
