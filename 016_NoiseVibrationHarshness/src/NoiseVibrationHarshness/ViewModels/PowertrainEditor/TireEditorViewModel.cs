/*
 * Shows one tire of the powertrain, front or rear as chosen at construction, and formats its
 * diameter for display. The view model follows the powertrain's TireChanged event. When the tire
 * is replaced and the correction factor lookup is off, the old tire's correction is carried over
 * to the new tire, which is then stored back on the powertrain.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using System;
using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor
{
	public partial class TireEditorViewModel : ObservableObject
	{
		private readonly TireCorrectionFactorsLookup tireCorrectionFactorsLookup;

		private readonly IPowertrain powertrain;

		private readonly bool isRearTire;

		[ObservableProperty]
		[NotifyPropertyChangedFor("DiameterText")]
		private Tire? tire;

		/// <summary>
		/// Indicates whether this model refers to the front tire (false) or rear tire (true).
		/// </summary>
		public bool IsRearTire => isRearTire;

		public string DiameterText => FormatDiameter(tire);

		internal TireEditorViewModel(IPowertrain powertrain, TireCorrectionFactorsLookup tireCorrectionFactorsLookup, bool isRearTire)
		{
			this.isRearTire = isRearTire;
			this.powertrain = powertrain;
			this.tireCorrectionFactorsLookup = tireCorrectionFactorsLookup;
			OnTireChanged(this, EventArgs.Empty);
			this.powertrain.TireChanged += new EventHandler(OnTireChanged);
		}
		private static string FormatDiameter(Tire tire)
		{
			if (tire == null)
			{
				return string.Empty;
			}
			double diameter = tire.Diameter;
			string unit = "in";
			if (SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>().MeasurementSystemValue ==
			    MelnoZa.Common.MeasurementSystems.Metric)
			{
				// The diameter is in inches; for example, 25 in becomes "63.50 cm".
				diameter *= 2.54;
				unit = "cm";
			}
			return string.Format("{0}: {1} {2}", Resources.Diameter, diameter.ToString("F2"), unit);
		}

		private void OnTireChanged(object? sender, EventArgs e)
		{
			Tire = (IsRearTire ? powertrain.RearTire : powertrain.FrontTire);
		}

		partial void OnTireChanged(Tire? oldValue, Tire newValue)
		{
			// With the lookup enabled, the new tire keeps its own correction and is not written
			// back.
			if (tireCorrectionFactorsLookup.IsEnabled)
			{
				return;
			}
			// Skipped when there was no previous tire, so the first load does not write to the
			// powertrain.
			if (oldValue != null && newValue != null)
			{
				newValue.TireCorrection = oldValue.TireCorrection;
				if (IsRearTire)
				{
					powertrain.RearTire = newValue;
				}
				else
				{
					powertrain.FrontTire = newValue;
				}
			}
		}
	}
}
