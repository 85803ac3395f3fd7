/*
 * An exception whose only constructor takes its message from a localized resource string, so
 * callers throw it without supplying any text.
 */
using System;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Loading
{
	public class FileVersionNotSupportedException : Exception
	{
		#region Public Constructors

		public FileVersionNotSupportedException()
			: base(Resources.FileVersionNotSupportedException_FileVersionNotSupportedException_This_file_version_is_not_supported__Please_contact_Velbebex_Technology_Ltd_to_upgrade_this_file_to_a_compatible_version_) {}

		#endregion Public Constructors
	}
}
