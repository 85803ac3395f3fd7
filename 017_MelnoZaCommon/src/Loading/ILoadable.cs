using System.IO;

namespace MelnoZa.Common.Loading
{
	/// <summary>
	/// Read fields in exactly the order ISavable.Save wrote them. Any mismatch shifts every value
	/// read after it.
	/// </summary>
	public interface ILoadable
	{
        /// <remarks>
        /// If you need to read from a file that was appended to this pdd file, then use the method appendedFileDataReader.LetUsersSelect
        /// Note: All files added to the pdd are stored in the folder /files/ so typically the call will look like this 
        /// string path = appendedFileDataReader.LetUsersSelect(@"*.dat", "Select the reference vibration data file", "Database files (dat)|*.dat");
        /// </remarks>
        void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader);
	}
}
