/*
 * Wraps another UnitBase so that formatting a value uses the stored format string; ToString()
 * prints, for example, FormattedUnitBase:0.00-Format.
 */
namespace BrivaVik.Units
{
	public class FormattedUnitBase : UnitBase
	{
		protected UnitBase baseToFormat;
		protected string format;

		public FormattedUnitBase(UnitBase unit, string format)
		{
			this.baseToFormat = unit;
			this.format = format;
		}

		public override string ToString()
		{
			return GetType().Name + ':' + format + "-Format";
		}

		public override string ToString(double value)
		{
			return baseToFormat.ToString(value, format);
		}
	}
}
