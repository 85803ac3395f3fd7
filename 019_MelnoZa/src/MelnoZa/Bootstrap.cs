/*
 * Registers the application's services with two containers. SimpleIoC gets the options, maths,
 * filter, audio, view and resource services, and VelbebexIoC.Default gets the message box and
 * synchronizer. RegisterTypes is guarded by a lock and a flag, so only the first call registers
 * anything and later calls return at once.
 */
namespace MelnoZa
{
    using System;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Threading;

    using MelnoZa.Common.Audio;
    using MelnoZa.Common.Interfaces;

    using Velbebex;
    using Velbebex.Common;
    using Velbebex.Common.ApplicationResources;
    using Velbebex.Common.Controls;
    using Velbebex.Common.Controls.Dialogs;
    using NorleFen.Performance;
    using NorleFen.Resources;
    using NorleFen.UI;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Performance.IPP.Array;
    using Velbebex.Performance.IPP.Convert;
    using Velbebex.Performance.IPP.Filters;
    using Velbebex.Performance.IPP.Filters.States;
    using Velbebex.Performance.IPP.Levels;
    using Velbebex.Performance.IPP.Maths;

    public static class Bootstrap
    {
        private static readonly object Lock = new object();

        private static bool registered = false;
        public static void RegisterTypes()
        {
            lock (Lock)
            {
                // A caller that waits on the lock while another registers sees the flag set and
                // returns without registering a second time.
                if (registered)
                    return;

                registered = true;

                // common options
                SimpleIoC.RegisterSingleton<ICommonOptions, CommonOptions>();
                SimpleIoC.RegisterSingleton<IConvert, ConvertIPP>();
                SimpleIoC.RegisterSingleton<IMathsArray, MathsArrayIPP>();
                SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
                SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
                SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
                SimpleIoC.RegisterSingleton<IFilters, FiltersIPP>();
                SimpleIoC.RegisterSingleton<INAudioManager, NAudioManager>();
                SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
                SimpleIoC.RegisterSingleton<IWindows, WindowsIPP>();
                SimpleIoC.RegisterSingleton<IViewLocator, WinFormsViewLocator>();
                // Built by a factory that passes the assembly holding AboutForm, the assembly
                // holding AppResourceProvider, the "PDOem*.dll" file pattern, and the public key
                // of the first assembly.
                SimpleIoC.RegisterSingleton<IAppResourceManager>((container, overloads) =>
                    {
                        var assemblyResources = System.Reflection.Assembly.GetAssembly(typeof(AboutForm));
                        var appProviderAssembly = System.Reflection.Assembly.GetAssembly(typeof(AppResourceProvider));
                        
                        return new AppResourceManager(assemblyResources, appProviderAssembly, "PDOem*.dll",
                            assemblyResources.GetName().GetPublicKey());
                    });
                SimpleIoC.RegisterSingleton<IAppResourceProvider, AppResourceProvider>();

                // The FFT and FIR state types are registered as multi-instance rather than as
                // singletons, unlike the services above.
                SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
                SimpleIoC.RegisterMultiInstance<IFFT64State, FFT64State>();
                SimpleIoC.RegisterMultiInstance<IFIR6432State, FIR6432State>();
                SimpleIoC.RegisterMultiInstance<IFIR64State, FIR64State>();
                SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();

                VelbebexIoC.Default.Register<IMessageBoxService, MessageBoxService>();
                VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>().Factory(item =>
                {
                    // This is read when the factory runs, so it records the thread that resolves
                    // ISynchronizer, which is not necessarily the one that called RegisterTypes.
                    var mainThreadId = Environment.CurrentManagedThreadId;

                    // The exception callback returns true for every exception it is given.
                    return new Synchronizer(null, ThreadPoolScheduler.Instance,
                        exception => true,
                        mainThreadId);
                });
            }
        }
    }
}
