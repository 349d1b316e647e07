/*
 * Owns the app-document list for an iCloudDevice and supplies the extension list that
 * AppDocLoadTask passes to the manifest search as its filter.
 */
using ZALRELIN.Conversion;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocumentManager : IAppDocumentManager
    {
        iCloudDevice device;
        AppDocumentList documents;

        /// <summary>
        /// Extensions in lower case without dots, passed as-is to both manifest search rules.
        /// </summary>
        string[] supportFileExtensions = new string[] { "txt", "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "vsd", "vsdx", "numbers", "pages", "key", "zip", "heic", "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff", "mov", "mp4", "m4v", "3gp", "heic", "heif", "cr2", "nef", "arw" };

        public AppDocumentManager(iCloudDevice device)
        {
            this.device = device;
            documents = new AppDocumentList(this);
        }

        public iCloudDevice Device
        {
            get { return device; }
        }

        IAppDocumentList IAppDocumentManager.Apps
        {
            get { return documents; }
        }

        public AppDocumentList Apps
        {
            get { return documents; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            // Reports readable, importable and exportable; EncodeParams is null.
            get { return MediaCapacitability.Readable | MediaCapacitability.Importable | MediaCapacitability.Exportable; }
        }
    }
}
