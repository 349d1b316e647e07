namespace WUL.Localization
{
    /// <summary>
    /// Only named by a using alias (src/Base/iCloudDevice/LoginTask.cs).
    /// </summary>
    public static class LocalizedWords
    {
    }
}
