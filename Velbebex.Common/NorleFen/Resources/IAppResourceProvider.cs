namespace NorleFen.Resources
{
    public interface IAppResourceProvider
    {
        /// <summary>The string <paramref name="key"/> from <paramref name="bundle"/>; null when missing.</summary>
        string GetString(ResourceBundles bundle, string key, bool logMessages = true);
    }
}
