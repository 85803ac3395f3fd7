using Velbebex;
using Velbebex.Common.ApplicationResources;

namespace NorleFen.Resources
{
    /// <summary>
    /// Reads the resource bundles through the program's registered
    /// <see cref="IAppResourceManager"/> (OEM, then program, then this library's bundles).
    /// </summary>
    public class AppResourceProvider : IAppResourceProvider
    {
        public string GetString(ResourceBundles bundle, string key, bool logMessages = true)
        {
            return SimpleIoC.Current.Resolve<IAppResourceManager>().GetString(bundle.ToString(), key, logMessages);
        }
    }
}
