using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using ZALRELIN.Device;

namespace A
{
	internal static class INE
	{
		public const int iv = 8;

		public static string I(string name)
		{
			if (pathCache.ContainsKey(name))
			{
				return pathCache[name];
			}
			string path = CreateHiddenDirectory(backupRelativePath);
			if (string.IsNullOrEmpty(path))
			{
				return Path.Combine(Path.Combine(GetRootPath(), backupRelativePath), name);
			}
			path = Path.Combine(path, name);
			pathCache.Add(name, path);
			return path;
		}

		public static string I(TME backup)
		{
			string name = backup.NHB;
			DateTime time = backup.HZ;
			string directory = Path.GetDirectoryName(backup.PHB);
			directory = Path.GetDirectoryName(directory);
			directory = Path.Combine(directory, DTE.I(21135));
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
				rp(directory);
			}
			directory = Path.Combine(directory, name);
			directory = Path.Combine(directory, time.ToString(DTE.I(21170)));
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
				rp(directory);
			}
			Trace.WriteLine(VTE.I(DTE.I(21195), new object[]
			{
				directory
			}));
			return directory;
		}

		private static string CreateHiddenDirectory(string relativePath)
		{
			string root = GetRootPath();
			string path = Path.Combine(root, relativePath);
			try
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				rp(path);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(VTE.I(DTE.I(21262), new object[]
				{
					ex.Message
				}));
				path = string.Empty;
			}
			return path;
		}

		private static string GetRootPath()
		{
			string root = string.Empty;
			if (!SOK.BB)
			{
				root = GMK.Z;
			}
			else
			{
				root = new DirectoryInfo(Environment.SystemDirectory).Root.Name;
			}
			return root;
		}

		public static string Z()
		{
			string path = string.Empty;
			try
			{
				if (!SOK.BB)
				{
					path = GMK.Z;
				}
				else
				{
					string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					path = AWE.I(Registry.GetValue(DTE.I(21301), DTE.I(21467), appData));
				}
			}
			catch
			{
			}
			return path;
		}

		public static void rp(string path)
		{
			if (!Directory.Exists(path))
			{
				return;
			}
			try
			{
				DirectoryInfo directory = new DirectoryInfo(path);
				if ((directory.Attributes & FileAttributes.Hidden) == 0)
				{
					directory.Attributes |= FileAttributes.Hidden;
				}
			}
			catch
			{
			}
		}

		public static List<ZALRELIN.Device.iCloudBackup.DownloadRecord> rr()
		{
			List<ZALRELIN.Device.iCloudBackup.DownloadRecord> records = new List<ZALRELIN.Device.iCloudBackup.DownloadRecord>();
			if (!SOK.BB)
			{
				string backupPath = Path.Combine(GetRootPath(), backupRelativePath);
				string documentsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DTE.I(21482));
				List<string> searchPaths = new List<string>();
				searchPaths.Add(backupPath);
				searchPaths.Add(documentsPath);
				foreach (string searchPath in searchPaths)
				{
					CollectRecords(searchPath, records);
				}
			}
			else
			{
				string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					if (drive.IsReady && drive.DriveType == DriveType.Fixed && drive.DriveType != DriveType.Removable)
					{
						string searchPath = string.Empty;
						if (YVE.I(drive.RootDirectory.Name, systemRoot))
						{
							searchPath = Path.Combine(drive.Name, backupRelativePath);
						}
						else
						{
							searchPath = Z();
							searchPath = Path.Combine(searchPath, backupRelativePath);
						}
						CollectRecords(searchPath, records);
					}
				}
			}
			return records;
		}

		private static void CollectRecords(string searchPath, List<ZALRELIN.Device.iCloudBackup.DownloadRecord> records)
		{
			if (!Directory.Exists(searchPath))
			{
				return;
			}
			foreach (DirectoryInfo accountDirectory in new DirectoryInfo(searchPath).GetDirectories())
			{
				foreach (DirectoryInfo deviceDirectory in accountDirectory.GetDirectories())
				{
					if (QTE.I(deviceDirectory.Name, ir))
					{
						continue;
					}
					foreach (DirectoryInfo packageDirectory in deviceDirectory.GetDirectories())
					{
						ZALRELIN.Device.iCloudBackup.DownloadRecord record = rq(packageDirectory.FullName);
						if (record != null)
						{
							records.Add(record);
						}
					}
				}
			}
		}

		public static string AB
		{
			get
			{
				return Path.Combine(GMK.I, workFolderName);
			}
		}

		public static ZALRELIN.Device.iCloudBackup.DownloadRecord rq(string packagePath)
		{
			ZALRELIN.Device.iCloudBackup.DownloadRecord result = null;
			try
			{
				string path = Path.Combine(packagePath, JB);
				if (File.Exists(path))
				{
					using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
					{
						if (fileStream.Length == 0L)
						{
							result = null;
						}
						else
						{
							XmlSerializer xmlSerializer = new XmlSerializer(typeof(ZALRELIN.Device.iCloudBackup.DownloadRecord));
							XmlReaderSettings settings = new XmlReaderSettings();
							settings.DtdProcessing = DtdProcessing.Prohibit;
							settings.XmlResolver = null;
							ZALRELIN.Device.iCloudBackup.DownloadRecord downloadRecord;
							using (XmlReader reader = XmlReader.Create(fileStream, settings))
							{
								downloadRecord = (ZALRELIN.Device.iCloudBackup.DownloadRecord)xmlSerializer.Deserialize(reader);
							}
							if (QTE.I(downloadRecord.PackagePath, packagePath))
							{
								result = downloadRecord;
							}
							else
							{
								result = null;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(VTE.I(DTE.I(21591), new object[]
				{
					ex.Message
				}));
				Trace.WriteLine(ex.StackTrace);
				result = null;
			}
			return result;
		}

		public static bool I(ZALRELIN.Device.iCloudBackup.DownloadRecord downloadRecord)
		{
			bool result;
			try
			{
				if (downloadRecord == null || string.IsNullOrEmpty(downloadRecord.PackagePath))
				{
					result = false;
				}
				else
				{
					string path = Path.Combine(downloadRecord.PackagePath, JB);
					using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(ZALRELIN.Device.iCloudBackup.DownloadRecord));
						xmlSerializer.Serialize(fileStream, downloadRecord);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(VTE.I(DTE.I(21666), new object[]
				{
					ex.Message
				}));
				Trace.WriteLine(ex.StackTrace);
				result = false;
			}
			return result;
		}

		public static void Z(string directory, string fileName, string sourcePath)
		{
			string path = Path.Combine(directory, fileName);
			if (File.Exists(path))
			{
				try
				{
					string text = Path.GetFileName(sourcePath);
					if (text.Contains(DTE.I(21743)))
					{
						int num = text.IndexOf(DTE.I(21743));
						text = text.Remove(0, num);
						int num2 = text.LastIndexOf(DTE.I(2132));
						string input = text.Substring(num2 + 1);
						if (numericSuffixPattern.IsMatch(input))
						{
							text = text.Remove(num2);
						}
					}
					string text2 = INE.CB(directory, text);
					string destFileName = Path.Combine(directory, text2);
					File.Move(path, destFileName);
				}
				catch
				{
					Trace.WriteLine(VTE.I(DTE.I(21752), new object[]
					{
						sourcePath
					}));
				}
			}
		}

		public static string BB(string domain, string relativePath)
		{
			string result;
			try
			{
				string value = STE.I(domain, DTE.I(21827), relativePath);
				SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
				StringBuilder stringBuilder = new StringBuilder();
				byte[] bytes = Encoding.UTF8.GetBytes(value);
				byte[] array = sha1CryptoServiceProvider.ComputeHash(bytes);
				for (int i = 0; i < (int)array.Length; i++)
				{
					stringBuilder.Append(array[i].ToString(DTE.I(21830)));
				}
				result = stringBuilder.ToString();
			}
			catch
			{
				result = string.Empty;
			}
			return result;
		}

		public static string CB(string directory, string fileName)
		{
			string text = Path.Combine(directory, fileName);
			if (File.Exists(text))
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
				string extension = Path.GetExtension(fileName);
				for (int i = 0; ; i++)
				{
					string text2 = YTE.I(fileNameWithoutExtension, DTE.I(3133), i.ToString(), extension);
					string path = Path.Combine(directory, text2);
					if (!File.Exists(path))
					{
						return text2;
					}
				}
			}
			return fileName;
		}

		public static LJE I(string text, int defaultValue)
		{
			LJE result = LJE.I;
			if (string.IsNullOrEmpty(text))
			{
				result = (LJE)defaultValue;
			}
			else
			{
				string[] array = text.Split(new string[]
				{
					DTE.I(10248)
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length >= 8)
				{
					result = LJE.Z;
				}
				else if (array.Length == 0)
				{
					result = LJE.I;
				}
				else
				{
					result = LJE.AB;
				}
			}
			return result;
		}

		public static void BB(string path)
		{
			try
			{
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(VTE.I(DTE.I(21835), new object[]
				{
					ex.Message
				}));
			}
		}

		private static string backupRelativePath = DTE.I(21906);

		private static string workFolderName = DTE.I(21939);

		public static string ir = DTE.I(914);

		public static string it = DTE.I(21956);

		public static string iu = DTE.I(21981);

		public static string DB = DTE.I(22002);

		public static string EB = DTE.I(22029);

		public static string FB = DTE.I(22054);

		public static string GB = DTE.I(568);

		public static string HB = DTE.I(579);

		public static string IB = string.Empty;

		public static string JB = DTE.I(22069);

		public static string KB = DTE.I(22104);

		private static Dictionary<string, string> pathCache = new Dictionary<string, string>();

		private static Regex numericSuffixPattern = new Regex(DTE.I(22123));
	}

	internal abstract class BOE<I> : IME<I>, HHK where I : ISE, new() {
		public BOE() {
			base.BT.pi = QXH.ICloud;
			base.BT.ph = PXH.Normal;
		}

		public BOE(string path) : this() {
			if (!string.IsNullOrEmpty(path)) {
				((HSE)base.BT).I = Path.GetFileNameWithoutExtension(path);
				base.BT.I = Path.GetFileName(path);
				base.BT.Z = Path.GetExtension(path).TrimStart(new char[] {
					'.'
				});
				base.BT.AB = path;
			}
			base.BT.pg = YRE.I(DateTime.Now);
			((HSE)base.BT).Z = base.BT.pg;
		}

		public abstract JME ZQ { get; }

		public virtual void ND(object item) {
			JXH dataItem = item as JXH;
			if (null == dataItem) {
				return;
			}
			base.BT.pf = dataItem.QB;
			base.BT.pe = dataItem.PB;
			base.BT.Z = dataItem.MB;
			if (!DateTime.MinValue.Equals(dataItem.RB)) {
				base.BT.pg = YRE.I(dataItem.RB);
			}
			if (!DateTime.MinValue.Equals(dataItem.SB)) {
				((HSE)base.BT).Z = YRE.I(dataItem.SB);
			}
		}

		public Stream EB(ZIL mode, FileOptions options) {
			return new FileMediaHelper(this.LB).Open((FileStreamAccess)mode, options);
		}

		public AGK FB(YIL target, SyncCompletedHandler completed, object state) {
			return XRK.I(new OSK(this.LB), target, 262144, completed, state);
		}

		public AGK GB(UJL source, SyncCompletedHandler completed, object state) {
			return null;
		}

		public AGK HB(YIL target, Size size, SyncCompletedHandler completed, object state) {
			byte[] thumbnail = base.BT.pj;
			bool hasThumbnail = thumbnail != null && thumbnail.Length > 0;
			if (hasThumbnail) {
				using (Stream stream = target.FF(FileOptions.SequentialScan)) {
					stream.Write(thumbnail, 0, thumbnail.Length);
				}
			}
			return new TTK(hasThumbnail, completed, state);
		}

		public AGK IB(UJL source, SyncCompletedHandler completed, object state) {
			int length = (int)source.GAB;
			bool success = length > 0;
			if (success) {
				using (Stream stream = source.QF(FileOptions.SequentialScan)) {
					byte[] buffer = new byte[length];
					int read = 0;
					int count;
					while (read < length && (count = stream.Read(buffer, read, length - read)) > 0) {
						read += count;
					}
					success = read == length;
					if (success) {
						base.BT.pj = buffer;
					}
				}
			}
			return new TTK(success, completed, state);
		}

		public MediaType PB {
			get {
				return base.BT.pe;
			}
			set {
				base.BT.pe = value;
			}
		}

		public string MI {
			get {
				return ((HSE)base.BT).I;
			}
			set {
				((HSE)base.BT).I = value;
			}
		}

		public string KB {
			get {
				return base.BT.I;
			}
		}

		public string LB {
			get {
				return base.BT.AB;
			}
		}

		public string MB {
			get {
				return base.BT.Z;
			}
		}

		public string NB {
			get {
				return base.BT.BB;
			}
		}

		public PXH JB {
			get {
				return base.BT.ph;
			}
			set {
				base.BT.ph = value;
			}
		}

		public QXH OB {
			get {
				return base.BT.pi;
			}
		}

		public DateTime RB {
			get {
				return YRE.Z(base.BT.pg);
			}
			set {
				base.BT.pg = YRE.I(value);
			}
		}

		public DateTime SB {
			get {
				return YRE.Z(((HSE)base.BT).Z);
			}
			set {
				((HSE)base.BT).Z = YRE.I(value);
			}
		}

		public long QB {
			get {
				return base.BT.pf;
			}
		}
	}

	internal abstract class COE<I> : BOE<I> where I : JSE, new() {
		public COE() {
		}

		public COE(string path) : base(path) {
		}

		public override void ND(object item) {
			base.ND(item);
			LXH categoryItem = item as LXH;
			if (null != categoryItem) {
				base.BT.I = categoryItem.RM;
			}
		}

		public MediaCategoryType RM {
			get {
				return base.BT.I;
			}
		}
	}

	internal abstract class DOE<I> : COE<I> where I : KSE, new() {
		public DOE() {}
		public DOE(string path, MediaCategoryType category) : base(path) { 
			((JSE)base.BT).I = category; 
		}
		public override void ND(object item) {
			base.ND(item);
			MXH timedItem = item as MXH;
			if (null == timedItem) {
				return;
			}
			base.BT.pk = timedItem.PM;
			base.BT.pl = timedItem.SM;
			base.BT.Z = timedItem.TM;
			base.BT.AB = timedItem.UM;
			base.BT.pm = timedItem.WM;
		}
		public object TB { 
			get { return base.BT.I; }
			set { base.BT.I = (long)value; }
		}
		public double PM {
			get { return base.BT.pk; }
			set { base.BT.pk = value; }
		}
		public string SM { 
			get { return base.BT.pl; }
			set { base.BT.pl = value; }
		}
		public string TM { 
			get { return base.BT.Z; }
			set { base.BT.Z = value; }
		}
		public string UM { 
			get { return base.BT.AB; }
			set { base.BT.AB = value; }
		}
		public int WM
		{
			get { return base.BT.pm; }
			set { base.BT.pm = value; }
		}
	}

	internal abstract class FOE<Z> : GTB<Z> where Z : LSE, new() {
		public FOE() {
			base.BT.po = QXH.ICloud;
			base.BT.pn = EYH.Custom;
		}
		public FOE(string name, EYH type) : this() {
			base.BT.I = name;
			base.BT.pn = type;
		}
		public AGK AB(SyncItemCompletedHandler completed, object state) {
			SyncCompletedHandler handler = delegate(object sender, SyncCompletedEventArgs e) {
				if (e.Result == IHK.Success) {
					this.AU();
				}
				if (null != completed) {
					completed(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, JHK.None));
				}
			};
			ITK task = new ITK(new USK(this.TU), null, handler, state);
			task.IB();
			return task;
		}

		protected abstract JME ZQ { get; }

		protected virtual bool TU(ITK task, object state) {
			return false;
		}

		public string MI {
			get {
				return base.BT.I;
			}
			set {
				base.BT.I = value;
			}
		}

		public EYH RM {
			get {
				return base.BT.pn;
			}
		}

		public QXH OB {
			get {
				return base.BT.po;
			}
		}
	}

	internal abstract class HOE<Z> : GTB<Z> where Z : MSE, new() {
		public HOE() {
			base.BT.po = QXH.ICloud;
		}
		public HOE(string path, EYH type) : this() {
			base.BT.I = Path.GetFileName(path);
			base.BT.pp = path.TrimStart(new char[] { 
				'/' 
			});
			base.BT.pn = type;
		}
		public AGK AB(SyncItemCompletedHandler completed, object state) {
			SyncCompletedHandler handler = delegate(object sender, SyncCompletedEventArgs e) {
				if (e.Result == IHK.Success) {
					this.AU();
				}
				if (completed != null) {
					completed(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, JHK.None));
				}
			};
			ITK task = new ITK(new USK(this.TU), null, handler, state);
			task.IB();
			return task;
		}

		public string LB {
			get {
				return base.BT.pp;
			}
		}

		protected abstract JME ZQ {
			get; 
		}

		protected virtual bool TU(ITK task, object state) {
			return true;
		}

		public string MI {
			get {
				return base.BT.I;
			}
			set {
				base.BT.I = value;
			}
		}

		public EYH RM {
			get {
				return base.BT.pn;
			}
		}

		public BYH VI {
			get {
				return BYH.None;
			}
		}

		public QXH OB {
			get {
				return base.BT.po;
			}
		}
	}

	internal class IOE<I, Z> : DataItemList<I, Z>
		where I : class, FWH, Z
		where Z : class, VBI {
		public IOE() { }
		public Z OD(object key) {
			foreach (Z current in this) {
				if (object.Equals(current.TB, key)) {
					return current;
				}
			}
			return null;
		}
	}

	internal class JOE<I, Z> : IOE<I, Z> where I : class, FWH, Z where Z : class, VBI, JXH {
		public JOE() { }
		public Z OD(string path) {
			foreach (Z current in this) {
				string currentPath = current.LB;
				bool flag = string.Equals(currentPath, path, StringComparison.CurrentCultureIgnoreCase);
				if (flag) {
					return current;
				}
			}
			return null;
		}
	}
}
