using System;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.WeChat;
using ZALRELIN.Device.iCloudBackup.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatManager : IWeChatManager
    {
        iCloudDevice device;

        WeChatThreadList threads;
        WeChatContactItemList contacts;

        Transaction transaction;
        WeChatAccount wechatAccount;
        string accountdir;

        public WeChatManager(iCloudDevice device)
        {
            this.device = device;

            this.threads = new WeChatThreadList(this);
            this.contacts = new WeChatContactItemList(this);
            this.wechatAccount = new WeChatAccount();

            this.transaction = new Transaction();
            this.transaction.Commiting += new AsyncTaskWorkCallback(OnCommiting);
        }

        ~WeChatManager()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.transaction.Rollback();
            }
        }

        #endregion

        public WeChatThreadList Threads
        {
            get { return this.threads; }
        }

        IMsgThreadList IMsgResManager.Threads
        {
            get { return this.threads; }
        }

        public WeChatContactItemList Contacts
        {
            get { return this.contacts; }
        }

        IWeChatContactItemList IWeChatManager.Contacts
        {
            get { return this.contacts; }
        }

        #region ISmsManager Members

        #region 事务相关

        public bool InTransaction
        {
            get { return this.transaction.InTransaction; }
        }

        public int BatchCount
        {
            get { return -1; }
        }

        public bool BeginTransaction()
        {
            this.transaction.Begin();
            return true;
        }

        public void Rollback()
        {
            this.transaction.Rollback();
        }

        public IAsyncTask Commit()
        {
            return this.Commit(-1, null, null);
        }

        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {

            return this.transaction.Commit(-1, callback, userState);
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler callback, object userState)
        {
            return this.transaction.Commit(batchCount, callback, userState);
        }

        internal void AddTask(AsyncTask task)
        {
            this.transaction.AddTask(task);
        }

        internal void AddTaskDelayCommit(AsyncTask task)
        {
            this.transaction.AddTaskDelayCommit(task);
        }

        #endregion

        public IAsyncTask WaitCommit(SyncCompletedHandler callback, object userState)
        {
            return transaction.WaitCommit(callback, userState);
        }

        private bool OnCommiting(AsyncTask task, object userState)
        {
            return (this.transaction.CommitingTaskCount <= 0)
                || DoCommit(task, null);
        }


        private bool DoCommit(AsyncTask task, object userState)
        {
            if (this.threads != null) this.threads.MarkStatDirtied();

            return true;
        }

        public IAsyncTask ClearAll(bool needLoad, SyncCompletedHandler completed,  object userState)
        {
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return this.ClearAll(true, completed, userState);
        }

        private bool ClearWorker(AsyncTask task, object userState)
        {
            if (this.threads.SyncState == SyncState.Complete && this.threads.Count == 0
                && this.MsgCount == 0)
            {
                return true;
            }
            this.BeginTransaction();
            threads.Clear();
            this.transaction.AddTask(new ClearAllWeChatTask(this,
                null, null));
            return task.WaitTaskDone(this.Commit(this.OnClearAll, null));
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            if (this.threads != null) this.threads.MarkStatDirtied();
            if (SyncResult.Succeeded == e.Result)
            {
                this.threads.AcceptChanges();
                this.threads.IncVersion();
                this.threads.SyncState = SyncState.Complete;
            }
            else
            {
                this.threads.SyncState = SyncState.Fail;
            }
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.EditImport:
                case PurposeOfPrepareSave.EditUpdate:
                    if (this.threads.SyncState == SyncState.Complete )
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.threads.Load(completed, userState);
                    }
                case PurposeOfPrepareSave.Import:
                    return this.ClearAll(true, completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        #region IMsgResManager Members

        public int MsgCount
        {
            get
            {
                if (this.threads.StatItem.IsDirtied)
                {
                    int count = 0;
                    if (this.threads.SyncState == SyncState.Complete)
                    {
                        foreach (WeChatThread thread in this.threads)
                        {
                            count += thread.Items.Count;
                        }
                    }
                    return count;
                }
                else
                {
                    return this.threads.StatItem.Count;
                }
            }
        }

        public iCloudDevice Device
        {
            get
            {
                return device;
            }
        }

        public IWeChatAccount Account
        {
            get
            {
                return wechatAccount;
            }
            set
            {
                wechatAccount = new WeChatAccount(value.Id, value.PhoneNumber, value.Name) { HeadImage = value.HeadImage };
            }
        }

        public string AccountDir
        {
            set
            {
                this.accountdir = value;
            }
            get
            {
                return this.accountdir;
            }
        }

        public void SetWeChatAccount(WeChatAccountRecord record)
        {
            if (record != null)
            {
                this.wechatAccount.Id = record.id;
                this.wechatAccount.Name = record.name;
                this.wechatAccount.PhoneNumber = record.number;
            }
        }
        #endregion

        #endregion
    }

    class WeChatAccount : IWeChatAccount
    {
        string wechatid;
        string wechatnumber;
        string wechatname;
        string headimage;

        public WeChatAccount()
        {

        }

        public WeChatAccount(string id, string number, string name)
        {
            wechatid = id;
            wechatnumber = number;
            wechatname = name;
        }

        public string Id
        {
            get
            {
                return wechatid;
            }
            set
            {
                wechatid = value;
            }
        }

        public string PhoneNumber
        {
            get
            {
                return wechatnumber;
            }
            set
            {
                wechatnumber = value;
            }
        }

        public string Name
        {
            get
            {
                return wechatname;
            }
            set
            {
                wechatname = value;
            }
        }

        public string HeadImage
        {
            get
            {
                return headimage;
            }
            set
            {
                headimage = value;
            }
        }
    }
}
