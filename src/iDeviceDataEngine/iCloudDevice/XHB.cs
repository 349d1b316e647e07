namespace A
{
	using ZALRELIN.Device;

	internal class PhotoAssetItem : PhotoAsset
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="PhotoAssetItem"/> class.</summary>
		/// <param name="album">The owning album.</param>
		/// <param name="data">The asset data.</param>
		public PhotoAssetItem(VHB album, PhotoAsset.AssetData data)
			: base(album, data)
		{
		}

		#endregion
	}
}
