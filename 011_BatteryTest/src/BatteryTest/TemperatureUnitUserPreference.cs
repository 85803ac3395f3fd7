/*
 * Reports whether the shared common options choose Fahrenheit for temperature. It resolves
 * ICommonOptions from SimpleIoC and checks whether the "unit.temperature" option value is a
 * TemperatureF; a missing options object or key gives false.
 */
using MelnoZa.Common.Interfaces;
using Velbebex;
using BrivaVik.Units;
using System;
using System.Linq;

namespace BatteryTest
{
    public static class TemperatureUnitUserPreference
    {
        public static bool GetFahrenheitSelectedAsPreferredUnitInPreferences()
        {
            bool returnMe = false;

            ICommonOptions commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (commonOptions != null)
            {
                if (commonOptions.Contains(@"unit.temperature"))
                {
                    returnMe = (commonOptions.Option(@"unit.temperature").Value is TemperatureF);
                }
            }

                return returnMe;
        }
    }
}
