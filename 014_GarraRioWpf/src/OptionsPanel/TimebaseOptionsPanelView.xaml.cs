/*
 * Keeps the timebase panel's selected tab valid. When the view model hides the persistence or
 * spectrum tabs while one of them is selected, the selection moves to the timebase collection tab.
 * The watchers are rebuilt on each data-context change and disposed when the view unloads.
 */
using Velbebex.MVVM.Base; 
using Velbebex.ViewModels.OptionsPanel;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for TimebaseOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class  TimebaseOptionsPanelView : OptionPanelControl
    {
        #region Init & Cleanup
        public  TimebaseOptionsPanelView() : base()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;

            this.Unloaded += TimebaseOptionsPanelView_Unloaded;
        }


        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as TimebaseOptionsPanelViewModel;

            // Only a TimebaseOptionsPanelViewModel is watched, and any other data context leaves
            // the current subscriptions in place.
            if (vm == null)
                return;

            // Clear disposes the watchers on the previous view model, so only the current one
            // drives tab selection.
            this.subscriptions.Clear();

            this.subscriptions.Add(vm.AttachMethodUp(() => vm.ShowPersistenceTabs, (bool val) => {
                // The switch happens only when a tab that is currently selected gets hidden.
                // Hiding an unselected tab leaves the selection alone.
                if (val == false && this.PersistenceTab.IsSelected == true)
                    this.TimebaseCollectionTab.IsSelected = true;
            }));

            this.subscriptions.Add(vm.AttachMethodUp(() => vm.ShowSpectrumTabs, (bool val) => {
                if (val == false && this.SpectrumAxisTab.IsSelected == true)
                    this.TimebaseCollectionTab.IsSelected = true;
            }));
        }

        private void TimebaseOptionsPanelView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= TimebaseOptionsPanelView_Unloaded;

            this.DataContextChanged -= OnDataContextChanged;

            // Once disposed, a CompositeDisposable disposes anything added later straight away.
            this.subscriptions?.Dispose();
        }
        #endregion
    }
}
