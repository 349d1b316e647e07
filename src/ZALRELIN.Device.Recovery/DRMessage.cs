using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    public partial class DRMessage
    {
        /// <summary>
        /// The conversation of the row: group_id (iOS 5 and older); iOS 6 and later keep it in chat_message_join, so 0.
        /// </summary>
        public int GroupId
        {
            get { return (int)GetInt64("group_id"); }
        }

        // iOS 6 and later: message.is_from_me, handle_id and 2001-based dates; older: address, flags and 1970-based dates (2001 for iMessage).
        private bool IsIOS6
        {
            get { return GetValue("is_from_me") != null; }
        }

        private DateTime Time
        {
            get
            {
                long date = GetInt64("date");
                return IsIOS6 || GetInt64("is_madrid") != 0 ? DateTimeUtils.DateTimeFrom2001(date) : DateTimeUtils.DateTimeFrom1970(date);
            }
        }

        private string Number
        {
            get { return GetString("address") ?? GetString("madrid_handle") ?? GetLinkedValue("handle", "id", GetInt64("handle_id")) as string; }
        }

        public void Fill(IOSThreadRecord record)
        {
            record.id = GroupId;
            record.numbers = Number == null ? new string[0] : new string[] { Number };
            record.time = Time;
            record.snippet = GetString("text");
            record.ismadrid = GetInt64("is_madrid") != 0;
        }

        public void Fill(IOSSmsRecord record)
        {
            record.IsRecovered = Deleted;
            record.id = (int)RowID;
            record.guid = GetString("guid");
            record.chat_id = GroupId;
            record.number = Number;
            record.subject = GetString("subject");
            record.text = GetString("text");
            record.time = Time;
            if (IsIOS6)
            {
                record.read = GetInt64("is_read") != 0;
                record.smstype = GetString("service") == "iMessage" ? SmsType.IM : SmsType.SMS;
                record.sendstate = GetInt64("is_from_me") == 0 ? SmsSendState.Received : (GetInt64("is_sent") != 0 ? SmsSendState.Sent : SmsSendState.Failed);
            }
            else
            {
                long flags = GetInt64("flags");
                record.read = GetInt64("read") != 0;
                record.smstype = GetInt64("is_madrid") != 0 ? SmsType.IM : SmsType.SMS;
                record.sendstate = flags == 0 || flags == 2 ? SmsSendState.Received : SmsSendState.Sent;
            }
        }
    }
}
