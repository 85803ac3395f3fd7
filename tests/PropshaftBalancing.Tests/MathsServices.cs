using Velbebex;
using NorleFen.Performance;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Convert;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;

namespace PropshaftBalancing.Tests
{
    /// <summary>
    /// Registers the maths services the DSP code resolves through SimpleIoC, as 019 MelnoZa's
    /// Bootstrap does at start-up, and the program's resource store.
    /// </summary>
    internal static class MathsServices
    {
        private static bool registered;

        public static void Register()
        {
            lock (typeof(MathsServices))
            {
                if (registered) return;
                SimpleIoC.RegisterSingleton<IConvert, ConvertIPP>();
                SimpleIoC.RegisterSingleton<IMathsArray, MathsArrayIPP>();
                SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
                SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
                SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
                SimpleIoC.RegisterSingleton<IFilters, FiltersIPP>();
                SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
                SimpleIoC.RegisterSingleton<IWindows, WindowsIPP>();
                SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
                SimpleIoC.RegisterMultiInstance<IFFT64State, FFT64State>();
                SimpleIoC.RegisterMultiInstance<IFIR6432State, FIR6432State>();
                SimpleIoC.RegisterMultiInstance<IFIR64State, FIR64State>();
                SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();
                // The program's own strings, as MelnoZa's start-up initialises them.
                Velbebex.Common.AppResources.Initialise("MelnoZa", null);
                registered = true;
            }
        }
    }
}
