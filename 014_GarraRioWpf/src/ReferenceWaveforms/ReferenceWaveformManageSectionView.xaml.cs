/*
 * Code-behind for the manage-section view. It can be built without arguments or with an
 * add-section view model that becomes its DataContext.
 */
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Windows.Controls;

namespace GarraRio.Wpf.ReferenceWaveforms
{
    /// <summary>
    /// Interaction logic for ReferenceWaveformManageSectionView.xaml
    /// </summary>
    internal sealed partial class ReferenceWaveformManageSectionView : UserControl
    {
        /// <remarks>Implicit Constructor required => do not remove</remarks>
        public ReferenceWaveformManageSectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML content exists before the
        /// DataContext is set.
        /// </summary>
        public ReferenceWaveformManageSectionView(ReferenceWaveformAddSectionViewModel addSectionViewModel)
          : this()
        {
            DataContext = addSectionViewModel;
        }
    }
}
