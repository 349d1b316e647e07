/*
 * Reads a message database file through a ZKK connection and turns its rows into ZVB and YVB
 * objects. The static constructor fills six string arrays from DTE.I. It then hands the ARE and
 * BRE SQL functions to WKK.I while holding a lock on ZKK.I. Each instance keeps one ZKK for its
 * path, and CB merges attachment rows, text split at U+FFFC placeholders and msg_pieces rows into
 * one ordered part list. Only Dispose releases the ZKK; the finalizer path releases nothing.
 */
namespace A
{
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

internal sealed partial class DRE : AQE, IDisposable
{
	/// <summary>
	/// Version supplied by the caller, kept for the life of the instance alongside the path.
	/// </summary>
	private System.Version version;

	private string databasePath;

	/// <summary>
	/// Created once in the constructor and shared by every query helper; released only through
	/// Dispose.
	/// </summary>
	private ZKK database;

	/// <summary>
	/// Each of the six arrays is sized by CUE.I and filled with DTE.I strings in the static
	/// constructor.
	/// </summary>
	private static readonly string[] firstList;

	private static readonly string[] secondList;

	private static readonly string[] thirdList;

	private static readonly string[] fourthList;

	private static readonly string[] fifthList;

	private static readonly string[] sixthList;

	/// <summary>
	/// Counts every message row, of both is_madrid kinds.
	/// </summary>
	private const string CountMessagesSql = "select count(*) from message";

	/// <summary>
	/// Union of two chat sources. msg_group rows are tagged is_madrid 0, with member addresses
	/// joined by ';' and stats from is_madrid=0 messages only. madrid_chat rows are tagged
	/// is_madrid 1 and keyed by room_name, or chat_identifier when that is null, and matched to
	/// messages by madrid_roomname or else madrid_handle. Unread means read = 0 on the first side
	/// and madrid_flags = 4097 on the second. Columns missing on one side are selected as null so
	/// the union lines up. Rows are ordered newest date first, then highest id.
	/// </summary>
	private const string ChatsSql = "select chat.ROWID as id, handle.address as room_name, null as properties, null as participants, null as service_name, null as account_id, null as account_login, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, handle.address as number, 0 as is_madrid from msg_group as chat left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id left outer join (select msg.group_id as chat_id, count(msg.ROWID) as msgcount, count(case when msg.read == 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg where msg.is_madrid=0 group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id union select chat.ROWID as id, ifnull(chat.room_name, chat.chat_identifier) as room_name, chat.properties as properties, chat.participants as participants, chat.service_name as service_name, chat.account_id as account_id, chat.account_login as account_login, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, null as number, 1 is_madrid from madrid_chat as chat left outer join (select ifnull(msg.madrid_roomname,msg.madrid_handle) as chat_id, count(msg.ROWID) as msgcount, count(case when (msg.is_madrid != 0 and msg.madrid_flags = 4097) or (msg.is_madrid == 0 and msg.flags = 0) then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg where msg.is_madrid=1 group by ifnull(msg.madrid_roomname, msg.madrid_handle)) as chat_msg_stat on ifnull(chat.room_name,chat.chat_identifier)=chat_msg_stat.chat_id order by date desc, id desc";

	/// <summary>
	/// Message rows of every kind, with madrid columns aliased to QQE field names; the trailing
	/// space leaves room for an appended clause.
	/// </summary>
	private const string MessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,message.address as number, message.read as is_read, message.flags, message.is_madrid from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";

	private const string ChatMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,message.address as number, message.read as is_read, message.flags, message.is_madrid from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id  where message.is_madrid=0 and message.group_id=@chat_id";

	/// <summary>
	/// number falls back to madrid_account when madrid_handle is null, and is_from_me is 1 in
	/// exactly that case, so such rows carry the account as their number.
	/// </summary>
	private const string MadridMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_date_read as date_read, message.madrid_date_delivered as date_delivered, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,ifnull(message.madrid_handle, message.madrid_account) as number, message.read as is_read, message.madrid_flags as flags, message.is_madrid, case when madrid_handle is null then 1 else 0 end as is_from_me from message ";

	private const string MadridChatMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_date_read as date_read, message.madrid_date_delivered as date_delivered, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,ifnull(message.madrid_handle, message.madrid_account) as number, message.read as is_read, message.madrid_flags as flags, message.is_madrid, case when madrid_handle is null then 1 else 0 end as is_from_me from message  where message.is_madrid=1 and ifnull(message.madrid_roomname,message.madrid_handle)=@chat_id";

	private const string AttachmentsSql = "select attachment.ROWID as id, attachment.attachment_guid as guid, attachment.filename, attachment.mime_type, attachment.created_date, attachment.start_date, attachment.transfer_state from madrid_attachment as attachment";

	private const string AttachmentByGuidSql = "select attachment.ROWID as id, attachment.attachment_guid as guid, attachment.filename, attachment.mime_type, attachment.created_date, attachment.start_date, attachment.transfer_state from madrid_attachment as attachment where attachment.attachment_guid=@msg_id";

	/// <summary>
	/// Pieces without a content_id are left out, and the rest come back in content_id order.
	/// </summary>
	private const string MessagePiecesSql = "select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";

	private const string GroupMemberSql = "select * from group_member where group_id=@group_id and address=@address";

	/// <summary>
	/// Runs once before DRE is first used. The lock on ZKK.I serializes the WKK.I calls with any
	/// other code that locks the same object, and the finally block releases it even if a call
	/// throws.
	/// </summary>
	static DRE()
	{
		string[] first = CUE.I(1);
		first[0] = DTE.I(40085);
		firstList = first;
		string[] second = CUE.I(2);
		second[0] = DTE.I(31438);
		second[1] = DTE.I(31513);
		secondList = second;
		string[] third = CUE.I(1);
		third[0] = DTE.I(31600);
		thirdList = third;
		string[] fourth = CUE.I(1);
		fourth[0] = DTE.I(40164);
		fourthList = fourth;
		string[] fifth = CUE.I(1);
		fifth[0] = DTE.I(31671);
		fifthList = fifth;
		string[] sixth = CUE.I(6);
		sixth[0] = DTE.I(40255);
		sixth[1] = DTE.I(31748);
		sixth[2] = DTE.I(31791);
		sixth[3] = DTE.I(31840);
		sixth[4] = DTE.I(40302);
		sixth[5] = DTE.I(31879);
		sixthList = sixth;
		object syncRoot = ZKK.I;
		Monitor.Enter(syncRoot);
		try
		{
			WKK.I(typeof(ARE));
			WKK.I(typeof(BRE));
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
	}

	public DRE(System.Version version, string b_path)
	{
		this.version = version;
		this.databasePath = b_path;
		this.database = new ZKK(this.databasePath, SQLiteConnectionFlags.LogCallbackException);
	}

	/// <summary>
	/// Calls EB(false), which releases nothing, so an undisposed instance leaves its ZKK to that
	/// object's own cleanup.
	/// </summary>
	~DRE()
	{
		this.EB(false);
	}

	public void Dispose()
	{
		this.EB(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Disposes the ZKK only when called with true and the field is non-null.
	/// </summary>
	public void EB(bool runFromDispose)
	{
		if (runFromDispose && this.database != null) this.database.Dispose();
	}

	/// <summary>
	/// True when a file exists at the stored path at the time of the call; the ZKK is not
	/// consulted.
	/// </summary>
	public bool I
	{
		get
		{
			if (File.Exists(this.databasePath))
			{
				return true;
			}
			return false;
		}
	}

	public IList<ZVB> BB()
	{
		List<ZVB> list = new List<ZVB>();
		IList<QQE> messages = this.GetAllMessages();
		foreach (QQE item in messages)
		{
			ZVB zVB = new ZVB();
			item.I(zVB);
			list.Add(zVB);
		}
		return list;
	}

	/// <summary>
	/// Gathers attachments first because SplitText pairs the n-th U+FFFC placeholder with the n-th
	/// attachment. Their order is the order of the strings from HDF.I, then each query's row order.
	/// A query that returns null is skipped.
	/// </summary>
	public IList<YVB> CB(VPE builder, string profilePath)
	{
		byte[] attachmentData = builder.NHB;
		HDF attachmentInfo = new HDF(attachmentData);
		List<BQE> attachments = new List<BQE>();
		foreach (string groupId in attachmentInfo.I)
		{
			IList<BQE> found = this.GetAttachments(groupId);
			if (found != null)
			{
				attachments.AddRange(found);
			}
		}
		// Text and attachment parts come first; msg_pieces rows for builder.TB are appended after
		// them.
		IList<YVB> parts = this.SplitText(builder, profilePath, attachments);
		IList<RQE> pieces = this.GetMessagePieces(builder.TB);
		if (pieces != null && pieces.Count > 0)
		{
			// Set before any piece is converted, so every RQE.I call sees GEI.Z in NP.
			builder.NP = GEI.Z;
			foreach (RQE item in pieces)
			{
				YVB part = new YVB();
				item.I(builder, part, profilePath);
				parts.Add(part);
			}
		}
		return parts;
	}

	/// <summary>
	/// Collects the non-null, non-empty strings in the first column of the DTE.I(31924) query. Any
	/// exception, whether from running the query or reading it, returns ZWE.I instead of a partial
	/// list.
	/// </summary>
	public IList<string> DB()
	{
		try
		{
			string sql = DTE.I(31924);
			List<string> list = new List<string>();
			SQLiteDataReader reader = this.database.I(sql, DUE.I(0));
			while (reader.Read())
			{
				string value = reader.GetString(0);
				if (!string.IsNullOrEmpty(value))
				{
					list.Add(value);
				}
			}
			return list;
		}
		catch
		{
			return ZWE.I;
		}
	}

	/// <summary>
	/// Splits builder.MP at U+FFFC, the Unicode object replacement character. With attachments,
	/// each placeholder flushes pending text as a BQE text part and then adds the attachment at the
	/// same position, if there is one. Example: "Hi", placeholder, "ok" with one attachment gives
	/// parts Hi, attachment 0, ok. Without attachments the placeholders are removed and no parts
	/// are returned. A null MP also gives an empty list.
	/// </summary>
	private IList<YVB> SplitText(VPE builder, string profilePath, IList<BQE> attachments)
	{
		List<YVB> list = new List<YVB>();
		if (builder.MP != null && attachments != null && attachments.Count > 0)
		{
			int num = 0;
			StringBuilder stringBuilder = new StringBuilder();
			string mP = builder.MP;
			foreach (char c in mP)
			{
				if (c == '\ufffc')
				{
					if (stringBuilder.Length > 0)
					{
						string text = stringBuilder.ToString();
						YVB yVB = new YVB();
						BQE item = new BQE(text);
						item.I(builder, yVB, profilePath);
						list.Add(yVB);
						// Empties the buffer so the next text part starts after this placeholder.
						stringBuilder.Remove(0, stringBuilder.Length);
					}
					// Placeholders beyond the attachment count add nothing, but num still
					// advances, so the pairing of positions never shifts.
					if (attachments != null && attachments.Count - 1 >= num)
					{
						BQE bQE = attachments[num];
						YVB yVB2 = new YVB();
						bQE.I(builder, yVB2, profilePath);
						list.Add(yVB2);
					}
					num++;
				}
				else
				{
					stringBuilder.Append(c);
				}
				// MP is rewritten after every character, so after the loop it holds only the text
				// after the last placeholder. In the example that is "ok"; it is empty when the
				// text ends with a placeholder.
				builder.MP = stringBuilder.ToString();
			}
			// Emits the text after the final placeholder as the last part.
			if (attachments != null && stringBuilder.Length > 0)
			{
				string text2 = stringBuilder.ToString();
				YVB yVB3 = new YVB();
				BQE bQE2 = new BQE(text2);
				bQE2.I(builder, yVB3, profilePath);
				list.Add(yVB3);
			}
		}
		else if (builder.MP != null)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string mP = builder.MP;
			foreach (char c2 in mP)
			{
				if (c2 != '\ufffc')
				{
					stringBuilder.Append(c2);
				}
			}
			// Example: "a", placeholder, "b" becomes "ab".
			builder.MP = stringBuilder.ToString();
		}
		return list;
	}

	public int Z()
	{
		return this.database.Z(DTE.I(28095), DUE.I(0));
	}

	private IList<YQE> GetGroupMembers(int groupId, string address)
	{
		return this.database.I<YQE>(DTE.I(28152), new SQLiteParameter[2]
		{
			new SQLiteParameter(DTE.I(28298), (object)groupId),
			new SQLiteParameter(DTE.I(28317), (object)address)
		});
	}

	private IList<PQE> GetChats()
	{
		return this.database.I<PQE>(DTE.I(32001));
	}

	/// <summary>
	/// The chat id is a string here, the madrid room-or-handle key. GetGroupMessages binds an int
	/// msg_group id under the same parameter name, DTE.I(31212).
	/// </summary>
	private IList<QQE> GetMadridChatMessages(string chatId)
	{
		return this.database.I<QQE>(DTE.I(36027), new SQLiteParameter[1]
		{
			new SQLiteParameter(DTE.I(31212), (object)chatId)
		});
	}

	private IList<QQE> GetAllMessages()
	{
		return this.database.I<QQE>(DTE.I(37361));
	}

	private IList<QQE> GetGroupMessages(int chatId)
	{
		return this.database.I<QQE>(DTE.I(38405), new SQLiteParameter[1]
		{
			new SQLiteParameter(DTE.I(31212), (object)chatId)
		});
	}

	/// <summary>
	/// Binds the guid under DTE.I(31423), the parameter name GetMessagePieces uses for a message
	/// id.
	/// </summary>
	private IList<BQE> GetAttachments(string guid)
	{
		return this.database.I<BQE>(DTE.I(39561), new SQLiteParameter[1]
		{
			new SQLiteParameter(DTE.I(31423), (object)guid)
		});
	}

	private IList<RQE> GetMessagePieces(int messageId)
	{
		return this.database.I<RQE>(DTE.I(31229), new SQLiteParameter[1]
		{
			new SQLiteParameter(DTE.I(31423), (object)messageId)
		});
	}

	/// <summary>
	/// Field names match ChatsSql aliases. is_madrid shows which side of the union a row came from;
	/// madrid rows have a null number, and room_name carries their chat key.
	/// </summary>
	internal class PQE
	{
		public int id;
		public int msgcount;
		public int unread_count;
		public int lastmsgid;
		public string number;
		public string text;
		public bool is_madrid;
		public long date;
		public string room_name;
		public byte[] participants;
		public byte[] properties;
		public string account_id;
		public string account_login;
	}

	internal partial class QQE
	{
		/// <summary>
		/// is_madrid separates the two message kinds; flags is filled from flags or from
		/// madrid_flags depending on the query.
		/// </summary>
		public int id;
		public string subject;
		public string text;
		public string number;
		public string account;
		public string service;
		public long date;
		public long date_read;
		public long date_delevered;
		public bool is_read;
		public bool is_madrid;
		public int error;
		public int flags;
		public byte[] attachmentInfo;
		public byte[] attributedBody;
	}

	internal partial class RQE
	{
		/// <summary>
		/// msg_pieces row; CB converts each into a YVB part through RQE.I.
		/// </summary>
		public int id;
		public byte[] data;
		public int part_id;
		public int preview_part;
		public int height;
		public int version;
		public int flags;
		public string content_type;
		public int content_id;
		public string content_loc;
		public byte[] headers;
	}

	[XmlRoot("msg_group")]
	internal class VQE
	{
		public int ROWID;
		public int type;
		public int newest_message;
		public int unread_count;
		public int hash;

		/// <summary>
		/// Takes the last four characters of each address, or the whole address when it has four or
		/// fewer, and joins them with no separator. It then hashes the UTF-8 bytes of the result.
		/// Example: {"abcdefg", "xy"} gives "defgxy". A null or empty array returns 0, and a null
		/// element throws.
		/// </summary>
		private int I(string[] addresses)
		{
			if (addresses != null && addresses.Length > 0)
			{
				StringBuilder builder = new StringBuilder();
				string[] strArray = addresses;
				for (int i = 0; i < strArray.Length; i++)
				{
					string str = strArray[i];
					if (str.Length > 4)
					{
						builder.Append(str.Substring(str.Length - 4));
					}
					else
					{
						builder.Append(str);
					}
				}
				return this.I(Encoding.UTF8.GetBytes(builder.ToString()));
			}
			return 0;
		}

		/// <summary>
		/// 32-bit FNV-1a. Starts from 0x811c9dc5, and for each byte XORs it in and multiplies by
		/// 0x1000193, wrapping modulo 2^32 in the default unchecked context. The final uint is
		/// reinterpreted as int, so the result can be negative. Null or empty data returns 0.
		/// </summary>
		private int I(byte[] data)
		{
			if (data != null && data.Length > 0)
			{
				uint product = 0;
				uint hashValue = 0x811c9dc5;
				for (int index = 0; index < data.Length; index++)
				{
					product = 0x1000193u * (hashValue ^ data[index]);
					hashValue = product;
				}
				return (int)hashValue;
			}
			return 0;
		}
	}

	[XmlRoot("msg_pieces")]
	internal class XQE
	{
		public int ROWID;
		public int message_id;
		public byte[] data;
		public int part_id;
		public int preview_part;
		public string content_type;
		public int height;
		public int version;
		public int flags;
		public string content_id;
		public string content_loc;
		public byte[] headers;

		/// <summary>
		/// Copies message_id and part_id, sets content_type to an empty string and version to 1;
		/// data, headers, content_id and the other fields keep their defaults.
		/// </summary>
		public XQE(DRE.XQE source)
		{
			this.message_id = source.message_id;
			this.part_id = source.part_id;
			this.preview_part = source.part_id;
			this.content_type = string.Empty;
			this.version = 1;
		}
	}

	[XmlRoot("group_member")]
	internal class YQE
	{
		public int ROWID;
		public int group_id;
		public string address;
		public string country;
	}

	/// <summary>
	/// Scalar function read: returns its argument converted to int, or 33 when called with no
	/// arguments.
	/// </summary>
	[SQLiteFunction(Arguments = 1, Name = "read", FuncType = FunctionType.Scalar)]
	private class ARE : SQLiteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args.Length < 1)
			{
				return 33;
			}
			return Convert.ToInt32(args[0]);
		}
	}

	/// <summary>
	/// Scalar function delete_attachment_path: returns its argument as a string, or an empty string
	/// with no arguments.
	/// </summary>
	[SQLiteFunction(Arguments = 1, Name = "delete_attachment_path", FuncType = FunctionType.Scalar)]
	private class BRE : SQLiteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args.Length < 1)
			{
				return string.Empty;
			}
			return Convert.ToString(args[0]);
		}
	}

	/// <summary>
	/// Returns true only with at least two arguments, a first that converts to an int above zero,
	/// and a second whose text is non-empty. Example: (5, "x") is true and (0, "x") is false.
	/// ("abc", "x") throws in Convert.ToInt32, which is caught and gives false, as does a null
	/// second argument.
	/// </summary>
	[SQLiteFunction(Arguments = 2, Name = "before_delete_attachment_path", FuncType = FunctionType.Scalar)]
	private class CRE : SQLiteFunction
	{
		public override object Invoke(object[] args)
		{
			bool flag = true;
			if (args.Length < 2)
			{
				return false;
			}
			try
			{
				int num = Convert.ToInt32(args[0]);
				if (string.IsNullOrEmpty(args[1].ToString()) || num <= 0)
				{
					flag = false;
				}
			}
			catch
			{
				flag = false;
			}
			return flag;
		}
	}

	/// <summary>
	/// BB = 4097 equals the madrid_flags value ChatsSql counts as unread for madrid messages.
	/// </summary>
	public enum SQE
	{
		I = 0,
		Z = 12289,
		AB = 77825,
		BB = 4097,
		CB = 69633,
		DB = 36869,
		EB = 45061,
		FB = 32773,
		GB = 45069,
		HB = 102405,
		IB = 5,
		JB = 65541
	}

	public enum TQE
	{
		I = 0,
		Z = 0,
		AB = 2,
		BB = 3,
		CB = 5,
		DB = 33,
		EB = 35,
		FB = 16387
	}

	/// <summary>
	/// madrid_chat record; room_name, or chat_identifier when it is null, is the key ChatsSql
	/// matches messages against.
	/// </summary>
	[XmlRoot("madrid_chat")]
	internal class UQE
	{
		public int ROWID;
		public int style;
		public int state;
		public string account_id;
		public byte[] properties;
		public string chat_identifier;
		public string service_name;
		public string guid;
		public string room_name;
		public string account_login;
		public byte[] participants;
	}

	/// <summary>
	/// madrid_attachment record; attachment_guid is the column AttachmentByGuidSql filters on.
	/// </summary>
	[XmlRoot("madrid_attachment")]
	internal class WQE
	{
		public int ROWID;
		public string attachment_guid;
		public long created_date;
		public long start_date;
		public string filename;
		public string uti_type;
		public string mime_type;
		public int transfer_state;
		public bool is_incoming;
		public int message_id;
	}

	/// <summary>
	/// Holds both the plain message columns and the madrid_ columns of one message row.
	/// </summary>
	[XmlRoot("madrid_chat")]
	internal class ZQE
	{
		public int ROWID;
		public string address;
		public long date;
		public string text;
		public int flags;
		public int replace;
		public string svc_center;
		public int group_id;
		public int association_id;
		public int height;
		public int UIFlags;
		public int version;
		public string subject;
		public string country;
		public byte[] headers;
		public byte[] recipients;
		public bool read;
		public byte[] madrid_attributedBody;
		public string madrid_handle;
		public int madrid_version;
		public string madrid_guid;
		public int madrid_type;
		public string madrid_roomname;
		public string madrid_service;
		public string madrid_account;
		public string madrid_account_guid;
		public int madrid_flags;
		public byte[] madrid_attachmentInfo;
		public string madrid_url;
		public int madrid_error;
		public bool is_madrid;
		public long madrid_date_read;
		public long madrid_date_delivered;
	}
}
}
