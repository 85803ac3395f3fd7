using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.Dialogs.Printing;

namespace GarraRio.Wpf.Dialogs.Printing
{
    /// <summary>
    /// A printed page of the print preview: the header, the scope's view and the footer where the page's view
    /// model lays them out.
    /// </summary>
    internal sealed partial class PrintOutView : UserControl
    {
        public PrintOutView(PrintOutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            PageSize = new Size(viewModel.PageSize.Width, viewModel.PageSize.Height);
            ContentSize = new Rect(viewModel.HeaderArea.X, viewModel.HeaderArea.Y, viewModel.HeaderArea.Width,
                viewModel.FooterArea.Y + viewModel.FooterArea.Height - viewModel.HeaderArea.Y);
            Width = PageSize.Width;
            Height = PageSize.Height;
        }

        /// <summary>
        /// The paper's size.
        /// </summary>
        public Size PageSize { get; }

        /// <summary>
        /// The part of the page printed on: from the header's top to the footer's bottom.
        /// </summary>
        public Rect ContentSize { get; }
    }
}
