namespace Velbebex.Common.ApplicationResources
{
    public interface IAppResourceManager
    {
        /// <summary>The string <paramref name="key"/> of the bundle named <paramref name="bundle"/>; null when missing.</summary>
        string GetString(string bundle, string key, bool logMessages = true);
    }
}
