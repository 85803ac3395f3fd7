/*
 * Covers two containers: SimpleIoC, which is registered through static calls and resolved through
 * Current, and VelbebexIoC.Default with its fluent factory. The containers are shared, so each
 * test registers interfaces of its own.
 */
using Velbebex;
using Velbebex.MVVM.IoC;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class IoCTests
    {
        public interface IShared { }
        public interface IPerUse { }
        public interface IMadeByFactory { }
        public interface IViewService { }
        private class Shared : IShared { }
        private class PerUse : IPerUse { }
        private class MadeByFactory : IMadeByFactory { }
        private class ViewService : IViewService { }

        [Fact]
        public void SingletonsAreSharedAndMultiInstanceRegistrationsAreNew()
        {
            SimpleIoC.RegisterSingleton<IShared, Shared>();
            SimpleIoC.RegisterMultiInstance<IPerUse, PerUse>();
            int factoryCalls = 0;
            // The counter shows that the singleton factory runs once, even though the type is
            // resolved twice.
            SimpleIoC.RegisterSingleton<IMadeByFactory>((container, overloads) => { factoryCalls++; return new MadeByFactory(); });

            Assert.Same(SimpleIoC.Current.Resolve<IShared>(), SimpleIoC.Current.Resolve<IShared>());
            // A multi-instance registration builds a new object on every Resolve.
            Assert.NotSame(SimpleIoC.Current.Resolve<IPerUse>(), SimpleIoC.Current.Resolve<IPerUse>());
            Assert.Same(SimpleIoC.Current.Resolve<IMadeByFactory>(), SimpleIoC.Current.Resolve<IMadeByFactory>());
            Assert.Equal(1, factoryCalls);
        }

        [Fact]
        public void UnregisteredTypeCannotBeResolved()
        {
            // CanResolve reports false for a type never registered. Resolve throws
            // InvalidOperationException for it instead of constructing it.
            Assert.False(SimpleIoC.Current.CanResolve<IoCTests>());
            Assert.Throws<System.InvalidOperationException>(() => SimpleIoC.Current.Resolve<IoCTests>());
        }

        [Fact]
        public void VelbebexIoCFactoryRunsOnceForTheRegisteredType()
        {
            System.Type askedFor = null;
            // The factory is handed the requested type, which is the interface and not the
            // implementation. Both resolves share the one instance it returns.
            VelbebexIoC.Default.Register<IViewService, ViewService>().Factory(type => { askedFor = type; return new ViewService(); });

            Assert.Same(VelbebexIoC.Default.Resolve<IViewService>(), VelbebexIoC.Default.Resolve<IViewService>());
            Assert.Equal(typeof(IViewService), askedFor);
        }
    }
}
