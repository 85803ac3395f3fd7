/*
 * Keeps user preferences as string pairs in a concurrent dictionary, loaded once per process from
 * an XML file in the local user-data folder. Defaults are filled in first, so keys absent from the
 * file keep them. LoadCommonOptions turns selected strings into typed values on the ICommonOptions
 * service resolved through SimpleIoC. Save does the reverse through StoreToStorage and then writes
 * every key as a child of the melnoza.preferences root. Keys ending in __dnsad record dialogs the
 * user chose not to see again.
 */
using Velbebex.Common;
using Velbebex.Common.Preferences;
using BrivaVik.Units;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Xml;
using System.Configuration;
using MelnoZa.Common.Interfaces;
using Velbebex;
using TorleLia.BrivaVik.Core.Units;

namespace MelnoZa.Common {
	public class Preferences {
		private readonly ConcurrentDictionary<string, string> values;
		private readonly string preferencesFileName;

		/// <summary>
		/// Nothing is read from disk until Instance is first accessed.
		/// </summary>
		private static readonly Lazy<Preferences> instance =
			new Lazy<Preferences>(() => Load(Path.Combine(ApplicationPaths.LocalUserData, "MelnoZa.Preferences")));

		private Preferences(ConcurrentDictionary<string, string> values, string fileName) {
			this.values = values;
			this.preferencesFileName = fileName;
		}

		public static Preferences Instance => instance.Value;

		/// <summary>
		/// Gets whether the user wants to see a warning when selecting a new test from the back menu, even if the currently selected test has been performed already
		/// </summary>
		public bool ShowWarningOnNewTestSelection {
			// Only an explicit "false" (trimmed, any case) turns the warning off; a missing key or
			// any other text means true, so ResetDoNotShowAgainDialogs turns it back on.
			get {
				return !(GetValue("user.showselectingnewtestwarning__dnsad") ?? string.Empty).Trim().Equals("false", StringComparison.InvariantCultureIgnoreCase);
			}

			set {
				this["user.showselectingnewtestwarning__dnsad"] = value ? "true" : "false";
			}
		}

		/// <summary>
		/// The language comes from the Language app setting when it is non-empty and supported,
		/// otherwise from the default culture. The measurement system is stored as the enum's name,
		/// which LoadCommonOptions parses back.
		/// </summary>
		private static ConcurrentDictionary<string, string> GetDefaultPreferences() {
			var defaults = new ConcurrentDictionary<string, string>();
			defaults.TryAdd("user.company", string.Empty);
			defaults.TryAdd("user.name", string.Empty);
			defaults.TryAdd("user.telephone", string.Empty);
			defaults.TryAdd("user.address", string.Empty);
			defaults.TryAdd("user.logotype", string.Empty);
			defaults.TryAdd("user.savedirectory", string.Empty);
			defaults.TryAdd("usid", "UA-00000000-0");
			defaults.TryAdd("user.batteryuploadapiurl", "https://uploads.example");

			var envLangauge = System.Configuration.ConfigurationManager.AppSettings["Language"];
			if (!string.IsNullOrEmpty(envLangauge) && LanguageAndCulture.LanguageSupported(envLangauge)) {
				defaults.TryAdd("user.language", envLangauge);
			} else {
				defaults.TryAdd("user.language", LanguageAndCulture.DefaultCulture.Name);
			}
			defaults.TryAdd("user.measurementsystem", MeasurementSystems.Default.ToString());
			return defaults;
		}

		/// <returns>null on error</returns>
		private static ConcurrentDictionary<string, string> LoadTryingKeepDefaults(string file) {
			// Starts from the defaults so file entries override them and absent keys keep them.
			var values = GetDefaultPreferences();

			try {
				XmlDocument doc = new XmlDocument();
				// No external resources such as DTDs are fetched while loading.
				doc.XmlResolver = null;
				doc.Load(file);
				// A wrong root element throws an XmlException, which the handler below turns into
				// null.
				if (doc.DocumentElement != null && doc.DocumentElement.Name == "melnoza.preferences") {
					foreach (XmlNode node in doc.DocumentElement.ChildNodes) {

						// Special case, if the language huin preferences is not currently supported, use the
						// default locale
						if(node.Name == "user.language" && !LanguageAndCulture.LanguageSupported(node.InnerText))
							continue;

						// A file value replaces the default; if an element name repeats, the last
						// occurrence wins.
						values.AddOrUpdate(node.Name, node.InnerText, (n, v) => node.InnerText);
					}
				} else
					throw new XmlException("Expected element: melnoza.preferences");
			} catch (XmlException) {
				// Malformed XML or a read failure yields null and Load falls back to defaults;
				// other exception types propagate.
				return null;
			} catch (IOException) {
				return null;
			}

			return values;
		}

		/// <summary>
		/// The file name is kept even when the file did not exist, so Save creates it at the same
		/// path.
		/// </summary>
		private static Preferences Load(string file) {
			ConcurrentDictionary<string, string> values;
			if (!File.Exists(file)) {
				values = GetDefaultPreferences();
			} else {
				values = LoadTryingKeepDefaults(file) ?? GetDefaultPreferences();
			}
			return new Preferences(values, file);
		}

		/// <summary>
		/// Needs ICommonOptions registered in SimpleIoC. A stored measurement system that is not an
		/// enum name makes Enum.Parse throw. Any road speed other than "mph", including the "km/h"
		/// Save writes, becomes Kph, and only "C" selects Celsius.
		/// </summary>
		public void LoadCommonOptions() {
			var dal = SimpleIoC.Current.Resolve<ICommonOptions>();

			this.StoreInOptions("program.executionid");
			dal.Option("program.measurementsystem").Value = Enum.Parse(typeof(MeasurementSystems), GetValue("user.measurementsystem"));
			dal.Option("unit.roadspeed").Value = GetValue("unit.roadspeed", "mph") == "mph" ? RoadSpeedUnits.Mph : RoadSpeedUnits.Kph;
			dal.Option("unit.temperature").Value = GetValue("unit.temperature", "C") == "C" ?
				(object)StaticUnits.Temperature : StaticUnits.TemperatureF;

			string pressureUnit = GetValue("unit.pressure", "pa");
			// Unknown pressure strings fall through to bar. (No option when the pressure units are
			// held in a resource this source does not include.)
			if (dal.Contains("unit.pressure"))
			dal.Option("unit.pressure").Value = pressureUnit == "pa" ? (object)StaticUnits.Pressure :
				pressureUnit == "psi" ? (object)StaticUnits.PressurePsi : StaticUnits.PressureBar;

			StoreInOptions("vehicle.year");
			StoreInOptions("vehicle.id");

			StoreBoolInOptions("vehicle.vehicleIdCameFromObd");

			StoreInOptions("test.notes");

			// The model is parsed only when a make was parsed, since Model.Parse takes the make.
			if (ContainsKey("vehicle.make")) {
				var make = VehicleLibrary.Make.Parse(GetValue("vehicle.make"));
				dal.Option("vehicle.make").Value = make;

				if (make != null && ContainsKey("vehicle.model")) {
					dal.Option("vehicle.model").Value = VehicleLibrary.Model.Parse(make, GetValue("vehicle.model"));
				}
			}
		}

		/// <summary>
		/// Store the preferences key to disk. This includes the preferences parameters such as last opened filename, temperature unit F/C, etc.
		/// </summary>
		public void Save() {
			// Copy from options into storage
			StoreToStorage();

			// With a null encoding the writer produces UTF-8 and overwrites the file. Each key
			// becomes an element name, so keys must be valid XML names to round-trip through Load.
			using (XmlTextWriter writer = new XmlTextWriter(preferencesFileName, null)) {
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("melnoza.preferences");

				foreach (var key in values.Keys) {
					writer.WriteStartElement(key);
					writer.WriteString(values[key]);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}


		/// <summary>
		/// Reading a missing key throws KeyNotFoundException, unlike GetValue; setting adds or
		/// replaces.
		/// </summary>
		public string this[string key] {
			get {
				return values[key];
			}
			set {
				SetValue(key, value);
			}
		}

		public void SetValue(string key, string value) {
			values.AddOrUpdate(key, value, (n, v) => value);
		}

		public bool ContainsKey(string key) {
			return values.ContainsKey(key);
		}

		/// <summary>
		/// Returns defaultValue only for absent keys; a stored empty string is returned as is.
		/// </summary>
		public string GetValue(string key, string defaultValue = null) {
			return !ContainsKey(key) ? defaultValue : values[key];
		}

		/// <summary>
		/// Absent keys leave the option's current value untouched; present ones are copied as raw
		/// strings.
		/// </summary>
		private void StoreInOptions(string key) {
			if (!ContainsKey(key))
				return;
			
			SimpleIoC.Current.Resolve<ICommonOptions>().Option(key).Value = GetValue(key);
		}

		/// <summary>
		/// An unregistered option or a null value stores an empty string, so the key is always
		/// present afterwards.
		/// </summary>
		private void StoreToStorage(string key) {
			var options = SimpleIoC.Current.Resolve<ICommonOptions>();
			
			if (options.Contains(key) && options.Option(key).Value != null) {
				SetValue(key, options.Option(key).Value.ToString());
			} else {
				SetValue(key, string.Empty);
			}
		}

		/// <summary>
		/// Only "true", trimmed and in any case, gives true. The bool's ToString output
		/// "True"/"False" from StoreBoolToStorage reads back correctly.
		/// </summary>
		private void StoreBoolInOptions(string key) {
			if (!ContainsKey(key)) return;
			SimpleIoC.Current.Resolve<ICommonOptions>().Option(key).Value = GetValue(key).Trim().Equals("true", StringComparison.InvariantCultureIgnoreCase);
		}

		private void StoreBoolToStorage(string key) {
			var options = SimpleIoC.Current.Resolve<ICommonOptions>();
			
			if (options.Contains(key) && options.Option(key).Value != null) {
				SetValue(key, options.Option(key).Value.ToString());
			} else {
				SetValue(key, string.Empty);
			}
		}

		/// <summary>
		/// Temperature is saved as "F" or "C", and road speed as "mph" or "km/h" from the unit's
		/// Base; the cast to Unit throws if the option holds another type. When no pressure option
		/// is registered, the stored pressure string is kept as it was.
		/// </summary>
		private void StoreToStorage() {
			StoreToStorage("program.executionid");

			StoreToStorage("vehicle.year");
			StoreToStorage("vehicle.id");

			StoreBoolToStorage("vehicle.vehicleIdCameFromObd");

			StoreToStorage("test.notes");
			StoreToStorage("vehicle.model");
			StoreToStorage("vehicle.make");

			// Temperature
			var options = SimpleIoC.Current.Resolve<ICommonOptions>();
			var unitTemp = options.Option("unit.temperature").Value is TemperatureF ? "F" : "C";
			var unitPressure = !options.Contains("unit.pressure") ? GetValue("unit.pressure", "pa") : (options.Option("unit.pressure").Value is PressurePsi) ? "psi" : ((options.Option("unit.pressure").Value is PressureBar) ? "bar" : "pa");
			var unitSpeed = ((Unit)options.Option("unit.roadspeed").Value).Base == RoadSpeedUnits.Mph ? "mph" : "km/h";

			SetValue("unit.temperature", unitTemp);
			SetValue("unit.pressure", unitPressure);
			SetValue("unit.roadspeed", unitSpeed);
		}

		/// <summary>
		/// Keys come from a separate list, so removals do not alter the collection being looped
		/// over.
		/// </summary>
		public void ResetDoNotShowAgainDialogs() {
			foreach (var keyToRevert in GetCurrentlyStoredDoNotShowThisAgainPreferenceKeys()) {
				string removedValue;
				values.TryRemove(keyToRevert, out removedValue);
			}
		}

		public IEnumerable<string> GetCurrentlyStoredDoNotShowThisAgainPreferenceKeys() {
			var presentKeys = new List<string>();
			// The snapshot is filtered on lower-cased keys, so the suffix matches in any case.
			var iDictionary = values.ToImmutableDictionary();
			foreach (var keyValuePair in iDictionary) {
				if (keyValuePair.Key.ToLowerInvariant().EndsWith("__dnsad")) {
					presentKeys.Add(keyValuePair.Key);
				}
			}
			return presentKeys;
		}
	}
}
