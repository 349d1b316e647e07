using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using WUL.Serialization;
using WUL.File;
using System.Data.SQLite;
using System.Data;
using System.Text.RegularExpressions;

using ZIG.PublicInterface.TG;
using ZIG.Core.TF.YK;
using ZIG.Core.TF.Device;
using ZIG.Core.TG;

using WDS;
using WUL;
using ZALRELIN;

namespace A
{
    ///////////////////////////////////////////////////////////////////////////////

    internal sealed class RRE : AQE, IDisposable
    {
        #region Fields

        private Version version = null;
        private String path = String.Empty;
        private ZKK database = null;

        private static readonly String[] firstTexts;
        private static readonly String[] secondTexts;
        private static readonly String[] thirdTexts;
        private static readonly String[] fourthTexts;

        private const String MessageCountSql = "select count(*) from message";
        private const String RegularMessageCountSql = "select count(*) from message where message.item_type = 0";
        private const String HandleSql = "select * from handle where id=@id and service=@service";
        private const String ChatsSql = "select chat.ROWID as id, chat.properties, chat.service_name, ifnull(chat.room_name, chat.chat_identifier) as room_name, chat.properties, chat.account_id, chat.account_login, chat_msg_stat.msgcount, chat_msg_stat.unread_count,chat_msg_stat.lastmsgid, chat_msg_stat.text, chat_msg_stat.subject, chat_msg_stat.date, handle.number, handle.numberex  from chat left outer join (select chat_handle_join.chat_id as chat_id, group_concat(handle.id, ';') as number, group_concat(handle.uncanonicalized_id,';') as numberex from chat_handle_join left outer join handle on chat_handle_join.handle_id=handle.ROWID group by chat_handle_join.chat_id) handle on chat.ROWID=handle.chat_id left outer join (select chat_message_join.chat_id, count(msg.ROWID) as msgcount, count(case when msg.is_read = 0 and msg.is_from_me = 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.[subject] as subject, msg.date as date from chat_message_join left outer join message msg on msg.ROWID = chat_message_join.message_id group by chat_message_join.chat_id) chat_msg_stat on chat.ROWID = chat_msg_stat.chat_id order by chat_msg_stat.date desc, chat.ROWID desc";
        private const String MessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id";
        private const String ChatMessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where chat_message_join.chat_id=@chat_id";
        private const String RegularChatMessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where message.item_type=0 and chat_message_join.chat_id=@chat_id";
        private const String AttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";
        private const String MessageAttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";
        private const String LegacyAttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";
        private const String LegacyMessageAttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";

        #endregion

        #region Constructors

        static RRE()
        {
            firstTexts = new String[] { DTE.I(47705), DTE.I(47772), DTE.I(47867) };
            secondTexts = new String[] { DTE.I(31600), DTE.I(47960), DTE.I(48061), DTE.I(48283) };
            thirdTexts = new String[] { DTE.I(48396), DTE.I(48473) };
            fourthTexts = new String[] { DTE.I(48592), DTE.I(48625), DTE.I(48684), DTE.I(48741), DTE.I(31840), DTE.I(48778), DTE.I(48823) };

            lock (ZKK.I)
            {
                WKK.I(typeof(ORE));
                WKK.I(typeof(PRE));
                WKK.I(typeof(QRE));
            }
        }

        public RRE(Version I, String Z)
        {
            version = I;
            path = Z;

            database = new ZKK(
                path, SQLiteConnectionFlags.LogCallbackException);
        }

        ~RRE()
        {
            EB(false);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            EB(true);
            GC.SuppressFinalize(this);
        }

        public void EB(bool I)
        {
            database.Dispose();
        }

        #endregion

        #region Methods

        public bool I
        {
            get
            {
                return File.Exists(path);
            }
        }

        #region DB Operations

        public IList<ZVB> BB()
        {
            List<ZVB> zVBs = new List<ZVB>();
            IList<GRE> gREs = GetMessages();

            foreach (GRE gRE in gREs)
            {
                ZVB zVB = new ZVB();

                gRE.I(zVB);

                zVBs.Add(zVB);
            }

            return zVBs;
        }

        public IList<YVB> CB(VPE I, String Z)
        {
            IList<BQE> bQEs;

            if (version.Major >= 7)
            {
                bQEs = GetAttachments(I.TB);
            }
            else
            {
                bQEs = GetLegacyAttachments(I.TB);
            }

            return BuildParts(I, Z, bQEs);
        }

        public IList<String> DB()
        {
            try
            {
                String sql = DTE.I(40579);
                List<String> values = new List<String>();
                SQLiteDataReader reader = database.I(sql);
                while (reader.Read())
                {
                    String value = reader.GetString(0);
                    if (String.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    values.Add(value);
                }
                return values;
            }
            catch
            {
                return ZWE.I;
            }
        }

        private IList<YVB> BuildParts(VPE I, String Z, IList<BQE> AB)
        {
            List<YVB> yVBs = new List<YVB>();

            //附件
            if (I.MP != null)
            {
                if (AB != null)
                {
                    if (AB.Count > 0)
                    {
                        int index = 0;
                        StringBuilder sb = new StringBuilder();
                        foreach (char cur in I.MP)
                        {
                            //是附件标志
                            if (cur == VRE.oh)
                            {
                                if (sb.Length > 0)
                                {
                                    String pText = sb.ToString();
                                    YVB pYVB = new YVB();

                                    BQE pBQE = new BQE(pText);

                                    pBQE.I(I, pYVB, Z);

                                    yVBs.Add(pYVB);

                                    //清空
                                    sb.Remove(0, sb.Length);
                                }

                                if ((null != AB) && (AB.Count - 1 >= index))
                                {
                                    BQE pBQE = AB[index];
                                    YVB pYVB = new YVB();

                                    pBQE.I(I, pYVB, Z);

                                    yVBs.Add(pYVB);
                                }

                                index++;
                            }
                            else
                            {
                                sb.Append(cur);
                            }
                        }

                        if ((null != AB) && (AB.Count > 0))
                        {
                            if (sb.Length > 0)
                            {
                                String pText = sb.ToString();
                                YVB pYVB = new YVB();

                                BQE pBQE = new BQE(pText);

                                pBQE.I(I, pYVB, Z);

                                yVBs.Add(pYVB);
                            }
                        }

                        I.MP = sb.ToString();
                        return yVBs;
                    }
                }
            }

            //没有附件
            if (I.MP != null)
            {
                //作一个过滤，以防万一里面有以前遗留下来的附件标志
                StringBuilder sb = new StringBuilder();
                foreach (char cur in I.MP)
                {
                    if (cur != VRE.oh)
                    {
                        sb.Append(cur);
                    }
                }
                I.MP = sb.ToString();
            }

            return yVBs;
        }

        public int Z()
        {
            String sql = version.Major >= 8 ? "select count(*) from (select distinct chat.ROWID as id , chat_msg_stat.date from chat left outer join (select chat_handle_join.chat_id as chat_id, group_concat(handle.id, ';') as number, group_concat(handle.uncanonicalized_id,';') as numberex from chat_handle_join left outer join handle on chat_handle_join.handle_id=handle.ROWID group by chat_handle_join.chat_id) handle on chat.ROWID=handle.chat_id left outer join (select chat_message_join.chat_id, count(msg.ROWID) as msgcount, count(case when msg.is_read = 0 and msg.is_from_me = 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.[subject] as subject, msg.date as date from chat_message_join left outer join message msg on msg.ROWID = chat_message_join.message_id group by chat_message_join.chat_id) chat_msg_stat on chat.ROWID = chat_msg_stat.chat_id)"
                : MessageCountSql;

            return database.Z(sql);
        }

        private IList<JRE> GetHandles(String I, String Z)
        {
            return database.I<JRE>("select * from handle where id=@id and service=@service",
                new SQLiteParameter("@id", I),
                new SQLiteParameter("@service", Z));
        }

        #region chat

        private Object GetRoomName(String I)
        {
            return database.I("select ifnull(chat.room_name, chat.chat_identifier) as room_name from chat where chat.chat_identifier=@id",
                new SQLiteParameter("@id", I));
        }

        private IList<ERE> GetChats()
        {
            return database.I<ERE>(ChatsSql);
        }

        #endregion

        #region message

        private IList<GRE> GetMessages()
        {
            return database.I<GRE>(MessagesSql);
        }

        private IList<GRE> GetMessages(int I)
        {
            String sql = version.Major >= 8 ? "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where chat_message_join.chat_id=@chat_id and message.item_type != 1000000"
                : ChatMessagesSql;

            return database.I<GRE>(sql,
                new SQLiteParameter("@chat_id", I));
        }

        private IList<BQE> GetAttachments(int I)
        {
            return database.I<BQE>("select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id",
                new SQLiteParameter("@msg_id", I));
        }

        private IList<BQE> GetLegacyAttachments(int I)
        {
            return database.I<BQE>("select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id",
                new SQLiteParameter("@msg_id", I));
        }
        #endregion

        private Int32 QueryValue()
        {
            return (Int32)database.I();
        }

        #endregion

        #endregion

        #region Nested types

        #region ERE

        internal class ERE
        {
            #region Fields

            public Int32 id = 0;
            public String room_name;
            public String service_name;
            public Int32 msgcount = 0;
            public Int32 unread_count = 0;
            public Int32 lastmsgid = 0;
            public Byte[] properties = null;
            public String number;         //仅针对单人，存储与其聊天的电话/邮箱地址
            public String numberex;
            public String text;
            public String subject;
            public Int64 date = 0L;
            public String account_id;
            public String account_login;
            public String group_id;

            #endregion
        }

        #endregion

        #region GRE

        internal class GRE
        {
            #region Fields

            public Int32 id = 0;
            public String guid;
            public String subject;
            public String text;
            public String number;
            public String account;
            public String service;
            public Int64 date = 0;
            public Boolean is_read = false;
            public Int32 error = 0;
            public Int32 flags = 0;
            public Boolean is_from_me = false;
            public Boolean is_sent = false;
            public Byte[] attributedBody;
            public Byte[] attachmentInfo;

            #endregion
        }

        #endregion

        #region JRE

        internal class JRE
        {
            #region Fields

            public Int32 ROWID = 0;
            public String id;
            public String country;
            public String service;
            public String uncanonicalized_id;

            #endregion
        }


        #endregion

        #region LRE

        internal class LRE
        {
            #region Fields

            public Int32 chat_id = 0;
            public Int32 message_id = 0;

            #endregion
        }

        #endregion

        #region MRE

        internal class MRE
        {
            // 群成员，存储群成员列表

            #region Fields

            public Int32 chat_id = 0;
            public Int32 handle_id = 0;

            #endregion
        }

        #endregion

        #region NRE

        public class NRE
        {
            #region Fields

            public Int32 message_id = 0;
            public Int32 attachment_id = 0;
            #endregion
        }

        #endregion

        #region ORE

        [SQLiteFunction(Name = "read", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ORE : SQLiteFunction
        {
            public override Object Invoke(Object[] args)
            {
                if (YWE.I(args) < 1)
                    return (Int32)('!');
                return Convert.ToInt32(args[0]);
            }
        }

        #endregion

        #region PRE

        [SQLiteFunction(Name = "delete_attachment_path", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class PRE : SQLiteFunction
        {
            public override Object Invoke(Object[] args)
            {
                if (YWE.I(args) < 1)
                    return String.Empty;
                return Convert.ToString(args[0]);
            }
        }

        #endregion

        #region QRE

        [SQLiteFunction(Name = "before_delete_attachment_path", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class QRE : SQLiteFunction
        {
            public override Object Invoke(Object[] args)
            {
                Boolean rs = true;

                if (YWE.I(args) < 2)
                    return false;

                try
                {
                    Int32 i = Convert.ToInt32(args[0]);
                    if (String.IsNullOrEmpty(args[1].ToString()) || i <= 0)
                        rs = false;
                }
                catch
                {
                    rs = false;
                }

                return rs;
            }
        }

        #endregion


        #region HRE

        internal class HRE
        {
            #region Fields

            public Int32 ROWID = 0;
            public String guid;
            public Int64 created_date = 0L;		// Mac OS X epoch
            public Int64 start_date = 0L;		// Mac OS X epoch
            public String filename;	// Path on iDevice file system
            public String uti;		// Unified Type Identifier
            public String mime_type;	// Attachment type
            public Int32 transfer_state = 0;	// Seems to always be 0
            public Int32 is_outgoing = 0;		// Incoming or outgoing
            public Byte[] user_info = null;
            public String transfer_name;	// File name
            public Int64 total_bytes = 0L;		// File size

            #endregion
        }

        #endregion

        #region IRE

        [XmlRoot("chat")]
        internal class IRE
        {
            #region Fields

            public Int32 ROWID = 0;
            public String guid;
            public Int32 style = 0;
            public Int32 state = 0;
            public String account_id;
            public Byte[] properties = null; // plist format
            public String chat_identifier;	// Phone # or Email Address
            public String service_name; // SMS or iMessage
            public String room_name;
            public String account_login;
            public Int32 is_archived = 0; // 0 - active, 1 - archived
            public String last_addressed_handle; // E.164 format phone #
            public String display_name;
            public String group_id;

            #endregion
        }

        #endregion

        #region KRE

        internal class KRE
        {
            #region Fields

            public Int32 ROWID = 0;
            public String guid;
            public String text;
            public Int32 replace = 0;
            public String service_center;
            public Int32 handle_id = 0;
            public String subject;
            public String country;
            public Byte[] attributedBody;   // 富文本使用
            public Int32 version = 0;       // Seems to always be 0
            public Int32 type = 0;          // Seems to always be 0
            public String service;       // iMessage or SMS
            public String account;
            public String account_guid;  // iMEI
            public Int32 error = 0;
            public Int64 date = 0L;
            public Int64 date_read = 0L;
            public Int64 date_delivered = 0L;
            public Int32 is_delivered = 0;
            public Int32 is_finished = 0;
            public Int32 is_emote = 0;
            public Int32 is_from_me = 0;
            public Int32 is_empty = 0;
            public Int32 is_delayed = 0;
            public Int32 is_auto_reply = 0;
            public Int32 is_prepared = 0;
            public Int32 is_read = 0;
            public Int32 is_system_message = 0;
            public Int32 is_sent = 0;
            public Int32 has_dd_results = 0;
            public Int32 is_service_message = 0;
            public Int32 is_forward = 0;
            public Int32 was_downgraded = 0;
            public Int32 is_archive = 0;
            public Int32 cache_has_attachments = 0;
            public String cache_roomnames;
            public Int32 was_data_detected = 0;
            public Int32 was_deduplicated = 0;
            public Int32 is_audio_message = 0;
            public Int32 is_played = 0;
            public Int32 date_played = 0;
            public Int32 item_type = 0;
            public Int32 other_handle = 0;
            public String group_title;
            public Int32 group_action_type = 0;
            public Int32 share_status = 0;
            public Int32 share_direction = 0;
            public Int32 is_expirable = 0;
            public Int32 expire_state = 0;
            public Int32 message_action_type = 0;
            public Int32 message_source = 0;

            #endregion
        }

        #endregion

        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////////

    internal sealed class SRE : ITK
    {
        #region Filelds

        private SPE conversations = null;
        private Boolean flag = false;

        #endregion

        #region Constructors

        public SRE(SPE I, Boolean Z, ZALRELIN.Device.SyncCompletedHandler AB, Object BB)
            : base(AB, BB)
        {
            conversations = I;
            flag = Z;

            I.SyncState = ZGK.ST_SYNCING;
        }

        #endregion

        #region Methods

        protected override Boolean I(Object I)
        {
            Boolean rs = false;

            base.VF = 3;

            conversations.ListClear();

            KME kME = conversations.IGB.PS as KME;
            base.ZF();
            CKE cKE = kME.EC;
            Boolean value = cKE.NHB(this);

            using (AQE sms = VRE.I(kME.VC, kME.VC.NHB))
            {
                if (sms.I)
                {
                    Int32 total = sms.Z();
                    IList<AWB> aWBs = sms.AB();
                    Int32 processed = 0;
                    foreach (AWB aWB in aWBs)
                    {
                        YPE yPE = new YPE(conversations.IGB, aWB);

                        IList<ZVB> zVBs = sms.BB(yPE);
                        Int32 count = zVBs.Count;
                        foreach (ZVB zVB in zVBs)
                        {
                            Int32 contactId = 0;
                            PZH pZH = cKE.KQ.NHB(zVB.AB) as PZH;
                            if (pZH != null)
                            {
                                contactId = pZH.TB;
                            }
                            VPE vPE = new VPE(yPE, zVB);
                            vPE.RP = contactId;
                            IList<YVB> yVBs = sms.CB(vPE, kME.VC.OS);
                            foreach (YVB yVB in yVBs)
                            {
                                WPE wPE = new WPE(vPE, yVB);
                                vPE.FBB.ListAdd(wPE);
                                wPE.AU();
                            }
                            yPE.HBB.ListAdd(vPE);
                            vPE.AU();
                            vPE.FBB.SyncState = ZGK.ST_SYNCED;
                        }
                        conversations.ListAdd(yPE);
                        yPE.AU();
                        yPE.HBB.SyncState = ZGK.ST_SYNCED;

                        processed += count;

                        if (total > 0)
                        {
                            base.VF((Int32)((Int64)processed * 100 / total));
                        }
                    }

                    conversations.SyncState = ZGK.ST_SYNCED;
                    rs = true;
                }
                else
                {
                    conversations.SyncState = ZGK.ST_ERROR;
                }
            }

            return (rs && base.I(I));
        }

        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////////

    internal sealed class TRE : ITK
    {
        #region Filelds

        private UPE messages = null;
        private Boolean flag = false;

        #endregion

        #region Constructors

        public TRE(UPE I, Boolean Z, ZALRELIN.Device.SyncCompletedHandler AB, Object BB)
            : base(AB, BB)
        {
            messages = I;
            flag = Z;

            I.SyncState = ZGK.ST_SYNCING;
        }

        #endregion

        #region Methods

        protected override Boolean I(Object I)
        {
            Boolean rs = false;

            base.VF = 2;

            messages.ListClear();

            KME kME = messages.IGB.IGB.PS as KME;
            YPE yPE = messages.IGB;
            CKE cKE = kME.EC;
            cKE.NHB(this);

            using (AQE sms = VRE.I(kME.VC, kME.VC.NHB))
            {
                if (sms.I)
                {
                    IList<ZVB> zVBs;
                    if (messages.NHB)
                    {
                        zVBs = sms.BB();
                    }
                    else
                    {
                        zVBs = sms.BB(yPE);
                    }

                    foreach (ZVB zVB in zVBs)
                    {
                        Int32 contactId = 0;
                        PZH pZH = cKE.KQ.NHB(zVB.AB) as PZH;
                        if (pZH != null)
                        {
                            contactId = pZH.TB;
                        }
                        VPE vPE = new VPE(yPE, zVB);
                        vPE.RP = contactId;
                        IList<YVB> yVBs = sms.CB(vPE, kME.VC.OS);
                        foreach (YVB yVB in yVBs)
                        {
                            WPE wPE = new WPE(vPE, yVB);
                            vPE.FBB.ListAdd(wPE);
                            wPE.AU();
                        }
                        messages.ListAdd(vPE);
                        vPE.AU();
                        vPE.FBB.SyncState = ZGK.ST_SYNCED;
                    }

                    messages.SyncState = ZGK.ST_SYNCED;
                    rs = true;
                }
                else
                {
                    messages.SyncState = ZGK.ST_ERROR;
                }
            }

            return (rs && base.I(I));
        }

        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////////

    internal sealed class URE : ITK
    {
        #region Filelds

        private XPE parts = null;
        private Boolean flag = false;

        #endregion

        #region Constructors

        public URE(XPE I, Boolean Z, ZALRELIN.Device.SyncCompletedHandler AB, Object BB)
            : base(AB, BB)
        {
            parts = I;
            flag = Z;

            I.SyncState = ZGK.ST_SYNCING;
        }

        #endregion

        #region Methods

        protected override Boolean I(Object I)
        {
            Boolean rs = false;

            base.VF = 2;

            parts.ListClear();

            KME kME = parts.NHB.NHB.IGB.PS as KME;
            VPE vPE = parts.NHB;
            base.ZF();
            CKE cKE = kME.EC;
            cKE.NHB(this);
            using (AQE sms = VRE.I(kME.VC, kME.VC.NHB))
            {
                if (sms.I)
                {
                    IList<YVB> yVBs = sms.CB(vPE, kME.VC.OS);
                    foreach (YVB yVB in yVBs)
                    {
                        WPE wPE = new WPE(vPE, yVB);
                        parts.ListAdd(wPE);
                        wPE.AU();
                    }
                    parts.SyncState = ZGK.ST_SYNCED;
                    rs = true;
                }
                else
                {
                    parts.SyncState = ZGK.ST_ERROR;
                }
            }
            return (rs && base.I(I));
        }

        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////////

    internal static class VRE
    {
        #region Path定义

        public const String of = "/var/mobile/";
        public const String og = "/var/mobile/Library/";
        public const String AB = "/var/mobile/Library/SMS/";
        public const String BB = "/var/mobile/Library/SMS/Attachments/";
        public const String CB = "/var/mobile/Library/SMS/Parts/";
        public const String DB = "/../";
        public const String EB = "/../Library/SMS/sms.db";
        public const String FB = "/../Library/SMS/sms.db-shm";
        public const String GB = "/../Library/SMS/sms.db-wal";
        public const String HB = "/../Library/SMS/EmergencyAlerts/PriorAlerts.plist";

        private const String DbFileName = "sms.db";
        private const String LeftPreviewSuffix = "-preview-left.jpg";
        private const String RightPreviewSuffix = "-preview-right.jpg";
        private const String LeftPreviewV2Suffix = "-preview_v2-l@2x~iphone.png";
        private const String RightPreviewV2Suffix = "-preview_v2-r@2x~iphone.png";
        /// <summary>
        /// jpg图片格式
        /// </summary>
        private const String JpgExtension = "jpg";
        /// <summary>
        /// png图片格式
        /// </summary>
        private const String PngExtension = "png";
        #endregion

        #region 控制字符定义

        public const Char oh = ((Char)0xFFFC);

        #endregion

        #region 国家区号对应关系词典

        private static Dictionary<String, String> countryCodes = null;
        #endregion

        #region Methods

        static VRE()
        {
            countryCodes = new Dictionary<String, String>();

            countryCodes.Add(DTE.I(49096), DTE.I(49101));
            countryCodes.Add(DTE.I(49106), DTE.I(49111));
            countryCodes.Add(DTE.I(49118), DTE.I(49123));
            countryCodes.Add(DTE.I(49130), DTE.I(49135));
            countryCodes.Add(DTE.I(49142), DTE.I(49147));
            countryCodes.Add(DTE.I(49154), DTE.I(49159));
            countryCodes.Add(DTE.I(49166), DTE.I(49171));
            countryCodes.Add(DTE.I(49180), DTE.I(49185));
            countryCodes.Add(DTE.I(49192), DTE.I(49101));
            countryCodes.Add(DTE.I(49197), DTE.I(49202));
            countryCodes.Add(DTE.I(49209), DTE.I(49214));
            countryCodes.Add(DTE.I(49221), DTE.I(49226));
            countryCodes.Add(DTE.I(49233), DTE.I(49238));
            countryCodes.Add(DTE.I(49247), DTE.I(49252));
            countryCodes.Add(DTE.I(49259), DTE.I(49264));
            countryCodes.Add(DTE.I(49271), DTE.I(49276));
            countryCodes.Add(DTE.I(49283), DTE.I(49288));
            countryCodes.Add(DTE.I(49297), DTE.I(49302));
            countryCodes.Add(DTE.I(49309), DTE.I(49314));
            countryCodes.Add(DTE.I(49321), DTE.I(49326));
            countryCodes.Add(DTE.I(49335), DTE.I(49340));
            countryCodes.Add(DTE.I(49347), DTE.I(49352));
            countryCodes.Add(DTE.I(49361), DTE.I(49366));
            countryCodes.Add(DTE.I(49373), DTE.I(49378));
            countryCodes.Add(DTE.I(49387), DTE.I(49392));
            countryCodes.Add(DTE.I(49399), DTE.I(49404));
            countryCodes.Add(DTE.I(49411), DTE.I(49416));
            countryCodes.Add(DTE.I(49425), DTE.I(49430));
            countryCodes.Add(DTE.I(49437), DTE.I(49442));
        }

        public static AQE I(Version I, String Z)
        {
            AQE rs;

            if (I.Major >= 6)
            {
                rs = new RRE(I, Z);
            }
            else if (I.Major == 5)
            {
                rs = new DRE(I, Z);
            }
            else
            {
                rs = new OQE(I, Z);
            }

            return rs;
        }


        /// <summary>
        /// 获取附件位置
        /// </summary>
        /// <param name="AB">绝对路径或varmobile路径</param>
        public static Boolean I(VPE I, String Z, String AB, Int32 BB, Int32 CB, out String DB, out String EB, ref String FB, out Boolean GB)
        {
            DB = String.Empty;
            EB = String.Empty;
            GB = false;

            Int32 SQLiteid = I.TB;

            DirectoryInfo di = new DirectoryInfo(Path.Combine(Z, String.Format(DTE.I(48942), (I.SP & 0xFF), (SQLiteid & 0x0F))));
            if (di.Exists)
            {
                String filenameOri = String.Format(DTE.I(48981), SQLiteid, (Int32)CB, FB);
                String filenameThm = String.Format(DTE.I(49004), SQLiteid, (Int32)CB);

                DB = ZOK.I(di.FullName, filenameOri);
                EB = ZOK.I(di.FullName, filenameThm);

                GB = I.PP == KEI.VP ? true : false;

                return true;
            }
            else
            {
                DB = String.Empty;
                EB = String.Empty;
                GB = false;

                return false;
            }
        }


        /// <summary>
        /// 将发现的键盘符号去掉
        /// </summary>
        public static String I(String I)
        {
            if (I.StartsWith(DTE.I(28049), StringComparison.InvariantCultureIgnoreCase))
            {
                return RPK.AB(DTE.I(49035), I.Substring(DTE.I(28049).Length));
            }
            else
            {
                return I;
            }
        }

        /// <summary>
        /// 根据文件在PC上的保存目录和相对路径获取其绝对路径
        /// </summary>
        /// <param name="I">文件在PC上的保存目录</param>
        /// <param name="Z">文件在手机上的相对路径</param>
        /// <param name="AB">文件绝对路径</param>
        /// <param name="BB">文件后缀</param>
        public static Boolean I(String I, String Z, out String AB, out String BB)
        {
            AB = String.Empty;
            BB = String.Empty;

            try
            {
                if (string.IsNullOrEmpty(Z)) return false;
                String tmp = VTE.I(DTE.I(49044), Z.Replace(DTE.I(49069), String.Empty).Replace(DTE.I(28049), String.Empty).Replace(DTE.I(48894), String.Empty));

                String sessionFileName = OOK.Z(tmp, Encoding.UTF8, true);

                String abstractFilename = ZOK.I(I, sessionFileName);
                if (!File.Exists(abstractFilename))
                {
                    return false;
                }

                AB = abstractFilename;
                BB = Path.GetExtension(Z).TrimStart('.');

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 数字拆分为字节集
        /// </summary>
        private static void I(List<Byte> I, Int32 Z)
        {
            if (Z > 32767)
            {
                I.Add((Byte)130);
                I.Add((Byte)Z);
                I.Add((Byte)(Z >> 8));
                I.Add((Byte)(Z >> 16));
                I.Add((Byte)(Z >> 24));
            }
            else if (Z > 127)
            {
                I.Add((Byte)129);
                I.Add((Byte)Z);
                I.Add((Byte)(Z >> 8));
            }
            else
            {
                I.Add((Byte)Z);
            }
        }

        /// <summary>
        /// 给手机号加国家区号
        /// </summary>
        /// <param name="I">国家区号</param>
        /// <param name="Z">电话号码</param>
        /// <param name="AB">true:添加区号; false:去除区号</param>
        public static String I(String I, String Z, Boolean AB)
        {
            String rs = Z;

            //目前只处理数字格式的电话号码
            if (countryCodes.ContainsKey(I.ToUpper()) && !String.IsNullOrEmpty(rs) && Regex.IsMatch(rs, DTE.I(22123)))
            {
                String gjqh = countryCodes[I.ToUpper()];

                if (AB)
                {
                    if (!rs.StartsWith(gjqh))
                    {
                        rs = VTE.I(gjqh, rs);
                    }
                }
                else
                {
                    if (rs.StartsWith(gjqh))
                    {
                        rs = Z.Substring(gjqh.Length);
                    }
                }
            }

            return rs;
        }

        #endregion
    }

    #region WRE

    class WRE : VEI, VGK
    {
        private KME device = null;
        private XRE countProgress = null;
        private XRE loadProgress = null;
        private XRE exportProgress = null;
        private Int32 syncVersion = 0;

        public WRE(KME I)
        {
            this.device = I;
            countProgress = new XRE(PXH.TT, DTE.I(49449));
            loadProgress = new XRE(PXH.VT, DTE.I(49460));
            exportProgress = new XRE(PXH.WT, DTE.I(49469));
        }

        public WEI DD
        {
            get { return countProgress; }
        }

        public WEI UQ
        {
            get { return loadProgress; }
        }

        public WEI VQ
        {
            get { return exportProgress; }
        }

        private event System.EventHandler changed;

        public event System.EventHandler WQ
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        /// <summary>
        /// 不作任何排序
        /// </summary>
        internal void OHB() { }

        public ZGK SyncState
        {
            get { return ZGK.ST_SYNCED; }
        }

        public AHK CB
        {
            get { return AHK.MORE_ONE_FILE; }
        }

        public Int32 SyncVersion
        {
            get { return syncVersion++; }
        }
    }

    #endregion

    #region XRE

    public class XRE : WEI
    {
        #region Fields

        private Int64 total = 0;
        private Int64 done = 0;
        private Int64 remaining = 0;
        private PXH kind = PXH.TT;
        private String text = String.Empty;

        #endregion

        #region Constructors & Destructors

        public XRE(PXH I, String Z)
        {
            kind = I;
            text = Z;
        }

        #endregion

        #region Methods

        public void FB(PXH I, Int64 Z, Int64 AB, String BB)
        {
            kind = I;
            total = Math.Max(0, Z);
            done = Math.Max(0, AB);
            remaining = total - done;
            text = BB;
        }

        #endregion

        #region Properties

        public Int64 I
        {
            get { return total; }
            set { total = value; }
        }

        public Int64 Z
        {
            get { return done; }
            set { done = value; }
        }

        public Int64 AB
        {
            get { return remaining; }
            set { remaining = value; }
        }

        public PXH BB
        {
            get { return kind; }
        }

        public String CB
        {
            get { return text; }
            set { text = value; }
        }

        #endregion
    }

    #endregion
}
