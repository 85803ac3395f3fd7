using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using NoiseVibrationHarshness.VehicleDetails;
using static MelnoZa.Common.XmlHelper;

namespace NoiseVibrationHarshness.Vibrations
{
	/// <summary>
	/// Owns the full list of vibration sources for one vehicle, computes nothing itself, and raises
	/// Changed when the powertrain or the loaded selection changes.
	/// </summary>
	public class VibrationController
	{

		#region Fields (7) 

		private const string VibrationCalculatorXmlNodeName = "VibrationCalculator";
		private const string VibrationTypeXmlElementName = "ID";
		/// <summary>
		/// Saved IDs put twice the order in the bits above this offset and the VibrationType in the
		/// low 16 bits; order 1.5 of type 3 gives (3 &lt;&lt; 16) | 3 = 196611.
		/// </summary>
		private const int IdOffset = 16;
		private const float DefaultMaximumFrequency = 2500.0f;
	    private const float DefaultRoadSpeed = 30;
	    private const int RpmRangeStep = 500;
	    private const int RoadSpeedRangeStep = 10;

	    private readonly List<Vibration> _vibrations;
	    private float _roadSpeedRangeUpperBound = DefaultRoadSpeed;
	    private float _rpmRange = DefaultMaximumFrequency;
	    private EventHandler _changed;
	    private bool _noVehicleSelected;
	    private IPowertrain _powertrain;
		private bool _onChangedEnabled;

	    #endregion Fields 

		#region Constructors (1) 

		public VibrationController()
		{
		    // Enabled before any source is built, so changes raised while constructing or loading
		    // are not suppressed by default.
		    OnChangedEnabled = true;

			var vibrations = new List<Vibration>();

			// Wheel orders 1 to 4, each as combined, front-only and rear-only sources.
			for(var i = 1; i < 5; i++)
			{
				vibrations.Add(new WheelVibration(i, this));
                vibrations.Add(new FrontWheelVibration(i, this));
                vibrations.Add(new RearWheelVibration(i, this));
			}

			for(var i = 1; i <= 8; i++)
                vibrations.Add(new EngineSpeedVibration(i, this));

            // Half orders are added separately because the loop above only produces whole orders;
            // half orders survive the ID encoding because it stores twice the order.
            vibrations.Add(new EngineSpeedVibration(0.5f, this));
            vibrations.Add(new EngineSpeedVibration(1.5f, this));
            vibrations.Add(new EngineSpeedVibration(2.5f, this));
            vibrations.Add(new EngineSpeedVibration(3.5f, this));

			for(var i = 1; i < 5; i++)
                vibrations.Add(new PropshaftVibration(i, this));

			vibrations.Add(new WaterPumpPulleyVibration(this));
			vibrations.Add(new AlternatorPulleyVibration(this));
			vibrations.Add(new PowerSteeringPulleyVibration(this));
			vibrations.Add(new AcPumpPulleyVibration(this));

			for (int i = 0; i < 3; i++)
				vibrations.Add(new CustomPulleyVibration(this, i));

			// Sorting uses the Vibration comparison, so list order (and therefore IndexPosition of
			// later custom entries) depends on that ordering, not on insertion order.
			vibrations.Sort();

			_vibrations = new List<Vibration>(vibrations);
		}

		#endregion Constructors 

		#region Events (1) 

		/// <summary>
		///     Transmission data has been changed.
		/// </summary>
		public event EventHandler Changed
		{
			add { _changed += value; }
			remove { _changed -= value; }
		}

	    #endregion Events 

		#region Properties (4) 

		/// <summary>
		/// Whether the vibration calculators are valid.
		/// </summary>
		public bool NoVehicleSelected
		{
			get { return _noVehicleSelected; }
			set { _noVehicleSelected = value; }
		}

		public IPowertrain Powertrain { get => _powertrain; set { _powertrain = value; OnChanged(); } }

		public float RpmRange
		{
            get => _rpmRange;
            set
			{
				// The range only grows, and only below 20000; it is rounded up to the next
				// multiple of 500, so 2730 becomes 3000. RpmRangeReset is the only way to shrink
				// it.
				if(value > _rpmRange && value < 20000)
					_rpmRange = (float)(RpmRangeStep * Math.Ceiling(value / RpmRangeStep));
			}
		}

		public float RoadSpeedRangeUpperBound
		{
            get => _roadSpeedRangeUpperBound;

			set
			{
				if (value > _roadSpeedRangeUpperBound)
				{
					// Grows only, rounded up to a multiple of 10 and capped at 255; 37 becomes 40,
					// and 300 becomes 255.
					var newValue = value < 255 ? RoadSpeedRangeStep * Math.Ceiling(value / RoadSpeedRangeStep) : 255;
					_roadSpeedRangeUpperBound = (float)newValue;
				}
			}
		}

		public bool FrontAndRearWheelsHaveSameCircumference
		{
			get
			{
				// Both tires must be assigned, and circumferences within 0.001 count as equal to
				// absorb floating-point noise.
				return (Global.Assigned(Powertrain.FrontTire, Powertrain.RearTire)
                    && Math.Abs(Powertrain.FrontTire.Circumference - Powertrain.RearTire.Circumference) < 0.001);
			}
		}

	    public bool OnChangedEnabled { get => _onChangedEnabled; set => _onChangedEnabled = value; }

	    /// <returns>
		///		When the transmission type is front-wheel-drive or all-wheel-drive, returns the front tire circumference. Otherwise, returns the rear tire circumference. 
		/// </returns>
		public double RelevantWheelCircumferenceForTransmissionDriveType
		{
			get
			{
			    // Anything that does not drive the rear wheels, including front-wheel drive, uses
			    // the front tire.
			    if (!Powertrain.Transmission.DriveType.RearWheelsAreDriven())
					return Powertrain.FrontTire.Circumference;

				return Powertrain.RearTire.Circumference;
			}
		}

	    #endregion Properties 

		#region Methods (14) 

		// Public Methods (10) 

		/// <summary>
		/// Saves the provided controller to disk in an XML format.
		/// </summary>
		/// <param name="vibrationController">The controller to save.</param>
		/// <param name="writer">The <see cref="XmlWriter"/> to use to save the data.</param>
		public static void SaveXml(VibrationController vibrationController, XmlWriter writer)
		{
			writer.WriteStartElement(VibrationCalculatorXmlNodeName);

			foreach (var vibration in vibrationController.AllVibrations())
			{
                // Custom vibrations are written separately below with their full settings;
                // disabled sources are simply omitted, which is how loading tells them apart.
                if (vibration is CustomVibration || !vibration.Enabled)
					continue;

				// Casting twice the order to int keeps half orders exact but drops anything finer,
				// so order 1.25 saves as 1.
				int id = ((int)(vibration.Order * 2f) << IdOffset) | (int)vibration.Type;

				writer.WriteElementString(VibrationTypeXmlElementName, id.ToString());
			}

            IEnumerable<CustomVibration> customVibrations = vibrationController.AllVibrations().Where(x => x is CustomVibration).Cast<CustomVibration>();

            // Store which custom vibrations have been exported to Xml
            List<CustomVibration> savedVibrations = new List<CustomVibration>();

            // Save base vibrations (i.e. not custom vibrations based on other vibrations) first
            while (savedVibrations.Count < customVibrations.Count())
            {
                // Repeated passes write a custom vibration only once its base is non-custom or
                // already written, so loading can resolve bases in file order. A custom vibration
                // whose base is a custom one missing from the list is written as if its base were
                // non-custom.
                foreach (var vibration in customVibrations)
                {
                    Vibration baseVibration = vibration.BaseVibration;

                    // Base vibration is not custom (base and null vibrations are both acceptable) or has already been saved
                    if (!(baseVibration is CustomVibration) || savedVibrations.Contains(baseVibration) || !customVibrations.Contains(baseVibration))
                    {
                        if (!savedVibrations.Contains(vibration))
                        {
                            savedVibrations.Add(vibration);

                            writer.WriteStartElement("CustomVibration");

                            // Zero ID and position mark a custom vibration with no base, which
                            // loads back with baseVibration left null.
                            int baseVibrationID = 0;
                            int baseVibrationIndexPosition = 0;
                            if (baseVibration != null)
                            {
                                baseVibrationID = ((int)(baseVibration.Order * 2f) << IdOffset) | (int)baseVibration.Type;
                                baseVibrationIndexPosition = baseVibration.IndexPosition;
                            }

                            writer.WriteElementString("BaseVibrationIndexPosition", baseVibrationIndexPosition.ToString());
                            writer.WriteElementString("BaseVibrationID", baseVibrationID.ToString());
                            writer.WriteElementString("DisplayName", vibration.DisplayName);
                            writer.WriteElementString("ShortName", vibration.Tag);
                            writer.WriteElementString("Modifier", vibration.CorrectionFactor.ToString());
                            writer.WriteElementString("IndexPosition", vibration.IndexPosition.ToString());
                            writer.WriteElementString("FixedFrequency", vibration.FixedFrequency.ToString());

                            writer.WriteEndElement();
                        }
                    }
                }
            }

			writer.WriteEndElement();
		}

        public void AddCustomVibration(Vibration baseVibration, double modifier, string displayName, string shortName, double fixedFreq, int indexPosition = 0)
        {
            // An index position of 0 means "append", so the new entry takes the current list count
            // as its position.
            _vibrations.Add(new CustomVibration(this, baseVibration, modifier, displayName, shortName, indexPosition == 0 ? _vibrations.Count : indexPosition, fixedFreq) { Enabled = true });
        }

        public void OnChanged()
        {
            if (OnChangedEnabled)
            {
                _changed?.Invoke(this, EventArgs.Empty);
            }
        }

		public IEnumerable<Vibration> EnabledVibrations()
		{
			return _vibrations.Where(x => x.Enabled);
		}

		/// <summary>
		/// Gets a list of all of the vibrations.
		/// </summary>
		/// <returns>A reference to the underlying list of vibrations.</returns>
		public IReadOnlyList<Vibration> AllVibrations()
		{
			return _vibrations.AsReadOnly();
		}

		public void RpmRangeReset()
		{
			_rpmRange = DefaultMaximumFrequency;
			_roadSpeedRangeUpperBound = DefaultRoadSpeed;
		}

		public void LoadXml(XmlNode node)
		{
			// Custom vibrations are cleared first so loading does not duplicate them; the built-in
			// ones stay and are re-enabled from the file.
			_vibrations.RemoveAll(x => x is CustomVibration);

			XmlNode vcNode = node.SelectSingleNode(VibrationCalculatorXmlNodeName);

			if (vcNode == null)
				return;

			XmlNodeList nl = vcNode.SelectNodes(VibrationTypeXmlElementName);

			if (nl == null)
				return;

			// Everything starts disabled so only the IDs listed in the file end up enabled.
			foreach (Vibration v in _vibrations)
				v.Enabled = false;

			foreach (XmlNode n in nl)
			{
				int id = Convert.ToInt32(n.InnerText);

				int typeNum = id & ((1 << IdOffset) - 1);

				var type = (VibrationType)(Enum.IsDefined(typeof(VibrationType), typeNum) ? typeNum : 0);
				var order = (id >> IdOffset) / 2f;

				foreach (Vibration vibration in _vibrations)
				{
					// Skipping already enabled entries lets a repeated ID enable the next matching
					// source instead of the same one twice.
					if (vibration.Enabled == true || vibration.Type != type || vibration.Order != order)
						continue;

					vibration.Enabled = true;

					break;
				}
			}

			// Remembered so only the custom vibrations appended below are renumbered.
			int originalVibrationsCount = _vibrations.Count;

			XmlNodeList customVibrationsNodes = vcNode.SelectNodes("CustomVibration");

			if (customVibrationsNodes != null)
			{
				foreach (XmlNode customVibrationNode in customVibrationsNodes)
				{
					int baseVibrationIndexPosition;
					Vibration baseVibration = null;
					VibrationType baseVibrationType;

					// A CustomVibration node without BaseVibrationID throws here; the other fields
					// fall back to defaults.
					int baseVibrationID = Convert.ToInt32(customVibrationNode.SelectSingleNode("BaseVibrationID").InnerText);
					int baseVibrationNum = baseVibrationID & ((1 << IdOffset) - 1);

					baseVibrationType = (VibrationType)(Enum.IsDefined(typeof(VibrationType), baseVibrationNum) ? baseVibrationNum : 0);

					// Try to find the base vibration

					// Based on the base type of the vibration, the way we attempt to properly link the custom vibration with the original correctly.

					// First, we try to find linked custom vibrations
					if (baseVibrationType == VibrationType.CustomVibration)
					{
						baseVibrationIndexPosition = Convert.ToInt32(ReadNode<string>(customVibrationNode, "BaseVibrationIndexPosition", "0"));

						// We have to find them by the index position, as Equals only fails where it shouldn't
						baseVibration = _vibrations.FirstOrDefault(v => v.IndexPosition == baseVibrationIndexPosition);
					}
					// Second, we try to find non-custom vibrations, if a base vibration was saved
					else if (baseVibrationID != 0)
					{
						float order = (baseVibrationID >> IdOffset) / 2f;

						baseVibration = _vibrations.FirstOrDefault(v => v.Type == baseVibrationType && v.Order == order);
					}

					string displayName = ReadNode<string>(customVibrationNode, "DisplayName", string.Empty);
					string shortName = ReadNode<string>(customVibrationNode, "ShortName", string.Empty);
					double correctionFactor = ReadNode<double>(customVibrationNode, "Modifier", 1);
					var indexPosition = ReadNode<int>(customVibrationNode, "IndexPosition", 0);
					double fixedFrequency = ReadNode<double>(customVibrationNode, "FixedFrequency", 100.0);

					AddCustomVibration(baseVibration, correctionFactor, displayName, shortName, fixedFrequency, indexPosition);
				}
			}

			// if we added any vibrations, we need to rearrange them in the list
			if (_vibrations.Count > originalVibrationsCount)
			{
				// File index positions can collide with built-in entries, so appended entries are
				// renumbered to their real list positions.
				ReArrangeVibrationsStartingAtIndex(originalVibrationsCount);
			}

			OnChanged();
		}

		public void RemoveCustomVibrations(List<CustomVibration> customVibrations)
		{
			foreach (var item in customVibrations)
			{
                _vibrations.Remove(item);
			}

			// Renumbers from the lowest removed item's old position onward; an empty list throws
			// because Min has no element to return.
			ReArrangeVibrationsStartingAtIndex(customVibrations.Min(x => x.IndexPosition));
        }

		public void ResetCustomVibrationsToDefault(IEnumerable<CustomVibration> customVibrationsToReset)
		{
			foreach (var customVibration in customVibrationsToReset)
			{
				customVibration.BaseVibration = null;
				customVibration.FixedFrequency = 100;
				customVibration.CorrectionFactor = 1.0f;

				// re-save the new state to the collection
				_vibrations[customVibration.IndexPosition] = customVibration;
			}
		}

		// Internal and Private Methods (4) 

		internal void ReplaceCustomVibration(Vibration vibration, double correctionFactor, string displayName, 
            string shortName, int indexPosition, double fixedFrequency)
		{
			// The replacement keeps the enabled state of the entry it replaces.
			var replacedVibration = this._vibrations[indexPosition];
			this._vibrations[indexPosition] = new CustomVibration(this, vibration,
                correctionFactor, displayName, shortName, indexPosition, fixedFrequency) { Enabled = this._vibrations[indexPosition].Enabled };

			// While this operation is actually quite expensive, this addresses an error we discovered where the linked custom vibrations were not being updated.
			// There's no other way to do this without potentially breaking other parts of the application that reference a CV.
			foreach (var linkedCustomVibration in _vibrations.Where(x => ((x as CustomVibration)?.BaseVibration?.Equals(replacedVibration) ?? false)))
			{
				((CustomVibration)linkedCustomVibration).BaseVibration = this._vibrations[indexPosition];
			}
		}

	    private void ReArrangeVibrationsStartingAtIndex(int startIndex)
        {
            for (int index = startIndex; index < _vibrations.Count; index++)
            {
                _vibrations[index].IndexPosition = index;
            }
        }
        
		#endregion Methods 
	}
}
