/*
 * Declares one method mapping an option value string to a string.
 */
namespace TorleLia.BrivaVik.Core.Units
{
	public interface ISupportsLegacyFormat
	{
		string FormatIfRequired( string optionValue );
	} 
}
