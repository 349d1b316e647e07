using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// sms.db 读取（iOS 6+、iOS 5、iOS 4 各一个实现）
    /// </summary>
    internal interface ISMSDB : IDisposable
    {
        bool Exists { get; }
        IList<IOSThreadRecord> GetThreads();
        IList<IOSSmsRecord> GetItems();
        IList<IOSSmsRecord> GetItems(SmsThread thread);
        IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath);
        IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath, bool useHashFileName);
        IList<string> GetAllAttachmentFileFullNameList();
        int GetMsgCount();
        long GetTotalAttachmentSize();
    }
}
