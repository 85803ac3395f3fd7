/*
 * Only a DllNotFoundException has any effect: it shows a message box whose caption is the
 * LanguageStrings_I error text plus the exception's type name, then asks the Windows Forms
 * application to exit. Other exceptions are ignored.
 */
using System;

namespace Converters
{
	internal static class MissingDllHandler
	{
		public static void ReportDllNotFound(Exception ex)
		{
			if (ex is System.DllNotFoundException)
			{
				System.Windows.Forms.MessageBox.Show(
					"Please install the C Runtime!\n" +
					"I will now close!",
					LanguageStrings_I.ERR_DLLNOTFOUND +
					ex.GetType().Name);
				System.Windows.Forms.Application.Exit();
			}
		}
	}
}
