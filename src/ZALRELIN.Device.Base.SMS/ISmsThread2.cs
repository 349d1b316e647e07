namespace ZALRELIN.Device.Base.SMS
{
    public interface ISmsThread2 : ISmsThread
    {
        string TwoLetterRegionName { get; set; }
        bool TelephonyCapability { get; }
    }
}
