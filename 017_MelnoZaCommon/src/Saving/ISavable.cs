using System.Collections.Generic;
using System.IO;

namespace MelnoZa.Common.Saving
{
	public interface ISavable
	{
        /// <summary>
        /// If you need to load this file later, you should add your file to the filesToEmbed dictionary.
        /// The filename will be embedded in the dictionary, and the fileToEmbed itself will be the byte array.
        /// The byte array will later be returned to the calling code, who can then load the file.
        /// If this dictionary is null for loading, then you haven't stored this file in the pdd and it's a fair assumption there's no file to load.
        /// However, you could still make a call to appendedFileDataReader.LetUsersSelect to attempt loading
        /// </summary>
        void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed);
	}
}
