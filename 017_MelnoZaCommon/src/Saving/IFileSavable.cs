/*
 * Saves plugin data to a stream and reports saved or cancelled; FeedbackText can be set but not
 * read.
 */
using System.IO;

namespace MelnoZa.Common.Saving
{
	public interface IFileSavable
	{
        string FeedbackText { set; }
        SavePdDataFileResult SavePdDataFile(Stream stream);
	}
}
