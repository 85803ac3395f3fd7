namespace NoiseVibrationHarshness.Vibrations
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;

	[DebuggerDisplay("{Tag} {Enabled ? \"Enabled\" : \"Disabled\"}")]
	public abstract class Vibration : IComparable<Vibration>
	{
		private bool _enabled;
		private int _indexPosition;
		private readonly float _order;
		private readonly VibrationController _parentVC;

		/// <summary>
		/// The string representing the vibration, to replace in the TDT header and columns.  Eg: "IPV1"
		/// </summary>
		public abstract string Tag { get; }

		public abstract string DisplayName { get; }

		/// <summary>
		/// This is the header that will show up in the tooltip.
		/// Should be a friendly name for the vibration i.e.: Propshaft 1st order
		/// </summary>
		public abstract string ToolTipHeader { get; }

		public abstract VibrationType Type { get; }

		/// <summary>
		/// This validates whether the engine and trans types, on the vehicle, support this type of vibration type.
		/// </summary>
		public abstract bool CanCalculate { get; }

		/// <summary>
		/// This is the body that will show up in the tool tip.
		/// </summary>
		protected abstract string ToolTipTextUndecorated { get; }

		public string ToolTipText
		{
			get { return ToolTipTextUndecorated; }
		}

		/// <summary>
		/// returns the frequency of the vibration for the given engine speed, road speed and gear
		/// </summary>
		public abstract double Calculate(double engineRpm, double roadSpeedInMph, int gear);

		public virtual bool Enabled
		{
			// A vibration that cannot calculate for the current vehicle always reads as disabled,
			// even when its stored flag is true.
			get { return _enabled && CanCalculate; }
			set
			{
				// Notifies only on a real change, avoiding redundant controller updates.
				if (_enabled != value)
				{
					_enabled = value;
					VibrationController.OnChanged();
				}
			}
		}

		protected Vibration(float order, VibrationController vibrationController)
		{
			_order = order;
			_parentVC = vibrationController;
		}

		public int IndexPosition
		{
			get { return _indexPosition; }
			set { _indexPosition = value; }
		}

		/// <summary>
		/// returns the relative link to this vibration's associated html help page
		/// </summary>
		public abstract string GetHelpLink();

		public float Order
		{
			get { return _order; }
		}

		public bool Known
		{
			get { return !(this is UnknownVibration); }
		}

		protected VibrationController VibrationController
		{
			get { return _parentVC; }
		}

		public virtual bool Equals(Vibration other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return Equals(other.Type, Type) && other.Order.Equals(Order);
		}

		public int CompareTo(Vibration other)
		{
			// Sorts by type, then order, then custom pulley index for custom pulleys, so ordering
			// is stable within a type.
			int result = Type.CompareTo(other.Type);

			if (result == 0)
			{
				result = Order.CompareTo(other.Order);
			}

			if (result == 0)
			{
				var first = this as CustomPulleyVibration;
				if (first != null)
				{
					var second = other as CustomPulleyVibration;
					if (second != null)
					{
						result = first.CustomPulleyValueIndex.CompareTo(second.CustomPulleyValueIndex);
					}
				}
			}

			return result;
		}

		#region comparers

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Equality with a custom vibration is delegated to it, so it compares by IndexPosition
			// only.
			var customVibration = obj as CustomVibration;
			if (customVibration != null)
			{
				return customVibration.Equals(this);
			}

			// Besides custom vibrations, only UnknownVibration instances can equal by value; other
			// types need the same reference.
			if (obj.GetType() != typeof(UnknownVibration))
			{
				return false;
			}
			return Equals((Vibration) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The hash uses type and order only, so values that compare equal share it.
				return (Type.GetHashCode()*397) ^ Order.GetHashCode();
			}
		}

		#endregion
	}
}
