/*
 * Registers the resource manager and provider in SimpleIoC the way the application's start-up
 * does, resolves the provider, and reads strings from two bundles. The manager is given the test
 * assembly, the provider's assembly, a PDOem*.dll pattern for extra resource assemblies and the
 * test assembly's public key.
 */
using NorleFen.Resources;
using Velbebex;
using Velbebex.Common.ApplicationResources;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class AppResourceProviderTests
    {
        [Fact]
        public void BundleStringsAreReadThroughTheRegisteredManagerAsTheProgramRegistersThem()
        {
            // As MelnoZa's Bootstrap registers them.
            SimpleIoC.RegisterSingleton<IAppResourceManager>((container, overloads) =>
            {
                var application = typeof(AppResourceProviderTests).Assembly;
                return new AppResourceManager(application, typeof(AppResourceProvider).Assembly, "PDOem*.dll", application.GetName().GetPublicKey());
            });
            SimpleIoC.RegisterSingleton<IAppResourceProvider, AppResourceProvider>();

            var provider = SimpleIoC.Current.Resolve<IAppResourceProvider>();

            // The Product string is a format template containing a {0} placeholder.
            Assert.Contains("{0}", provider.GetString(ResourceBundles.Product, "IntelligentProbeCalibrationError"));
            Assert.NotNull(provider.GetString(ResourceBundles.AppMessages, "ExceededPower"));
            // With false as the third argument, a missing name gives null.
            Assert.Null(provider.GetString(ResourceBundles.AppMessages, "NoSuchMessage", false));
        }
    }
}
