using System;
using System.IO;

namespace ZALRELIN.Device.Base
{
    public interface IFileManager
    {
    }

    public interface IDeviceFileInfo
    {
    }

    public interface IDevicePath
    {
    }

    public delegate void SyncPageReadHandler(object sender, EventArgs e);

    public static class IFileProviderHelper
    {
        /// <summary>
        /// An unstarted task that copies the source to the destination in blocks of bufferSize bytes.
        /// </summary>
        public static IAsyncTask CopyToAsync(IFileProvider source, IFileConsumer dest, int bufferSize, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, delegate(AsyncTask task, object state)
            {
                using (Stream input = source.OpenRead(FileOptions.SequentialScan))
                using (Stream output = dest.Create(FileOptions.SequentialScan))
                {
                    byte[] buffer = new byte[bufferSize > 0 ? bufferSize : 0x10000];
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                    }
                }
                return true;
            }, null, completed, userState);
        }
    }
}
