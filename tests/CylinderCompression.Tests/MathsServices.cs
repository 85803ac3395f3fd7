using NorleFen.Performance;
using Velbebex;
using Velbebex.Performance.IPP;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Convert;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;

namespace CylinderCompression.Tests
{
	/// <summary> The maths registrations of 019 MelnoZa Bootstrap.RegisterTypes, made once. </summary>
	internal static class MathsServices
	{
		private static readonly object gate = new object();
		private static bool registered;

		public static void Register()
		{
			lock (gate)
			{
				if (registered) return;
				registered = true;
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
			}
		}
	}
}
