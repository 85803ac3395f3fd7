/*
 * Lets the user pick a color in a Windows Forms color dialog and writes the choice back to the
 * ColorViewModel taken from the data context. The dialog is created on the first click and reused
 * after that. Before each showing, its single custom-color slot is seeded with the current view
 * model color.
 */
using System.Windows;
using System.Windows.Controls;

using Velbebex.Common.Types.Drawing;
using Velbebex.ViewModels.Dialogs.ColorPicker;

using WinForms = System.Windows.Forms;

namespace GarraRio.Wpf.Dialogs
{
    using ColorViewModel = Velbebex.ViewModels.Dialogs.ColorPicker.ColorViewModel;

    internal sealed partial class ColorView : UserControl
    {
        private ColorViewModel viewModel;
        /// <summary>
        /// Created lazily on the first click and kept, so it is reused on every later click.
        /// </summary>
        private WinForms.ColorDialog dialog;

        public ColorView()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ColorViewModel viewModel)
            {
                this.viewModel = viewModel;
            }
        }

        private void CustomButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.dialog == null)
            {
                this.dialog = new WinForms.ColorDialog
                {
                    FullOpen = true,
                };
            }

            // Converts the view model color through its ARGB value into a System.Drawing color,
            // then into the OLE value that the custom color slots use.
            this.dialog.CustomColors = new[]
            {
                System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(this.viewModel.Color.ToArgb())),
            };
            // Cancelling leaves the view model color unchanged.
            if (this.dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Copies the chosen color back into the view model's color type through its ARGB
            // integer.
            this.viewModel.Color = Color.FromArgb(this.dialog.Color.ToArgb());
        }
    }
}
