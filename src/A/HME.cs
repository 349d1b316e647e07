using System;
using System.Threading;
using System.Diagnostics;
using ZALRELIN.Device.iCloudBackup;
using System.Collections.Generic;
namespace A
{
    class HME :  DeviceInfoField, OWH, VGK
    {
        private KME owner;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VWH batteryStatus;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string twoLetterRegionName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ZGK syncState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int syncVersion;

        protected MTB cq = new MTB();

        private ZALRELIN.Device.SyncCompletedHandler syncCompleted;

        private EventHandler changed;

        public HME(KME owner, string osVersion)
        {
            this.owner = owner;
            Model = string.Empty;
            base.Manufacturer = DTE.I(8331);
            base.OSVersion = osVersion;
        }

        public void GU(SUD info)
        {
        }

        public VWH BatteryStatus
        {
            get
            {
                return this.batteryStatus;
            }
            private set
            {
                this.batteryStatus = value;
            }
        }

        public bool MFB
        {
            get
            {
                return true;
            }
        }

        public string TwoLetterRegionName
        {
            get
            {
                return this.twoLetterRegionName;
            }
            set
            {
                this.twoLetterRegionName = value;
            }
        }

        public RWH HU
        {
            get
            {
                return this.cq;
            }
        }

        public DateTime SB
        {
            get
            {
                return DateTime.Now;
            }
        }

        public AGK Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            var task = this.NHB(handler, state);
            var completed = task.IB();
            return task;
        }

        public ITK NHB(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            ITK task = new ITK(new USK(this.NHB), null, handler, state);
            return task;
        }

        private bool NHB(ITK task, object state)
        {
            this.NHB();
            this.XQ(task.VF(true));
            return true;
        }

        private void NHB()
        {
            var synced = this.SyncState == ZGK.Z;
            if (!synced)
            {
                DisplayName = DTE.I(970);
                KU = TUD.Z;
                base.Manufacturer = DTE.I(8331);
                this.cq.Add(DTE.I(8342), Id);
                this.cq.Add(DTE.I(8347), DisplayName);
                this.cq.Add(DTE.I(8370), CustomName);
                this.cq.Add(DTE.I(8391), base.Alias);
                this.cq.Add(DTE.I(8402), base.Manufacturer);
                this.cq.Add(DTE.I(8427), base.SerialNumber);
                this.cq.Add(DTE.I(8452), base.OSVersion);
                this.cq.Add(DTE.I(8471), IMEI);
            }
            this.SyncState = ZGK.Z;
        }

        private void XQ(ZALRELIN.Device.SyncCompletedEventArgs args)
        {
            var handler = this.syncCompleted;
            if (handler != null)
            {
                handler(this, args);
            }
        }



        private void MAB(EventArgs args)
        {
            var handler = this.changed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public ZGK SyncState
        {
            get
            {
                return this.syncState;
            }
            private set
            {
                this.syncState = value;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
            private set
            {
                this.syncVersion = value;
            }
        }

        public TUD KU
        {
            get
            {
                return TUD.OB;
            }
            set
            {
            }
        }

        public AHK CB
        {
            get
            {
                return AHK.Z;
            }
        }

        public event ZALRELIN.Device.SyncCompletedHandler LU
        {
            add
            {
                ZALRELIN.Device.SyncCompletedHandler current = this.syncCompleted;
                ZALRELIN.Device.SyncCompletedHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<ZALRELIN.Device.SyncCompletedHandler>(ref this.syncCompleted, (ZALRELIN.Device.SyncCompletedHandler)Delegate.Combine(previous, value), current);
                } while (current != previous);
            }
            remove
            {
                ZALRELIN.Device.SyncCompletedHandler current = this.syncCompleted;
                ZALRELIN.Device.SyncCompletedHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<ZALRELIN.Device.SyncCompletedHandler>(ref this.syncCompleted, (ZALRELIN.Device.SyncCompletedHandler)Delegate.Remove(previous, value), current);
                } while (current != previous);
            }
        }

        public event EventHandler MU
        {
            add
            {
                EventHandler current = this.changed;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, (EventHandler)Delegate.Combine(previous, value), current);
                } while (current != previous);
            }
            remove
            {
                EventHandler current = this.changed;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, (EventHandler)Delegate.Remove(previous, value), current);
                } while (current != previous);
            }
        }

        public event SWH NU
        {
            add
            {
            }
            remove
            {
            }
        }

        public Version IU
        {
            get
            {
                return new Version(OSVersionCode);
            }
            set
            {
                OSVersionCode = value.ToString(2);
            }
        }
    }
}
