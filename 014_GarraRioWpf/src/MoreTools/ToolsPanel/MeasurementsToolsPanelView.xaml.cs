/*
 * Tools panel item that loads its XAML, labels its Measurements element, and stores the data
 * context whenever it becomes a measurements view model.
 */
using System.Windows;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	/// <summary>
	/// Interaction logic for MeasurementsToolsPanelView.xaml
	/// </summary>
	internal sealed partial class MeasurementsToolsPanelView
		: ToolsPanelPresenterItem
	{
		private MeasurementsToolsPanelViewModel _viewModel;

		#region Constructor

		public MeasurementsToolsPanelView()
		{
			InitializeComponent();

			// A new data context of any other type, or null, leaves _viewModel holding the
			// previous value.
			DataContextChanged +=
				(_, e) =>
				{
					if (e.NewValue is MeasurementsToolsPanelViewModel viewModel)
					{
						SetViewModel(viewModel);
					}
				};

			Measurements.LabelResourceId = ConverterSupport.StringVault.GetString(3583);
		}

		#endregion

		/// <summary>
		/// Can also be called directly, and it simply overwrites the stored reference.
		/// </summary>
		public void SetViewModel(MeasurementsToolsPanelViewModel viewModel)
		{
			_viewModel = viewModel;
		}
	}
}
