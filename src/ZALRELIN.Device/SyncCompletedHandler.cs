using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Called once when a task or a load ends.
    /// </summary>
    public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);

    /// <summary>
    /// Called when one item of a save or load ends.
    /// </summary>
    public delegate void SyncItemCompletedHandler(object sender, SyncItemCompletedEventArgs e);

    /// <summary>
    /// The device whose data the managers offer.
    /// </summary>
    public interface IMobileDevice
    {
    }

    public class SyncCompletedEventArgs : EventArgs
    {
        private object userState;
        private ZALRELIN.Device.Base.SyncResult result;
        private int errorCode;
        private string errorText;

        public SyncCompletedEventArgs(object userState, ZALRELIN.Device.Base.SyncResult result, int errorCode, string errorText)
        {
            this.userState = userState;
            this.result = result;
            this.errorCode = errorCode;
            this.errorText = errorText;
        }

        public object UserState { get { return userState; } }
        public ZALRELIN.Device.Base.SyncResult Result { get { return result; } }
        public int ErrorCode { get { return errorCode; } }
        public string ErrorText { get { return errorText; } }
    }

    public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
    {
        private object item;
        private ZALRELIN.Device.Base.SyncItemAction action;

        public SyncItemCompletedEventArgs(object userState, object item, ZALRELIN.Device.Base.SyncResult result, int errorCode, string errorText, ZALRELIN.Device.Base.SyncItemAction action)
            : base(userState, result, errorCode, errorText)
        {
            this.item = item;
            this.action = action;
        }

        public object Item { get { return item; } }
        public ZALRELIN.Device.Base.SyncItemAction Action { get { return action; } }
    }
}
