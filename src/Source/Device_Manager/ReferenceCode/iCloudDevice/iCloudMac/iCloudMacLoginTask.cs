/*
 * Logs in to iCloud through iCloudMacIbxManager. OnWork clears the stored account info and tries
 * the login. While the error is two-step verification and the task is not cancelled, it raises a
 * step event to get a code from the handler and retries. On success it stores the credentials in
 * the Ibx manager and sets iCloudBackupManager.LoginAccountId. GetBackupList starts a backup-info
 * task that reads that account id.
 */
using System;

using ZALRELIN.Device.iCloudBackup.iCloudMac;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class MacLoginTask : AsyncTask, IiCloudLoginTask
    {
        private string accountId = null;
        private string password = null;
        /// <summary>
        /// Starts as the code given by the caller and is replaced by each code the step handler
        /// returns.
        /// </summary>
        private string verifyCode = null;
        public MacLoginTask(string accountId, string password,string verifyCode,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.accountId = accountId;
            this.password = password;
            this.verifyCode = verifyCode;
        }

        protected override bool OnWork(object workUserState)
        {
            bool isSucceed = false;
            Loger.Trace("<MacLoginTask> OnWork");
            // Stored account info is cleared before the attempt, so a failed login leaves it
            // empty.
            iCloudMacIbxManager.InitAccountInfo(string.Empty, string.Empty, string.Empty);
            IbxOperationPacket operationPacket = iCloudMacIbxManager.LoginiCloud(accountId, password, verifyCode);
            isSucceed = IbxLoginResult(operationPacket);

            if (!isSucceed)
            {
                // Each round asks for a code and retries. The loop stops on cancel, success, an
                // unhandled step, or any error other than two-step verification.
                while (!IsCancelled)
                {
                    if (RawError.ProtectedWithTwoStepVerification != ErrorCode)
                    {
                        break;
                    }
                    // The step event uses this task as both sender and source and carries the
                    // two-step error code.
                    AsyncTaskStepEventArgs stepArgs = new AsyncTaskStepEventArgs(
                        this, this, iCloudErrorCode.ProtectedWithTwoStepVerification.ToString(),
                         iCloudErrorCode.ProtectedWithTwoStepVerification, string.Empty, TaskCompletedStatus.None);

                    OnStepChanged(stepArgs);
                    // The handler must set Handled and put the code in UserValue. UserValue is
                    // cast to string, so a value of any other type throws.
                    if (!stepArgs.Handled)
                    {
                        break;
                    }

                    verifyCode = (string)stepArgs.UserValue;
                    operationPacket = iCloudMacIbxManager.LoginiCloud(accountId, password, verifyCode);
                    isSucceed = IbxLoginResult(operationPacket);
                    if (isSucceed)
                    {
                        break;
                    }
                    // A wrong code comes back as AccountOrPassError and is turned back into
                    // ProtectedWithTwoStepVerification, so the next round asks for another code.
                    if (RawError.AccountOrPassError == ErrorCode)
                    {
                        ErrorCode = RawError.ProtectedWithTwoStepVerification;
                    }
                }
            }

            if (isSucceed)
            {
                // The real credentials and the last code used are stored only after a successful
                // login.
                iCloudMacIbxManager.InitAccountInfo(accountId, password, verifyCode);
                iCloudBackupManager.LoginAccountId = accountId;
            }

            Loger.Trace("<MacLoginTask> OnWork end :" + isSucceed);
            return isSucceed;
        }

        /// <summary>
        /// Only MT_LOGIN_SUCCESS returns true. The init operation means initialization failed and
        /// sets ErrorCode to 1 with the message as the error text. Unknown messages are only logged
        /// and keep the previous ErrorCode.
        /// </summary>
        private bool IbxLoginResult(IbxOperationPacket operationPacket)
        {
            bool isSucceed = false;

            if (operationPacket != null)
            {
                if (String.Compare(operationPacket.operation, IbxOperation.IBX_OP_INTI) == 0)
                {
                    ErrorCode = 1;
                    ErrorText = operationPacket.message;
                    Loger.Error("<MacLoginTask> error:" + operationPacket.message);
                }
                else if (String.Compare(operationPacket.operation, IbxOperation.IBX_OP_LOGIN) == 0)
                {
                    if (String.Compare(operationPacket.message, IbxMessage.MT_LOGIN_SUCCESS) == 0)
                    {
                        ErrorCode = RawError.Success;
                        ErrorText = string.Empty;
                        isSucceed = true;
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_LOGIN_USER_OR_PASSWORD_NOT_CORRECT) == 0)
                    {
                        ErrorCode = RawError.AccountOrPassError;
                        ErrorText = iCloudErrorCode.UserOrPasswordError.ToString();
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_LOGIN_APPLE_ACCOUNT_LOCKED) == 0)
                    {
                        ErrorCode = RawError.AppleAccountLocked;
                        ErrorText = iCloudErrorCode.AppleAccountLocked.ToString();
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_LOGIN_PROTECTED_WITH_TWO_STEP_VERIFICATION) == 0)
                    {
                        ErrorCode = RawError.ProtectedWithTwoStepVerification;
                        ErrorText = iCloudErrorCode.ProtectedWithTwoStepVerification.ToString();
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_LOGIN_MOBILEME_TERMS_OF_SERVICE_UPDATE) == 0)
                    {
                        ErrorCode = RawError.MobileMeTermsOfServiceUpdate;
                        ErrorText = iCloudErrorCode.MobilemeTermsOfServiceUpdate.ToString();
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_NETWORK_PROBLEM) == 0)
                    {
                        ErrorCode = RawError.NetWorkHangOn;
                        ErrorText = iCloudErrorCode.UrlNetworkProblem.ToString();
                    }
                    else
                    {
                        Loger.Error("<MacLoginTask> error operation:" + operationPacket.operation + ",message:" + operationPacket.message);
                    }
                }
                else
                {
                    Loger.Error("<MacLoginTask> error operation:" + operationPacket.operation + ",message:" + operationPacket.message);
                }
            }
            else
            {
                ErrorCode = 1;
                ErrorText = "error:not read ibx data.";
                Loger.Error("<MacLoginTask> error:" + ErrorText);
            }

            return isSucceed;
        }

        public IiCloudGetBackupInfoTask GetBackupList(SyncCompletedHandler completed, object userState)
        {
            // The new task reads iCloudBackupManager.LoginAccountId, which is set only after a
            // successful login. It is started expecting the Running state and returned through its
            // interface.
            return (IiCloudGetBackupInfoTask)new MacGetBackupInfoTask(completed, userState).Start(ExpectTaskState.Running);
        }
    }
}
