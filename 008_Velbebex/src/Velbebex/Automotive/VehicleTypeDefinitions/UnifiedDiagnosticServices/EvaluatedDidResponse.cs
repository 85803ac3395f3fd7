/*
 * Holds the outcome of evaluating one value from a DID response: the raw value, an error code and
 * the value's definition. The constructor computes a display string and a numeric form once.
 */
using System;
using QuavoRix;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
	public class EvaluatedDidResponse
	{
		#region Private fields
		private readonly String _asString;
		private readonly Double _asNumericValue;
		private readonly Object _value;
		private readonly DidEvaluationError _error;
		private readonly ValueInDidResponse _valueInDidResponse;
		#endregion


		#region Constructors
		public EvaluatedDidResponse(Object value, DidEvaluationError error, ValueInDidResponse valueInDidResponse)
		{
			_value = value;
			_error = error;
			_valueInDidResponse = valueInDidResponse;

			_asNumericValue = 0;
			// The display string is fixed here, and a null value or definition throws. Units are
			// trimmed and added after one space, so 12.5 with units " km/h " gives "12.5 km/h".
			// The number is formatted with the current culture.
			_asString = value.ToString();
			if (this.ValueInDidResponse.Units.IsNotEmpty())
				_asString += " " + this.ValueInDidResponse.Units.Trim();

			Double? @double;
			Single? @single;
			Int64? @long;
			Boolean? @bool;
			Int32? @int;
			UInt32? @uint;
			UInt64? @ulong;
			Char? @char;

			// The first matching type wins; Int16, Byte, strings and other unlisted types leave
			// the numeric form at 0.
			if ((@double = value as Double?) != null)
				_asNumericValue = @double.Value;
			else
				if ((@single = value as Single?) != null)
					_asNumericValue = @single.Value;
				else
					if ((@long = value as Int64?) != null)
						_asNumericValue = @long.Value;
					else
						if ((@bool = value as Boolean?) != null)
							_asNumericValue = @bool.Value ? 1 : 0;
						else
							if ((@int = value as Int32?) != null)
								_asNumericValue = @int.Value;
							else
								if ((@uint = value as UInt32?) != null)
									_asNumericValue = @uint.Value;
								else
									if ((@ulong = value as UInt64?) != null)
										_asNumericValue = @ulong.Value;
									else
										if ((@char = value as Char?) != null)
											_asNumericValue = @char.Value;
		}
		#endregion


		#region Properties
		public Double AsNumericValue => _asNumericValue;

		public Object Value => _value;

		public DidEvaluationError Error => _error;

		public ValueInDidResponse ValueInDidResponse => _valueInDidResponse;

		public String Units => this.ValueInDidResponse.Units;

		public String Type => this.ValueInDidResponse.Type;

		/// <summary>
		/// Only the Successful code counts, while the value and display string are filled in
		/// whatever the error.
		/// </summary>
		public Boolean EvaluatedSuccessfully => this.Error == DidEvaluationError.Successful;
		#endregion


		#region Public methods
		public override String ToString()
		{
			return _asString;
		}
		#endregion
	}
}
