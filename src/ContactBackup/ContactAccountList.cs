/*
 * Holds the contact accounts for the device. Each load clears the list and puts back a single
 * local phone account, which new contacts take their account fields from. Callers cannot add
 * accounts. Each load marks the list synchronized and raises the sync version by one.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;

using WUL.Localization;

namespace ZALRELIN.Device.iCloudBackup
{
	class ContactAccountList : List<IContactAccount>, IContactAccountList, IMobileReadSync
	{
		iCloudDevice device;

		internal ContactAccountList(iCloudDevice device)
		{
			this.device = device;
		}

		SyncState syncState;
		int syncVersion;

		#region ISyncReadable Members

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			AsyncTask task = this.GetLoadTask(callback, userState);
			task.Start();
			return task;
		}

		internal AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
		{
			return new AsyncTask(new AsyncTaskWorkCallback(this.OnLoadWorker), null, callback, userState);
		}

		private bool OnLoadWorker(AsyncTask task, object userState)
		{
			// Clearing first keeps repeated loads from adding duplicate local accounts.
			this.Clear();

			ContactAccount localAccount = new ContactAccount(0, "Local", ML.GetText("INF_PhoneAccount", "iDevice"), AccountKind.Phone);
			base.Add(localAccount);
			this.localAccount = localAccount;

			this.syncState = SyncState.Synchronized;
			// SyncVersion rises by one per completed load, so a reader can compare versions to
			// detect a reload.
			this.syncVersion++;
			return true;
		}

		#endregion

		#region IDataItemList Members

		public IContactAccount Add()
		{
			throw new NotSupportedException();
		}

		public IContactAccount Add(string name)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Matches names case-insensitively using culture rules and returns the first hit, or null.
		/// </summary>
		public IContactAccount Find(string accountName)
		{
			foreach (IContactAccount account in this)
			{
				if (string.Compare(account.Name, accountName, true) == 0)
					return account;
			}

			return null;
		}

		ContactAccount localAccount;
		public ContactAccount LocalAccount
		{
			// Null before the first load, or once the remembered account is no longer in the list,
			// for example after Clear.
			get { return this.Contains(this.localAccount) ? this.localAccount : null; }
		}

		#endregion

		#region IMobileReadSync Members

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.Manual; }
		}

		public SyncState SyncState
		{
			get { return this.syncState; }
		}

		internal void SetSyncState(SyncState state)
		{
			this.syncState = state;
		}

		public int SyncVersion
		{
			get { return this.syncVersion; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.Account; }
		}

		#endregion
	}
}
