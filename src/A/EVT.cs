/*
 * Wraps one record for an item tied to a device and links it to the device's current container
 * when there is one. Each constructor keeps the device and, if device.CT.JU is non-null, copies
 * that container's Id, IB and GP into containerId, MV and JV. Most properties read and write
 * straight through to fields of the record held in QT. ZP and ContainerId are stored only on this
 * wrapper. TP resolves the record's member strings into objects through the device.
 */
using System.Collections.Generic;

namespace A
{
    internal class IMB : XKQ<LJB>, 
	FRP
	, IKQ
	, XJP
	, QRP
	, WRN
	{
        RRB device;
        int index;
        int containerId;
        /// <summary>
        /// If the device reports no container, containerId stays 0 and MV and JV keep whatever the
        /// record already held.
        /// </summary>
        internal IMB(RRB device)
        {
            this.device = device;
            RMB container = device.CT.JU;
            if (container != null)
            {
                containerId = container.Id;
                MV = container.IB;
                JV = container.GP;
            }
        }
        
        internal IMB(RRB device, string name)
            : this(device)
        {
            // The record name is written only after the chained constructor has run, so a name
            // given here is not overwritten by the container step.
            QT.name = name;
        }

        /// <summary>
        /// Adopts the caller's record as QT instead of building one, then applies the same
        /// container copy as the first constructor.
        /// </summary>
        internal IMB(RRB device, LJB record)
        {
            this.device = device;
            QT = record;
            RMB container = device.CT.JU;
            if (container != null)
            {
                containerId = container.Id;
                MV = container.IB;
                JV = container.GP;
            }
        }

        public  object RV()
        {
            // The copy is built through the name-taking constructor, so it gets the device's
            // current container id and not this item's ContainerId. The MV and JV that constructor
            // copies from the container are then overwritten below with this item's values.
            IMB item = new IMB(device, IB);
            item.NL = NL;
            item.ZP = index;
            item.MV = MV;
            item.JV = JV;
            return item;
        }

        public  XJN LL(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
        {
            return null;
        }

        public RRB Device
        {
            get
            {
                return device;
            }
        }

        public string Identifier
        {
            get { return ((DJB)QT).Z; }
        }

        public List<string> Members
        {
            get
            {
                return QT.members;
            }
        }

        /// <summary>
        /// Builds a new array on every read. Each member string is parsed as an integer id and
        /// looked up through device.EJ.UQ, so "7" becomes the object with id 7. A non-numeric
        /// member makes int.Parse throw, and a null member list gives an empty array.
        /// </summary>
        public RRP[] TP
        {
            get
            {
                List<RRP> list = new List<RRP>();
                if (Members != null)
                {
                    foreach (string str in Members)
                    {
                        list.Add((RRP)device.EJ.UQ(int.Parse(str)));
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Reads and writes go through a cast of the record to DJB, so a record of another type
        /// makes this throw an InvalidCastException.
        /// </summary>
        public int NL
        {
            get
            {
                return ((DJB)QT).I;
            }
            set
            {
                ((DJB)QT).I = value;
            }
        }

        public string IB
        {
            get
            {
                return QT.name;
            }
            set
            {
                QT.name = value;
            }
        }

        public string HP
        {
            get
            {
                return QT.I;
            }
            set
            {
                QT.I = value;
            }
        }

        public string MV
        {
            get
            {
                return QT.Z;
            }
            set
            {
                QT.Z = value;
            }
        }

        public string JV
        {
            get
            {
                return QT.cd;
            }
            set
            {
                QT.cd = value;
            }
        }

        /// <summary>
        /// The index is kept on the wrapper, not in the record, so only RV passes it on to a copy.
        /// </summary>
        public int ZP
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public int ContainerId
        {
            get
            {
                return containerId;
            }
            set
            {
                containerId = value;
            }
        }

    }
}
