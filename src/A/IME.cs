using System;
using System.Xml.Serialization;
namespace A
{
    abstract class IME<T> : GTB<T> where T : class, ICloneable, new()
    {
        public IME()
        {
        }

        public AGK AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
        {
            return new TTK(false, handler, state);
        }
    }
}
