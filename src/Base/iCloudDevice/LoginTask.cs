/*
 * Logs in to iCloud as an asynchronous task and handles two-step verification. OnWork stops the
 * token timer, takes the login object from the shared download service, and runs an inner task
 * that calls the login and waits for a delegate callback. If the error is two-step verification,
 * it raises a step event asking for a code and retries with that code. Retrying goes on until
 * login succeeds, the task is cancelled, the event is not handled, or another error comes back. On
 * success the account id is stored on iCloudBackupManager.
 */
using System;
using LocalizedWords = WUL.Localization.LocalizedWords;
namespace ZALRELIN.Device.iCloudBackup
{
    internal class LoginTask : AsyncTask, IiCloudLoginTask
    {
        private string accountId;
        private string password;
        private ICloudParseAndDownload icloudDownload = null;

        private ILogInICloud icloudLogin = null;
        /// <summary>
        /// verify_code is used for the first attempt; an empty value means no code.
        /// </summary>
        public LoginTask(string accountId, string password , string verify_code, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.accountId = accountId;
            this.password = password; 
            this.verify_code = verify_code; 
        }

        protected override bool OnWork(object workUserState)
        {
            bool isSuccess = false;

            // Before login, try to stop the timer to trace token's expiration.
            TokenDetection.Instance.Stop();
            
            icloudDownload = iCloudBackupManager.ICloudDownload;
            icloudLogin = icloudDownload.GetILogInICloud();
            internalTask = new LoginInternalTask(this, icloudLogin, accountId, password, verify_code);
            // The inner task's result decides whether the two-step retry loop is entered.
            isSuccess = ExecuteTask(internalTask);
            if (!isSuccess)
            {
                while (!this.IsCancelled)
                {
                    // ErrorCode was copied here from the inner task in LoginCallBack. Only
                    // ProtectedWithTwoStepVerification keeps the loop going; any other code ends
                    // it with failure.
                    if (ErrorCode != (int)iCloudErrorCode.ProtectedWithTwoStepVerification)
                        break;

                    string stepState = iCloudErrorCode.ProtectedWithTwoStepVerification.ToString();
                    AsyncTaskStepEventArgs e = new AsyncTaskStepEventArgs(this,
                        this, stepState, iCloudErrorCode.ProtectedWithTwoStepVerification, string.Empty);

                    // A listener must set Handled and put the verification code in UserValue. An
                    // unhandled event ends the attempt as failed.
                    OnStepChanged(e);
                    if (!e.Handled)
                        break;

                    // Start new task.
                    string verifyCode = (string)e.UserValue;
                    internalTask = new LoginInternalTask(this, icloudLogin, accountId, password, verifyCode);
                    isSuccess = base.ExecuteTask(internalTask);

                    if (isSuccess)
                        break;

                    // A VerificationCodeCheckNeedContinuingToWait result is turned back into the
                    // two-step code, so the next pass asks for a code again instead of leaving the
                    // loop.
                    if (ErrorCode == (int)iCloudErrorCode.VerificationCodeCheckNeedContinuingToWait)
                        ErrorCode = (int)iCloudErrorCode.ProtectedWithTwoStepVerification;
                }
            }
            
            if (isSuccess)
            {
                // login success, save account.
                iCloudBackupManager.LoginAccountId = accountId;
            }
            
            return isSuccess;
        }

        public IiCloudGetBackupInfoTask GetBackupList(SyncCompletedHandler completed, object userState)
        {
            // Starts a GetBackupInfoTask with ExpectTaskState.Start and casts what Start returns
            // to the backup-info task interface.
            return (IiCloudGetBackupInfoTask)new GetBackupInfoTask(completed, userState).Start(ExpectTaskState.Start);
        }
        
        public string AccountId
        {
            get { return accountId; }
        }
        
        public ICloudParseAndDownload iCloudDownload
        {
            get { return icloudDownload; }
        }

        private LoginInternalTask internalTask;
        private string verify_code = string.Empty;

        /// <summary>
        /// Performs one login call. A LoginICloud result of 0 makes the task wait in WaitDone until
        /// LoginDelegate calls LoginCallBack, which completes it. Any nonzero result fails without
        /// waiting.
        /// </summary>
        private class LoginInternalTask : AsyncTask
        {
            private LoginTask owner;
            private string accountId;
            private string password;
            private ILogInICloud icloudLogin;
            private string verificationCode = string.Empty;

            public LoginInternalTask(LoginTask owner, ILogInICloud icloudLogin, string accountId, string password , string verificationCode)
            {
                this.owner = owner;
                this.icloudLogin = icloudLogin;
                this.accountId = accountId;
                this.password = password;
                this.verificationCode = verificationCode;
            }

            protected override bool OnWork(object workUserState)
            {
                Common.Loger.Info("<MT_iCloud> LoginInternalTask OnWork AppleId: " + accountId);
                icloudLogin.SetLoginDelegate(new LoginDelegate(this));
                bool isSuccess = false;

                // An empty code is passed on as null, and HasTwoStepVerification is set false. A
                // non-empty code sets it true.
                if (string.IsNullOrEmpty(verificationCode))
                {
                    verificationCode = null;
                    iCloudBackupManager.HasTwoStepVerification = false;
                }
                else
                    iCloudBackupManager.HasTwoStepVerification = true;

                int result = owner.icloudLogin.LoginICloud(accountId, password, verificationCode);

                if (result == 0)
                {
                    isSuccess = WaitDone();
                }

                return isSuccess;
            }

            /// <summary>
            /// Copies its error code and text to the outer LoginTask before completing, because the
            /// outer retry loop reads ErrorCode there.
            /// </summary>
            public void LoginCallBack(bool isSuccess)
            {
                // Login OK, Checking Token
                if (isSuccess)
                {
                    TokenDetection.Instance.Start();
                }

                Common.Loger.Info(string.Format("<MT_iCloud> End Login...Result: {0}", isSuccess));

                owner.ErrorCode = this.ErrorCode;
                owner.ErrorText = this.ErrorText;

                FireCompleted(isSuccess);
            }
        }

        /// <summary>
        /// Receives the login outcome. Each method first sets any error info on the inner task,
        /// then calls LoginCallBack, and returns 0.
        /// </summary>
        private class LoginDelegate : ILoginDelegate
        {
            private LoginInternalTask owner;

            public LoginDelegate(LoginInternalTask owner)
            {
                this.owner = owner;
            }

            public int LoginSuccessful()
            {
                owner.LoginCallBack(true);
                return 0;
            }

            public int VerifyFailure(uint errorCode)
            {
                owner.ErrorCode = (int)errorCode;
                Common.Loger.Error("<MT_iCloud> Login Failed, errorCode: " + errorCode);
                owner.LoginCallBack(false);
                return 0;
            }

            public int NetworkError(uint httpRespondCode, uint connectErrorCode, string detailString)
            {
                // The connect error code, not the HTTP code, becomes ErrorCode; the HTTP code is
                // only logged.
                owner.ErrorCode = (int)connectErrorCode;
                owner.ErrorText = detailString;
                Common.Loger.Error(string.Format("<MT_iCloud> Login Error, httpCode-{0}, connectCode-{1}, errorText-{2}",
                                    httpRespondCode, connectErrorCode, detailString));
                owner.LoginCallBack(false);
                return 0;
            }
        }
    }



}
