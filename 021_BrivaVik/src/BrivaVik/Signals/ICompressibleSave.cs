using BrivaVik;

namespace BrivaVik.Signals
{
	/// <summary> This interface is implemented by classes that allow a compressed saving procedure </summary>
	public interface ICompressibleSave
	{
		/// <summary> Save the data of a signal without saving its settings </summary>
		/// <param name="bw"> The BinaryWriter to use for saving </param>
		/// <param name="useCompression"> If true, the signal will be compressed (some formats may not support this parameter, separately, type must not be changed) </param>
		/// <remarks>
		/// The end of the data is marked with a Checksum
		/// </remarks>
		void SaveData( System.IO.BinaryWriter bw, bool useCompression );
	}
}
