/*
 * Plugin descriptor that reports the plugin's name, title, filename fragment and crash report
 * files. It creates the VibrationAnalyser plugin using the descriptor's startup parameters.
 */
using System;
using System.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Gui;
using Velbebex.Devices;

namespace NoiseVibrationHarshness
{
	#region Public Classes

	public class VibrationAnalyserDescriptor : MelnoZaPluginDescriptor
	{
        /// <summary>
        /// This identifier is fixed, so every instance returns the same value from Guid.
        /// </summary>
        private readonly Guid _guid = new Guid("DC87EA78-BD7A-4298-AEB0-57E5877A2C36");
        public VibrationAnalyserDescriptor() { }
		public override string Name
		{
			get { return "VibrationAnalysiser"; }
		}
		public override string FilenameFragment
		{
			get
			{
                // The TryParse result is ignored; if the feature text does not parse, productType
                // keeps the enum's default value and that value is compared.
                Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("OemType"), out OemType productType);
                // CAT products get an empty fragment, and every other type gets
                // "_VibrationAnalyser".
                return (productType == OemType.CAT) ? string.Empty : "_VibrationAnalyser";
			}
		}
        
        public override IEnumerable<string> CrashReportFiles
        {
            // As an iterator, this reads the settings path only when the sequence is enumerated,
            // and it yields exactly one entry.
            get
            {
                var result = Gui.NVHDatabase.UserPath.CustomSettingsFilename;
                yield return result;
            }
        }
        
        public Guid Guid
		{
			get{ return _guid; }
		}
		protected override string DefaultTitle
		{
			get
			{
				return Resources.VibrationAnalyserDescriptor_DefaultTitle_NVH;
			}
		}

		public override IMelnoZaPlugin CreatePlugIn()
		{
			return new VibrationAnalyser(this, StartupParameters);
		}

		/// <summary>
		/// Builds a new descriptor through the parameterless constructor.
		/// </summary>
		public override IMelnoZaPluginDescriptor Copy()
		{
			return new VibrationAnalyserDescriptor();
		}
	}
	#endregion // Public Classes
}
