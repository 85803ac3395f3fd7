using System.Globalization;
using System.Resources;

namespace CrashReporter.Common;

/// <summary>
/// The crash reporter's texts and image in one culture, from the resources of this assembly named at
/// construction; a culture without resources of its own falls back to the neutral ones.
/// </summary>
public class CrashReporterResourceManager
{
    public CrashReporterResourceManager(CultureInfo culture, string resourceName)
    {
        this.culture = culture;
        resourceManager = new(resourceName, typeof(CrashReporterResourceManager).Assembly);
    }

    /// <summary>
    /// The named resource: a string, or an image as the bytes of its file; null when there is none.
    /// </summary>
    public object? GetLocalisedObject(string name)
    {
        return resourceManager.GetObject(name, culture);
    }

    private readonly CultureInfo culture;

    private readonly ResourceManager resourceManager;
}
