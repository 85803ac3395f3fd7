/*
 * Turns unit quantities into numbers and display text, including differences and multiples.
 */
using BrivaVik.Units;

namespace MelnoZa.Common
{
	public interface IUnitFormat
	{
		double Value(Unit unit);

		string String(Unit unit);

		string FormatDifference(Unit value1, Unit value2);

		string FormatMultiple(Unit value, int multiple);
	}
}
