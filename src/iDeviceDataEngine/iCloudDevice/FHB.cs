/*
 * Reads a photo library's SQLite database and turns its rows into album, collection and asset
 * objects for callers. Public getters call private Query methods, which pass SQL text to the
 * database field. Each result row is then copied by a nested row class's CopyTo into the caller's
 * type. The client version decides, at major version 8, both the album query and how an asset uid
 * is encoded for lookup. Entity ids from Z_PRIMARYKEY are cached on first use and formatted into
 * the album-membership join table names, so album contents depend on that cache being filled
 * first.
 */
namespace A
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SQLite;
	using System.Drawing;
	using System.IO;

	/// <summary>The sqlite database.</summary>
	internal class PhotoLibraryDatabase : IHB, IDisposable
	{
		#region Fields

		/// <summary>The database access.</summary>
		private EKQ database;

		/// <summary>The database path.</summary>
		private string databasePath;

		/// <summary>The entity tables.</summary>
		private List<PhotoLibraryDatabase.EntityInfo> entities;

		/// <summary>The generic asset entity id.</summary>
		private int assetEntityId;

		/// <summary>The generic album entity id.</summary>
		private int albumEntityId;

		/// <summary>The additional asset attributes entity id.</summary>
		private int attributesEntityId;

		/// <summary>The client version.</summary>
		private Version clientVersion;

		/// <summary>The INVALID_ENTITY_ID.</summary>
		private const int InvalidEntityId = -1;

		/// <summary>The select_entity.</summary>
		private const string SelectEntitiesSql = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";

		/// <summary>The select_asset_count.</summary>
		private const string SelectAssetCountSql = "select count(*) as count from ZGENERICASSET";

		/// <summary>The SELECT_alubms_BASE.</summary>
		private const string SelectAlbumsBaseSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid";

		/// <summary>The select_alubms_all_flat.</summary>
		private const string SelectAlbumsAllFlatSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK";

		/// <summary>The select_alubms_all.</summary>
		private const string SelectAlbumsAllSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK where album.ZTRASHEDSTATE = 0";

		/// <summary>The SELECT_ASSETS_BASE.</summary>
		private const string SelectAssetsBaseSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration";

		/// <summary>The select_assets_all_flat.</summary>
		private const string SelectAssetsFromSql = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

		/// <summary>The select_assets_all.</summary>
		private const string SelectAssetsAllSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

		/// <summary>The SELECT_assets_by_saved_type.</summary>
		private const string SelectAssetsBySavedTypeSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC";

		/// <summary>The SELECT_ASSETS_BY_UID.</summary>
		private const string SelectAssetByUidSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id";

		/// <summary>The SELECt_ASSETS_IN_ALBUM.</summary>
		private const string SelectAssetsInAlbumSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ";

		/// <summary>The table_favorite_album.</summary>
		private readonly Guid favoriteAlbumUid = new Guid("89EAC0A9-5E82-46CC-88FB-425FB16067F2");

		/// <summary>The timeline album uid.</summary>
		private readonly Guid timelineAlbumUid = new Guid("6A7CFE72-F4E1-4BAF-8B85-F46FD8A74CC9");

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="PhotoLibraryDatabase" /> class.</summary>
		/// <param name="clientVersion">The client version.</param>
		/// <param name="databasePath">The database file path.</param>
		public PhotoLibraryDatabase(Version clientVersion, string databasePath)
		{
			this.clientVersion = clientVersion;
			this.databasePath = databasePath;
			// The path is kept in its own field so IsAvailable can test the file on each call; the
			// date format and kind are System.Data.SQLite enum values handed to EKQ as they are.
			this.database = new EKQ(databasePath, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
		}

		#endregion

		#region Destructors

		/// <summary>
		/// The finalizer passes false, so Dispose(bool) does nothing on that path; database.I() is
		/// reached only through an explicit Dispose call.
		/// </summary>
		~PhotoLibraryDatabase()
		{
			this.Dispose(false);
		}

		#endregion

		#region Properties

		/// <summary>Gets a value indicating whether db is available.</summary>
		/// <value>true if isavailable; otherwise, false.</value>
		public bool IsAvailable
		{
			get
			{
				// Checked on every access rather than cached, so a file removed after construction
				// makes CacheEntityIds skip loading.
				return File.Exists(this.databasePath);
			}
		}

		#endregion

		#region Methods

		public void Dispose()
		{
			this.Dispose(true);
			// The disposing work has already run, so the finalizer is no longer needed for this
			// instance.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Only the explicit path touches the database field, since during finalization that
			// object may already have been finalized itself.
			if (disposing)
			{
				this.database.I();
			}
		}

		/// <summary>Cache the entity id.</summary>
		private void CacheEntityIds()
		{
			// Z_PRIMARYKEY is read at most once per instance. If the file is missing, nothing is
			// cached, entities stays null and the next call tries again. The three ids then keep
			// their current values, which are zero on a fresh instance, not InvalidEntityId.
			if (this.IsAvailable)
			{
				if (this.entities == null)
				{
					this.entities = this.QueryEntities();

					// Each id is looked up by table name; a name absent from Z_PRIMARYKEY leaves
					// that id unchanged.
					var entity = this.entities.Find(new Predicate<PhotoLibraryDatabase.EntityInfo>(this.IsAssetEntity));
					if (entity != null)
					{
						this.assetEntityId = entity.id;
					}

					entity = this.entities.Find(new Predicate<PhotoLibraryDatabase.EntityInfo>(this.IsAlbumEntity));
					if (entity != null)
					{
						this.albumEntityId = entity.id;
					}

					entity = this.entities.Find(new Predicate<PhotoLibraryDatabase.EntityInfo>(this.IsAttributesEntity));
					if (entity != null)
					{
						this.attributesEntityId = entity.id;
					}
				}
			}
		}

		/// <summary>
		/// Comparison uses the current culture and ignores case, so a lower-case table name in
		/// Z_PRIMARYKEY still matches.
		/// </summary>
		private bool IsAssetEntity(PhotoLibraryDatabase.EntityInfo entity)
		{
			return string.Equals(entity.name, "ZGENERICASSET", StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsAlbumEntity(PhotoLibraryDatabase.EntityInfo entity)
		{
			return string.Equals(entity.name, "ZGENERICALBUM", StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsAttributesEntity(PhotoLibraryDatabase.EntityInfo entity)
		{
			return string.Equals(entity.name, "ZADDITIONALASSETATTRIBUTES", StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>The select_asset_count.</summary>
		public int GetAssetCount()
		{
			// Counts every row of ZGENERICASSET with no filter on saved type or trash state, so
			// the total can differ from what GetAssets returns for any single album.
			return this.database.Z(@"select count(*) as count from ZGENERICASSET", new SQLiteParameter[0]);
		}

		/// <summary>The get_albums.</summary>
		public IList<VHB.BHB> GetAlbums()
		{
			// Rows become albums through CopyTo, which sets kp and the category from the row kind;
			// only albums whose kp casts to 0 are added to the list.
			List<VHB.BHB> albums = new List<VHB.BHB>();
			VHB.BHB momentAlbum = null;
			VHB.BHB timelineAlbum = null;

			var rows = this.QueryAlbums();
			foreach (var row in rows)
			{
				VHB.BHB album = new VHB.BHB();
				row.CopyTo(album);
				if ((int)album.kp == 0)
				{
					albums.Add(album);
				}

				// Moment and Timeline rows are remembered whether or not the kp test above added
				// them to the list.
				switch (row.kind)
				{
					case PhotoLibraryDatabase.AlbumKind.Moment:
						momentAlbum = album;
						break;
					case PhotoLibraryDatabase.AlbumKind.Timeline:
						{
							// A Timeline row with no stored title gets the localized default.
							// Moment rows had their title replaced inside CopyTo already.
							if (string.IsNullOrEmpty(album.kn))
							{
								album.kn = RCR.I("VISIBLEALBUM_TEMP_SEQUENCE_ALBUM_TITLE", "Timeline");
							}

							timelineAlbum = album;
							break;
						}
				}
			}

			// With no Timeline-kind row in the database, a placeholder album is inserted at index
			// 0. It has id -1, the fixed timelineAlbumUid and category All, so a timeline entry
			// heads the list.
			if (timelineAlbum == null)
			{
				timelineAlbum = new VHB.BHB(-1, this.timelineAlbumUid, RCR.I("VISIBLEALBUM_TEMP_SEQUENCE_ALBUM_TITLE", "Timeline"), HNP.All, RHB.I);
				albums.Insert(0, timelineAlbum);
			}

			return albums;
		}

		public IList<UTB.CTB> GetCollections()
		{
			List<UTB.CTB> collections = new List<UTB.CTB>();

			var rows = this.QueryAlbums();
			foreach (var row in rows)
			{
				UTB.CTB collection = new UTB.CTB();
				row.CopyTo(collection);
				// CopyTo sets kd to RHB.Z only for the Collection, Year, SmartAlbum and Album
				// kinds, so only those rows are kept here; rows of any other kind are dropped.
				if (collection.kd == RHB.Z)
				{
					collections.Add(collection);
				}
			}

			return collections;
		}

		/// <summary>The get_assets.</summary>
		public IList<PhotoAsset.AssetData> GetAssets(VHB album)
		{
			// Produces one AssetData per row, in the order QueryAssets returns them; the category
			// of the album chooses the query.
			List<PhotoAsset.AssetData> assets = new List<PhotoAsset.AssetData>();

			IList<AssetRow> rows = this.QueryAssets(album);
			foreach (var row in rows)
			{
				PhotoAsset.AssetData asset = new PhotoAsset.AssetData();
				row.CopyTo(asset);
				assets.Add(asset);
			}

			return assets;
		}

		public IList<WHB.LHB> GetAssets(UTB collection)
		{
			List<WHB.LHB> entries = new List<WHB.LHB>();

			IList<AssetRow> rows = this.QueryAssets(collection);
			foreach (var row in rows)
			{
				WHB.LHB entry = new WHB.LHB();
				row.CopyTo(entry);
				entries.Add(entry);
			}

			return entries;
		}

		/// <summary>The get_asset_by_uid.</summary>
		/// <param name="uid">The uid.</param>
		public PhotoAsset.AssetData GetAssetByUid(Guid uid)
		{
			object key;
			// From major version 8 the key is the Guid's hyphenated string form upper-cased. Below
			// 8 it is whatever CYN.Z returns for the Guid, which may be a different type of value
			// for the @id parameter.
			if (this.clientVersion.Major >= 8)
			{
				key = uid.ToString().ToUpper();
			}
			else
			{
				key = CYN.Z(uid);
			}

			var rows = this.database.I<PhotoLibraryDatabase.AssetRow>(@"select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id", new SQLiteParameter("@id", key));
			// Only the first matching row is copied; a null result or no rows returns null.
			if (rows != null)
			{
				if (rows.Count > 0)
				{
					PhotoAsset.AssetData asset = new PhotoAsset.AssetData();
					rows[0].CopyTo(asset);
					return asset;
				}
			}

			return null;
		}

		/// <summary>The get_albums.</summary>
		private IList<PhotoLibraryDatabase.AlbumRow> QueryAlbums()
		{
			// From version 8, albums with a nonzero ZTRASHEDSTATE are excluded; older libraries
			// are read without that filter, so trashed albums may appear there.
			if (this.clientVersion.Major >= 8)
			{
				return this.database.I<PhotoLibraryDatabase.AlbumRow>(SelectAlbumsAllSql);
			}

			return this.database.I<PhotoLibraryDatabase.AlbumRow>(SelectAlbumsAllFlatSql);
		}

		/// <summary>The get_assets.</summary>
		private IList<PhotoLibraryDatabase.AssetRow> QueryAssets(VHB album)
		{
			// Category All reads assets whose ZSAVEDASSETTYPE is Library, and None reads those of
			// type Item, both ordered by primary key. Every other category is treated as a stored
			// album whose members are read through the join table, keyed by album.JU.
			switch (album.Category)
			{
				case HNP.All:
					{
						return this.database.I<PhotoLibraryDatabase.AssetRow>(@"select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC", new SQLiteParameter("@savedassettype", (int)PhotoLibraryDatabase.SavedAssetType.Library));
					}

				case HNP.None:
					{
						return this.database.I<PhotoLibraryDatabase.AssetRow>(@"select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC", new SQLiteParameter("@savedassettype", (object)(int)PhotoLibraryDatabase.SavedAssetType.Item));
					}

				default:
					{
						return this.QueryAssetsInAlbum(album.JU);
					}
			}
		}

		/// <summary>The get_assets.</summary>
		private IList<PhotoLibraryDatabase.AssetRow> QueryAssetsInAlbum(int albumId)
		{
			// The entity ids must be cached before the SQL is formatted, because they name the
			// join table and its columns.
			this.CacheEntityIds();

			// With album entity 5 and asset entity 3, for example, the join reads table Z_5ASSETS,
			// matches Z_3ASSETS to asset.Z_PK and filters Z_5ALBUMS by @id. Only the two integer
			// ids are formatted into the text; the album id stays a bound parameter.
			return this.database.I<PhotoLibraryDatabase.AssetRow>(
				string.Format(
					@"select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ",
					this.albumEntityId,
					this.assetEntityId),
					new SQLiteParameter("@id", albumId));
		}

		/// <summary>The get_assets.</summary>
		private IList<PhotoLibraryDatabase.AssetRow> QueryAssets(UTB collection)
		{
			// Collections share the album-membership query, keyed by collection.JU.
			return this.QueryAssetsInAlbum(collection.JU);
		}

		/// <summary>The get_entities.</summary>
		private List<PhotoLibraryDatabase.EntityInfo> QueryEntities()
		{
			// The column aliases id, name, max and super are spelled as EntityInfo's field names.
			return this.database.I<PhotoLibraryDatabase.EntityInfo>("select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY");
		}

		/// <summary>Converts a stored uid value to a <see cref="Guid"/>.</summary>
		private static Guid ToGuid(object value)
		{
			// A byte array goes through CYN.I, and a string is parsed by the Guid constructor,
			// which throws FormatException on malformed text. A boxed Guid is returned as is.
			// Null, DBNull or any other type yields Guid.Empty.
			if (value as byte[] != null)
			{
				return CYN.I(value as byte[]);
			}
			else if (value as string != null)
			{
				return new Guid(value as string);
			}
			else if (value is Guid)
			{
				return (Guid)value;
			}

			return Guid.Empty;
		}

		#endregion

		#region Nested Types

		/// <summary>The entity table.</summary>
		private class EntityInfo
		{
			#region Fields

			/// <summary>The entity id.</summary>
			public int id;

			/// <summary>The table name.</summary>
			public string name;

			/// <summary>The super entity id.</summary>
			public int super;

			/// <summary>The max entity id.</summary>
			public int max;
			#endregion
		}

		/// <summary>The album info.</summary>
		private class AlbumRow
		{
			#region Fields

			/// <summary>The album id.</summary>
			public int id;

			/// <summary>The album uid.</summary>
			public object uid;

			/// <summary>The album kind.</summary>
			public PhotoLibraryDatabase.AlbumKind kind;

			/// <summary>The album title.</summary>
			public string title;

			/// <summary>The photo count in album.</summary>
			public int photocount;

			/// <summary>The key photo id.</summary>
			public int keyphoto;

			/// <summary>The key photo uid.</summary>
			public object keyphotouid;
			#endregion

			#region Methods

			/// <summary>
			/// Copies id, uid, title and key photo uid first; the kind switch then overrides
			/// category and kp, and for some kinds the title or id as well.
			/// </summary>
			public void CopyTo(VHB.BHB album)
			{
				album.I = this.id;
				album.km = PhotoLibraryDatabase.ToGuid(this.uid);
				album.kn = this.title;
				album.Z = PhotoLibraryDatabase.ToGuid(this.keyphotouid);

				switch (this.kind)
				{
					// Moment and Favorites rows lose their stored title to a localized default.
					case PhotoLibraryDatabase.AlbumKind.Moment:
						album.ko = HNP.Live;
						album.kp = RHB.I;
						album.kn = RCR.I("VISIBLEALBUM_TEMP_MOMENT_ALBUM_TITLE", "Moment");
						break;
					case PhotoLibraryDatabase.AlbumKind.Favorites:
						album.ko = HNP.Favorites;
						album.kp = RHB.I;
						album.kn = RCR.I("VISIBLEALBUM_TEMP_FAVORITES_ALBUM_TITLE", "Favorites");
						break;
					case PhotoLibraryDatabase.AlbumKind.Shared:
						album.ko = HNP.Shared;
						album.kp = RHB.I;
						break;
					// Timeline rows get id 0 instead of their Z_PK, plus category All. QueryAssets
					// reads that category by saved type, not through the membership table.
					case PhotoLibraryDatabase.AlbumKind.Timeline:
						album.I = 0;
						album.ko = HNP.All;
						album.kp = RHB.I;
						break;
					// Every other kind falls here, Album, SmartAlbum, Collection and Year
					// included.
					default:
						album.kp = RHB.Z;
						album.ko = HNP.None;
						break;
				}
			}

			/// <summary>
			/// Gives the collection view of the same row. Collection, Year, SmartAlbum and Album
			/// kinds get category All, their matching TJP type and kd RHB.Z. Any other kind gets kd
			/// RHB.I, category None and type Album, and GetCollections then drops it.
			/// </summary>
			public void CopyTo(UTB.CTB collection)
			{
				collection.I = this.id;
				collection.ka = PhotoLibraryDatabase.ToGuid(this.uid);
				collection.kb = this.title;
				collection.DL = PhotoLibraryDatabase.ToGuid(this.keyphotouid);

				switch (this.kind)
				{
					case PhotoLibraryDatabase.AlbumKind.Collection:
						collection.ke = HNP.All;
						collection.kc = TJP.Collection;
						collection.kd = RHB.Z;
						break;
					case PhotoLibraryDatabase.AlbumKind.Year:
						collection.ke = HNP.All;
						collection.kc = TJP.Year;
						collection.kd = RHB.Z;
						break;
					case PhotoLibraryDatabase.AlbumKind.SmartAlbum:
						collection.ke = HNP.All;
						collection.kc = TJP.SmartAlbum;
						collection.kd = RHB.Z;
						break;
					case PhotoLibraryDatabase.AlbumKind.Album:
						collection.ke = HNP.All;
						collection.kc = TJP.Album;
						collection.kd = RHB.Z;
						break;
					default:
						collection.kd = RHB.I;
						collection.ke = HNP.None;
						collection.kc = TJP.Album;
						break;
				}
			}
			#endregion
		}

		/// <summary>The assets info.</summary>
		private class AssetRow
		{
			#region Fields

			/// <summary>The asset id.</summary>
			public int id;

			/// <summary>The asset uid.</summary>
			public object uid;

			/// <summary>The asset title.</summary>
			public string title;

			/// <summary>The file name.</summary>
			public string filename;

			/// <summary>The directory.</summary>
			public string directory;

			/// <summary>The file size.</summary>
			public long filesize;

			/// <summary>The asset kind.</summary>
			public PhotoLibraryDatabase.AssetKind kind;

			/// <summary>The creation time.</summary>
			public double createdtime;

			/// <summary>The modification time.</summary>
			public double modifiedtime;

			/// <summary>The saved asset type.</summary>
			public PhotoLibraryDatabase.SavedAssetType assetype;

			/// <summary>The high resolution thumbnail index.</summary>
			public int thumbnailIndex;

			public byte[] locationdata;
			public int width;
			public int height;
			public int complete;
			public double duration;

			#endregion

			#region Methods

			/// <summary>
			/// Copies one joined asset row into AssetData, deriving title, path, extension, times,
			/// size, dimensions, location and media type, and marks the data as coming from the
			/// device.
			/// </summary>
			public void CopyTo(PhotoAsset.AssetData asset)
			{
				asset.Id = this.id;
				asset.Uid = PhotoLibraryDatabase.ToGuid(this.uid);
				((HYB)asset).I = this.title;
				((ZYB)asset).I = this.filename;
				// When the title is empty, the file name without its extension is used. For
				// example, IMG_0001.JPG gives the title IMG_0001, and the extension stored below
				// becomes JPG.
				if (string.IsNullOrEmpty(((HYB)asset).I))
				{
					((HYB)asset).I = Path.GetFileNameWithoutExtension(this.filename);
				}

				((ZYB)asset).DL = KEN.DL(this.directory, this.filename);
				((ZYB)asset).Z = Path.GetExtension(this.filename).TrimStart('.');

				// Both times were already rounded by ROUND in the query before being passed to
				// GYN.WL.
				asset.pp = GYN.WL(this.createdtime);
				((HYB)asset).Z = GYN.WL(this.modifiedtime);
				asset.po = this.filesize;
				asset.ThumbnailIndex = this.thumbnailIndex;
				asset.Dimensions = new Size(this.width, this.height);
				asset.Duration = this.duration;
				// Location is read only from exactly 16 bytes, as two doubles at offsets 0 and 8
				// in the machine's byte order. A null array or any other length stores positive
				// infinity in both, the same value AssetData's constructor sets.
				if (this.locationdata != null && this.locationdata.Length == 16)
				{
					asset.Latitude = BitConverter.ToDouble(this.locationdata, 0);
					asset.Longitude = BitConverter.ToDouble(this.locationdata, 8);
				}
				else
				{
					asset.Latitude = double.PositiveInfinity;
					asset.Longitude = double.PositiveInfinity;
				}

				// Kinds other than Photo and Video leave pn unchanged.
				switch (this.kind)
				{
					case PhotoLibraryDatabase.AssetKind.Photo:
						asset.pn = ZALRELIN.Device.MediaType.Photo;
						break;
					case PhotoLibraryDatabase.AssetKind.Video:
						asset.pn = ZALRELIN.Device.MediaType.Video;
						break;
				}

				// Rows read from this database are tagged QNP.Device, whereas PhotoAsset.Load from
				// a file record tags QNP.Local.
				asset.pq = QNP.Device;
			}

			public void CopyTo(WHB.LHB entry)
			{
				entry.I = Guid.NewGuid();
				entry.Z = PhotoLibraryDatabase.ToGuid(this.uid);

				// Library and any unlisted saved type map to All, Sequence to Live, Sketch to
				// Favorites and Fixed to Shared.
				switch (this.assetype)
				{
					case PhotoLibraryDatabase.SavedAssetType.Library:
						entry.kj = HNP.All;
						break;
					case PhotoLibraryDatabase.SavedAssetType.Sequence:
						entry.kj = HNP.Live;
						break;
					case PhotoLibraryDatabase.SavedAssetType.Sketch:
						entry.kj = HNP.Favorites;
						break;
					case PhotoLibraryDatabase.SavedAssetType.Fixed:
						entry.kj = HNP.Shared;
						break;
					default:
						entry.kj = HNP.All;
						break;
				}
			}
			#endregion
		}

		/// <summary>The savedassettype.</summary>
		private enum SavedAssetType
		{
			/// <summary>
			/// Item and Library are the two saved types QueryAssets filters on, for categories None
			/// and All respectively.
			/// </summary>
			Item = 0,

			Sketch = 2,

			Sequence = 3,

			Fixed = 4,

			Library = 0x100,
		}

		/// <summary>The album kind.</summary>
		private enum AlbumKind
		{
			/// <summary>
			/// Compared with the ZKIND value of album rows; None and Unspecified reach the default
			/// branch of both AlbumRow.CopyTo methods.
			/// </summary>
			None = -1,
			Unspecified = 0,
			Album = 2,
			SmartAlbum = 15,
			Moment = 0x3E8,
			Collection = 0x60E,
			Year = 0x60F,
			Favorites = 0x5DC,
			Shared = 0x5E1,
			Timeline = 0x610,
		}

		/// <summary>The asset kind.</summary>
		private enum AssetKind
		{
			/// <summary>
			/// Compared with the ZKIND value of asset rows; only these two values set a media type
			/// in AssetRow.CopyTo.
			/// </summary>
			Video = 0,
			Photo = 1,
		}
		#endregion
	}
}
