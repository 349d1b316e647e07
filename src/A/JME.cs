using System.Xml.Serialization;
using System.IO;
namespace A
{
    class JME : RAI, DBI
    {
        private KME owner;

        private object syncRoot = new object();

        public JME(KME owner)
        {
            this.owner = owner;
        }

        public AGK WJ(string path, UJL source, ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            return null;
        }

        public AGK IF(string path, YIL target, ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            return XRK.I(new OSK(path), target, 262144, handler, state);
        }

        public Stream EB(string path, ZIL mode, FileOptions options)
        {
            return new ZALRELIN.Device.FileMediaHelper(path).Open((ZALRELIN.Device.FileStreamAccess)mode, options);
        }
    }
}
