
/*
 * Pairs a value with any UnitBase and a fixed format string, so ToString calls that base's
 * ToString(value, format) instead of its default formatting.
 */
namespace BrivaVik.Units
{
	public class FormattedUnit : Unit
	{
		protected UnitBase _unitBase;
		protected string format;

		protected override UnitBase UnitBase
		{
			get
			{
				return _unitBase;
			}
		}

		/// <summary>
		/// Used by clone to copy the value, the base reference and the format into a new instance.
		/// </summary>
		protected FormattedUnit(FormattedUnit unit)
			: base(unit._value)
		{
			this._unitBase = unit._unitBase;
			this.format = unit.format;
		}

		public FormattedUnit(UnitBase unit, string format)
		{
			this._unitBase = unit;
			this.format = format;
		}

		public FormattedUnit(UnitBase unit, string format, double value)
			: base(value)
		{
			this._unitBase = unit;
			this.format = format;
		}

		public override string ToString()
		{
			return _unitBase.ToString(_value, format);
		}

		protected override object clone()
		{
			return new FormattedUnit(this);
		}
	}
}
