/*
 * Wraps one photo asset's AssetData together with its owning album and exposes it through a set of
 * device interfaces. An instance is built in one of three ways. For a new file it gets a fresh
 * Guid, an id from album.JU.AU() and PendingAdd state. It can also be built from existing
 * AssetData, or from a KTB.YTB file record through Load. Most properties read or write fields of
 * QT, and the explicit interface members forward to the same-named inherited members. Sync
 * completion handlers clear pending bits in state.
 */
namespace A
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using ZALRELIN.Device;

	internal class PhotoAsset : RTB<PhotoAsset.AssetData>, NAP, DAP, LNP, UXP, CXP, FXP, IKQ, WRN, RJP, DNP, WNP
	{
		#region Fields

		private VHB album;

		private BNP state;

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="PhotoAsset"/> class for a new file.</summary>
		/// <param name="album">The owning album.</param>
		/// <param name="fileName">The file name.</param>
		/// <param name="mediaType">The media type.</param>
		/// <param name="createdTime">The creation time.</param>
		/// <param name="modifiedTime">The modification time.</param>
		public PhotoAsset(VHB album, string fileName, ZALRELIN.Device.MediaType mediaType, DateTime createdTime, DateTime modifiedTime)
		{
			this.album = album;
			this.state = BNP.PendingAdd;
			int id = album.JU.AU();
			Guid uid = Guid.NewGuid();
			// Initialize passes the name through KEN.I first and resets location to positive
			// infinity.
			this.QT.Initialize(id, uid, fileName, mediaType, createdTime, modifiedTime);
		}

		/// <summary>Initializes a new instance of the <see cref="PhotoAsset"/> class.</summary>
		/// <param name="album">The owning album.</param>
		/// <param name="data">The asset data.</param>
		public PhotoAsset(VHB album, PhotoAsset.AssetData data)
		{
			this.QT = data;
			this.album = album;
			// po is filled from disk only when it is negative and a DL path is set, the same step
			// Load(AssetData) runs.
			this.UpdateFileSize();
		}

		/// <summary>Initializes a new instance of the <see cref="PhotoAsset"/> class.</summary>
		/// <param name="info">The file info.</param>
		/// <param name="album">The owning album.</param>
		public PhotoAsset(KTB.YTB info, VHB album)
		{
			// Load runs before album is assigned, so nothing reached from Load can use Album or
			// Library.
			this.Load(info);
			this.album = album;
		}

		#endregion

		#region Properties

		/// <summary>Gets the owning album.</summary>
		public VHB Album
		{
			get { return this.album; }
		}

		/// <summary>Gets the transfer info.</summary>
		/// <value>The transfer info.</value>
		public override GJB EQ
		{
			get
			{
				return this.album.JU.JU.JW;
			}
		}

		/// <summary>Gets the library of the owning album.</summary>
		public KTB Library
		{
			get
			{
				// Returns null when there is no owning album.
				VHB info = this.album;
				if (info != null)
				{
					return info.JU;
				}

				return null;
			}
		}

		object RJP.NL
		{
			get
			{
				return this.Library;
			}
		}

		/// <summary>Gets the database id.</summary>
		public int Id
		{
			get
			{
				return this.QT.Id;
			}
		}

		/// <summary>Gets the unique id.</summary>
		public Guid Uid
		{
			get
			{
				return this.QT.Uid;
			}
		}

		/// <summary>Gets the unique id.</summary>
		public Guid UniqueId
		{
			// Returns the same value as Uid under a second name.
			get
			{
				return this.QT.Uid;
			}
		}

		/// <summary>Gets or sets the latitude.</summary>
		public double Latitude
		{
			get
			{
				return this.QT.Latitude;
			}
			set
			{
				this.QT.Latitude = value;
			}
		}

		/// <summary>Gets or sets the longitude.</summary>
		public double Longitude
		{
			get
			{
				return this.QT.Longitude;
			}
			set
			{
				this.QT.Longitude = value;
			}
		}

		/// <summary>Gets the thumbnail index.</summary>
		public int ThumbnailIndex
		{
			get
			{
				return this.QT.ThumbnailIndex;
			}
		}

		/// <summary>Gets the orientation.</summary>
		public PhotoOrientation Orientation
		{
			get { return this.QT.Orientation; }
		}

		/// <summary>Gets the unique id of the library.</summary>
		public Guid LibraryUid
		{
			get
			{
				return this.Library.NL;
			}
		}

		/// <summary>Gets the media category.</summary>
		public ZALRELIN.Device.MediaCategoryType MediaCategory
		{
			get
			{
				// A photo is reported as LivePhoto only when the owning album's category is Live;
				// any media type other than Photo is reported as Video.
				if (this.LW == ZALRELIN.Device.MediaType.Photo)
				{
					if (this.album.Category == HNP.Live)
					{
						return MediaCategoryType.LivePhoto;
					}

					return MediaCategoryType.Photo;
				}
				else
				{
					return MediaCategoryType.Video;
				}
			}
		}

		/// <summary>Gets or sets the dimensions.</summary>
		public Size Dimensions
		{
			get
			{
				return this.QT.Dimensions;
			}
			set
			{
				this.QT.Dimensions = value;
			}
		}

		/// <summary>Gets the duration.</summary>
		public double Duration
		{
			get { return this.QT.Duration; }
		}

		/// <summary>
		/// These tag members hold no data: the getters return an empty string or zero, and the
		/// setters discard the value.
		/// </summary>
		public string Artist
		{
			get { return string.Empty; }
			set { }
		}

		public string AlbumName
		{
			get { return string.Empty; }
			set { }
		}

		public string Genre
		{
			get { return string.Empty; }
			set { }
		}

		public int Rating
		{
			get { return 0; }
			set { }
		}

		/// <summary>
		/// The explicit CXP and FXP members forward to the same-named inherited members, so the
		/// interface view and the class view agree.
		/// </summary>
		string CXP.AL
		{
			get { return this.AL; }
		}

		string CXP.TL
		{
			get { return this.TL; }
		}

		string CXP.HL
		{
			get { return this.HL; }
		}

		string CXP.ZL
		{
			get { return this.ZL; }
		}

		QNP CXP.JL
		{
			get { return this.JL; }
		}

		BNP CXP.GL
		{
			get { return this.GL; }
		}

		string FXP.DW
		{
			get { return this.DW; }
			set { this.DW = value; }
		}

		ZALRELIN.Device.MediaType FXP.LW
		{
			get { return this.LW; }
		}

		long FXP.WW
		{
			get { return this.WW; }
		}

		DateTime FXP.QW
		{
			get { return this.QW; }
		}

		DateTime FXP.BW
		{
			get { return this.BW; }
		}

		#endregion

		#region Methods

		internal void Load(KTB.YTB info)
		{
			this.QT.Id = info.I;
			this.QT.pp = info.WL;

			((ZYB)this.QT).Z = Path.GetExtension(info.DL).TrimStart('.');
			((HYB)this.QT).I = info.Z;
			((ZYB)this.QT).I = Path.GetFileName(info.DL);

			this.QT.pq = QNP.Local;
			switch (info.QL)
			{
				case ZALRELIN.Device.MediaType.Photo:
					this.QT.pn = ZALRELIN.Device.MediaType.Photo;
					break;
				case ZALRELIN.Device.MediaType.Video:
					this.QT.pn = ZALRELIN.Device.MediaType.Video;
					break;
			}

			// An empty path leaves DL as it was.
			if (!string.IsNullOrEmpty(info.DL))
			{
				((ZYB)this.QT).DL = info.DL;
			}

			this.QT.pn = info.QL;
			this.QT.po = info.LL;

			// LL is computed from the extension assigned earlier in this method, so that
			// assignment has to come first.
			this.QT.LL = YKN.Z(((ZYB)this.QT).Z);
		}

		internal void Load(PhotoAsset.AssetData data)
		{
			this.QT = data;
			this.UpdateFileSize();
		}

		/// <summary>
		/// A negative po is replaced by the file's length only when the DL path is set and the file
		/// exists; otherwise po stays negative.
		/// </summary>
		private void UpdateFileSize()
		{
			if (this.QT.po < 0 && !string.IsNullOrEmpty(((ZYB)this.QT).DL))
			{
				FileInfo fileInfo = new FileInfo(((ZYB)this.QT).DL);
				if (fileInfo.Exists)
				{
					this.QT.po = fileInfo.Length;
				}
			}
		}

		private void OnSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
		{
			this.ClearPendingFlags();
		}

		private void OnThumbnailSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
		{
			// Clears only the PendingThumbnail bit; any other pending bits stay set.
			this.state &= ~BNP.PendingThumbnail;
		}

		internal void ClearPendingFlags()
		{
			// For example, PendingAdd | PendingThumbnail becomes PendingThumbnail: add and update
			// are cleared, and thumbnail work stays pending.
			this.state &= ~(BNP.PendingUpdate | BNP.PendingAdd);
		}

		/// <summary>
		/// Explicit CXP and WRN stream and sync members forward to the inherited members of the
		/// same name with the same arguments.
		/// </summary>
		System.IO.Stream CXP.YL(AKN access, System.IO.FileOptions options)
		{
			return this.YL(access, options);
		}

		XJN CXP.EL(GDN target, ZALRELIN.Device.SyncCompletedHandler handler, object userState)
		{
			return this.EL(target, handler, userState);
		}

		XJN CXP.KL(KDN source, ZALRELIN.Device.SyncCompletedHandler handler, object userState)
		{
			return this.KL(source, handler, userState);
		}

		XJN CXP.FL(GDN target, Size size, ZALRELIN.Device.SyncCompletedHandler handler, object userState)
		{
			return this.FL(target, size, handler, userState);
		}

		XJN CXP.UL(KDN source, ZALRELIN.Device.SyncCompletedHandler handler, object userState)
		{
			return this.UL(source, handler, userState);
		}

		XJN WRN.LL(ZALRELIN.Device.SyncItemCompletedHandler handler, object userState)
		{
			return this.LL(handler, userState);
		}

		#endregion

		#region Classes

		/// <summary>The stored data of an asset.</summary>
		public class AssetData : GYB
		{
			#region Fields

			public int Id;

			public Guid Uid;

			public double Longitude;

			public double Latitude;

			public double Duration;

			public Size Dimensions;

			public PhotoOrientation Orientation;

			/// <summary>
			/// Starts at -1 until a database row supplies an index.
			/// </summary>
			public int ThumbnailIndex = -1;

			#endregion

			#region Constructors

			public AssetData()
			{
				// Positive infinity in both fields marks a missing location, the same value
				// AssetRow.CopyTo stores when the location bytes are absent.
				this.Longitude = double.PositiveInfinity;
				this.Latitude = double.PositiveInfinity;
			}

			#endregion

			#region Methods

			public void Initialize(int id, Guid uid, string fileName, ZALRELIN.Device.MediaType mediaType, DateTime createdTime, DateTime modifiedTime)
			{
				fileName = KEN.I(fileName, '_');
				// If the cleaned name is empty, the name, extension and DL fields keep their
				// values; id, uid, media type and times are set either way.
				if (!string.IsNullOrEmpty(fileName))
				{
					((HYB)this).I = Path.GetFileNameWithoutExtension(fileName);
					((ZYB)this).I = Path.GetFileName(fileName);
					((ZYB)this).Z = Path.GetExtension(fileName).TrimStart('.');
					base.DL = string.Empty;
				}

				this.Id = id;
				this.Uid = uid;
				this.pn = mediaType;
				this.pp = createdTime;
				((HYB)this).Z = modifiedTime;
				this.Longitude = double.PositiveInfinity;
				this.Latitude = double.PositiveInfinity;
			}

			#endregion
		}

		#endregion
	}
}
