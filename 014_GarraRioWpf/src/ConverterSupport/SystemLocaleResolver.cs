/*
 * Reports the current UI culture's name as the only locale, in a new array on each call.
 */
using System.Globalization;
using Velbebex.Common.Localisation;

namespace ConverterSupport {
	internal sealed class SystemLocaleResolver : ISystemLocaleResolver {
		public string[] Locales {
			get { return new string[] {CultureInfo.CurrentUICulture.ToString()}; }
		}
	}
}
