namespace MelnoZa.Common.Security
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Xml;

	using Velbebex.Common;

	public class PlugInLicenseExpressionDictionary : Dictionary<string, string>
	{
	}

	/// <summary>
	/// Feature values merged from three sources in order: the embedded default XML, then the OEM
	/// XML, then app settings. Later sources overwrite earlier ones with the same name, so app
	/// settings win. Names are matched case-sensitively.
	/// </summary>
	public class FeaturesLookup
	{
		private const string FeaturesLookupResourceName = "MelnoZa.Security.default.FeaturesX";
		private const string VELBEBEX_MELNOZA_BASE_NAME = "VelbebexDiag";
		private static readonly char[] SplitChars = new char[] { ',' };

		/// <summary>
		/// These app setting keys are never copied into the feature set.
		/// </summary>
		private readonly List<string> _removeList
			= new List<string>(new string[] { "AllowedDevices", "ApplicationName", "OemType" });

		private readonly Dictionary<string, string> _features;
		private readonly PlugInLicenseExpressionDictionary _expressions;

		private FeaturesLookup(Stream velbebexFeaturesResourceStream, Stream oemFeaturesResourceStream)
		{
			this._features = new Dictionary<string, string>();
			this._expressions = new PlugInLicenseExpressionDictionary();

			// Order matters: each load overwrites keys from the one before, so reordering changes
			// which source wins.
			LoadVelbebexDefaultFeatureset(velbebexFeaturesResourceStream);
			LoadOemFeatureset(oemFeaturesResourceStream);

			LoadAppSettingsFeatures();
		}

		private static readonly object bootstrapLock = new object();
		private static FeaturesLookup bootstrapInstance;

		/// <summary>
		/// Creates a FeaturesLookup from the default embedded feature set and the OEM feature resource.
		/// </summary>
		/// <returns>Instance of FeaturesLookup, or null when there is no suitable entry assembly</returns>
		public static FeaturesLookup GetInstance()
		{
			return GetInstance(FeaturesLookupResourceName, VELBEBEX_MELNOZA_BASE_NAME);
		}

		public static FeaturesLookup GetInstanceForUnitTesting(Stream velbebexFeaturesResourceStream, Stream oemFeaturesResourceStream)
		{
			return new FeaturesLookup(velbebexFeaturesResourceStream, oemFeaturesResourceStream);
		}

		public static string[] GetFeatureList(string name, Boolean caseSensitive)
		{
			string[] result = Array.Empty<string>();
			// GetInstance builds a new lookup on every call and rereads every source.
			var featureDescription = FeaturesLookup.GetInstance().GetFeature(name, string.Empty);

			if (!string.IsNullOrEmpty(featureDescription))
			{
				// For "a, B,,b" this gives {"a","B","b"} when case-sensitive, else {"A","B"};
				// empty entries are dropped and whitespace is trimmed.
				result = featureDescription.Split(SplitChars, StringSplitOptions.RemoveEmptyEntries)
					.Select(x => x.Trim())
					.Select(str => (caseSensitive == true ? str : str.ToUpperInvariant()))
					.Distinct()
					.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Return a feature based on the singelton of FeaturesLookup.
		/// This method is meant to be out paramter of FeaturesLookup.GetInstance
		/// </summary>
		/// <param name="name">string name of Feature to be returned</param>
		/// <param name="defaultValue">default value if feature doesn't exist</param>
		/// <returns>feature if exists, otherwise returns default value</returns>
		public static string GetFeatureUsingDefaultInstance(string name, string defaultValue)
		{
			// The lock makes concurrent first calls build the cached instance once. A null result
			// is not cached, so it is retried on the next call.
			lock (bootstrapLock)
			{
				if (bootstrapInstance == null)
				{
					bootstrapInstance = FeaturesLookup.GetInstance();
				}

				if (bootstrapInstance == null)
				{
					return defaultValue;
				}

				return bootstrapInstance.GetFeature(name, defaultValue);
			}
		}

		private static FeaturesLookup GetInstance(string fileResourceName, string oemBaseResourceName)
		{
			FeaturesLookup result = null;
			Assembly assembly = Assembly.GetEntryAssembly();

			// No lookup is built without an entry assembly or under a test host; callers get null
			// there.
			if (assembly != null && !assembly.FullName.Contains("testhost"))
			{
				using (Stream velbebexStream = assembly.GetManifestResourceStream(fileResourceName))
				using (Stream oemStream = AppResources.GetResourceStream(oemBaseResourceName, true))
				{
					result = new FeaturesLookup(velbebexStream, oemStream);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the feature that matches the specified feature name.
		/// </summary>
		/// <param name="name">Name of the feature to be returned.</param>
		/// <returns>Feature or null if the feature does not exist.</returns>
		public string GetFeature(string name)
		{
			string result;

			if (this._features.TryGetValue(name, out result))
			{
				return result;
			}

			return null;
		}

		/// <summary>
		/// Get a feature value for the specified feature name. Returns defaultValue if the
		/// identified feature doesn't exist.
		/// </summary>
		/// <param name="name">name of the feature</param>
		/// <param name="defaultValue">default value of the feature</param>
		/// <returns>the value of the named feature, or the default value if the value
		/// is null (doesn't exist).</returns>
		public string GetFeature(string name, string defaultValue)
		{
			string result = this.GetFeature(name);
			// An empty stored value counts as missing and yields defaultValue.
			if (string.IsNullOrEmpty(result))
			{
				return defaultValue;
			}

			return result;
		}

		public bool GetFeatureBool(string name, bool defaultValue)
		{
			string value = GetFeature(name);
			bool result = defaultValue;
			if (!String.IsNullOrEmpty(value))
			{
				// Boolean.Parse accepts only "true" or "false" in any case, with surrounding
				// whitespace allowed; anything else throws FormatException.
				result = Boolean.Parse(value);
			}

			return result;
		}

		public Int32 GetFeatureInt(string name, Int32 defaultValue)
		{
			string value = GetFeature(name);
			Int32 result = defaultValue;
			if (!string.IsNullOrEmpty(value))
			{
				// Non-numeric text throws FormatException and values outside Int32 throw
				// OverflowException; neither is caught here.
				result = Convert.ToInt32(value);
			}

			return result;
		}

		public double GetFeatureDouble(string name, double defaultValue)
		{
			string value = GetFeature(name);
			double result = defaultValue;
			if (!string.IsNullOrEmpty(value))
			{
				result = Convert.ToDouble(value);
			}

			return result;
		}

		/// <summary>
		/// Returns an OEM license expression for the named plug-in.
		/// </summary>
		/// <param name="plugInName">Name of the plug-in.</param>
		/// <returns>The associated OEM license expression or null if the plug-in was
		/// not found.</returns>
		public string GetPlugInLicenseExpression(string plugInName)
		{
			string result;
			// Plug-in names are stored lower-cased, so this lookup ignores case, unlike the
			// feature lookup.
			if (this._expressions.TryGetValue(plugInName.ToLowerInvariant(), out result))
			{
				return result;
			}

			return null;
		}

		/// <summary>
		/// Attempt to get an attribute of the given name off a node. Note that
		/// this method can take a null node. In this case it will simply return null.
		/// Normally this would cause an error, but for some of the enumerator methods
		/// it is useful to be able to get an attribute off a node that doesn't exist.
		/// </summary>
		/// <param name="node">Xml node to query.</param>
		/// <param name="attributeName">Name of the attribute to retrieve.</param>
		/// <returns>The value of the attribute -or- null.</returns>
		private static string GetAttribute(XmlNode node, string attributeName)
		{
			return node == null ? null : node.Attributes[attributeName]?.Value;
		}

		private void LoadAppSettingsFeatures()
		{
			NameValueCollection col = System.Configuration.ConfigurationManager.AppSettings;

			for (int idx = 0; idx < col.Count; idx++)
			{
				string name = col.GetKey(idx);
				if (!this._removeList.Contains(name))
				{
					// Set with the indexer, so app settings replace XML values instead of throwing
					// on a duplicate key.
					this._features[name] = col[idx];
				}
			}
		}

		private void LoadVelbebexDefaultFeatureset(Stream stream)
		{
			LoadFeaturesData(stream);
		}

		private void LoadOemFeatureset(Stream stream)
		{
			try
			{
				if (stream == null)
				{
					return;
				}
				LoadFeaturesData(stream);
			}
			catch (ArgumentException)
			{
				// An invalid OEM feature file is ignored; the default feature set still applies.
			}
		}

		private void LoadFeaturesData(Stream stream)
		{
			// The stream must be seekable, because it is rewound before parsing.
			stream.Seek(0, SeekOrigin.Begin);

			XmlDocument doc = new XmlDocument();
			// With no resolver, external entities and DTDs in the feature file are not fetched.
			doc.XmlResolver = null;
			doc.Load(stream);

			BeginEnumerateFeatures(doc);
		}

		private void LoadFeature(XmlNode node, string pluginName)
		{
			string featureName = FeaturesLookup.GetAttribute(node, "name");
			if (featureName != null)
			{
				string feature = node.InnerText;
				if (pluginName != null)
				{
					// Plug-in features are keyed as "<plugin> plug-in\<feature>", e.g. "Scope
					// plug-in\Channels".
					featureName = pluginName + " plug-in\\" + featureName;
				}

				this._features[featureName] = feature;
			}
		}

		private void LoadLicenseExpressionForPlugInNode(XmlNode node, string pluginName)
		{
			string attributeValue = node.InnerText;
			// Add throws ArgumentException on a second islicensed entry for the same plug-in name,
			// ignoring case.
			this._expressions.Add(pluginName.ToLowerInvariant(), attributeValue);
		}

		private void BeginEnumeratePlugInFeatures(XmlNode node)
		{
			string pluginName = FeaturesLookup.GetAttribute(node, "name");
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "feature")
				{
					LoadFeature(child, pluginName);
				}

				if (child.Name == "islicensed")
				{
					LoadLicenseExpressionForPlugInNode(child, pluginName);
				}
			}
		}

		private void BeginEnumerateFeatures(XmlDocument doc)
		{
			// Only a root element named "featurelist" is read; any other root loads nothing.
			XmlNode node = doc.SelectSingleNode("featurelist");
			if (node == null)
			{
				return;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "feature")
				{
					LoadFeature(child, null);
				}
				else if (child.Name == "plugin")
				{
					BeginEnumeratePlugInFeatures(child);
				}
			}
		}
	}
}
