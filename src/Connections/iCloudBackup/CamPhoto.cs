using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
	/// <summary>
	/// Represent a local photo.
	/// </summary>
	internal class CamPhoto : Photo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CamPhoto"/> class.
		/// </summary>
		/// <param name="photoInfo">The photo info.</param>
		public CamPhoto(PhotoFolder folder, IOSPhotoRecord photoInfo)
			: base(folder, photoInfo)
		{
			 
		}
	}
}
