/*
 * Loads its XAML markup when constructed and adds no logic, so layout and bindings come entirely
 * from the markup and its data context.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// Interaction logic for SerialDecodingTableFilterColumnSetupView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingTableFilterColumnSetupView : UserControl
    {
        #region Constructors
        public SerialDecodingTableFilterColumnSetupView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
