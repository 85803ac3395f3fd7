/*
 * Keyed access to a set of options, with typed and untyped lookups, default fallbacks, a validity
 * flag and a reset to defaults.
 */
using System.Collections.Generic;
using MelnoZa.Common.Options;

namespace MelnoZa.Common.Interfaces
{
	public interface ICommonOptions
	{
        bool Valid { get; set; }

		int Count { get; }

		IEnumerable<string> Keys { get; }

        MeasurementSystems MeasurementSystemValue { get; }

		Option Option(string key);

		T GetOptionValueOrDefaultValue<T>(string key, T defaultValue);

		object GetOptionValueOrDefaultValue(string key, object defaultValue);

        void ResetAllOptionsToDefaultValues();

		/// <summary>
		/// This overload constrains T to Option or a subclass of it, so a caller can get a specific
		/// option kind.
		/// </summary>
		bool TryGetOption<T>(string key, out T option) where T : Option;

		bool TryGetOption(string key, out Option option);

		/// <summary>
		/// These two return the option's value, whereas TryGetOption returns the Option object
		/// itself.
		/// </summary>
		bool TryGetOptionValue<T>(string key, out T value);

		bool TryGetOptionValue(string key, out object value);

		bool Contains(string optionName);
    }
}
