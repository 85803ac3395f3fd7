/*
 * Wraps a Win32 SaveFileDialog behind the save-dialog interfaces and forwards CreatePrompt and
 * OverwritePrompt straight to it. The constructor creates the dialog and gives it to the base
 * adapter. It then applies the common options, the view model's directory and the save options
 * with the model's filter.
 */
using Microsoft.Win32;
using NorleFen.UI;
using Velbebex.ViewModels.Dialogs.File;
using System;

namespace ConverterSupport
{
	internal sealed class SaveFileDialogAdapter<T> : FileDialogAdapter, ISaveFileDialog, IFileDialog, IShowFileDialog, IDisposable
	{
		private readonly SaveFileDialog dialog;

		public bool CreatePrompt
		{
			get
			{
				return dialog.CreatePrompt;
			}
			set
			{
				dialog.CreatePrompt = value;
			}
		}

		public bool OverwritePrompt
		{
			get
			{
				return dialog.OverwritePrompt;
			}
			set
			{
				dialog.OverwritePrompt = value;
			}
		}

		public SaveFileDialogAdapter(SelectFileSaveDialogViewModel<T> viewModel)
			: base(viewModel)
		{
			dialog = new SaveFileDialog();
			// The base adapter gets the dialog before the helper calls, and those helpers receive
			// this adapter rather than the dialog.
			base.Dialog = dialog;
			Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
			base.InitialDirectory = viewModel.Directory;
			Velbebex.GarraRio.Gui.FileDialogs.SetSaveOptions(this, viewModel.Filter);
		}
	}
}
