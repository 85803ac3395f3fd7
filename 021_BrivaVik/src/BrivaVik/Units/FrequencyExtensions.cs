/*
 * Recognises the three frequency unit bases and converts a number between them and hertz. Rpm and
 * cpm both scale by 60, so 120 rpm is 2 Hz.
 */
namespace BrivaVik.Units
{
	public static class FrequencyExtensions
	{
		public static bool IsFrequency(this UnitBase unit)
		{
			if(unit is FrequencyBase ||
				 unit is FrequencyRpm ||
				 unit is FrequencyCpm) {
				return true;
			} else {
				return false;
			}
		}

		public static double ConvertToHz(this UnitBase unit, double value)
		{
			if(unit is FrequencyBase) {
				return value;
			} else if(unit is FrequencyRpm) {
				return value / 60.0;
			} else if(unit is FrequencyCpm) {
				return value / 60.0;
			} else {
				// Any other unit base is rejected with a plain Exception naming its Symbol,
				// whereas IsFrequency just returns false.
				throw new System.Exception(string.Format("Unit {0} is not defined", unit.Symbol));
			}
		}

		public static double ConvertFromHz(this UnitBase destinationUnit, double value)
		{
			if(destinationUnit is FrequencyBase) {
				return value;
			} else if(destinationUnit is FrequencyRpm) {
				return value * 60.0;
			} else if(destinationUnit is FrequencyCpm) {
				return value * 60.0;
			} else {
				throw new System.Exception(string.Format("Unit {0} is not defined", destinationUnit.Symbol));
			}
		}
	}
}
