using System;

namespace ZALRELIN.Serialization
{
    public abstract class IdentifiableBase
    {
    }

    public interface ISerializableXml
    {
    }

    public abstract class SerializingBase<T> where T : class, ICloneable, new()
    {
    }
}

namespace ZALRELIN.Utility
{
}

namespace ZALRELIN.IO
{
}

namespace DORLAVIO
{
}

namespace ZALRELIN.Media
{
}
