/*
 * Code-behind for the probe scaling table that moves keyboard focus among the table's TextBox
 * cells and asks the view model to rebuild its rows. Each loaded row pushes into a throttled
 * subject, so a burst of row loads ends in one Register call. Pressing Return in a cell jumps to
 * the first other empty cell, or to the grid if none is left, and leaving a cell runs
 * RebuildTableRows.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

    /// <summary>
    ///     Interaction logic for ProbesScalingTableView.xaml
    /// </summary>
    internal sealed partial class ProbesScalingTableView
    {
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(ConverterSupport.StringVault.GetString(44082));

        /// <summary>
        /// Fed by Row_Loaded; only its timing matters, because the subscriber ignores the pushed
        /// value.
        /// </summary>
        private readonly ISubject<bool> registerSubject = new Subject<bool>();

        public ProbesScalingTableView()
        {
            this.InitializeComponent();

            // Throttle forwards a value only after the quiet period passes with no newer one, and
            // runs its timer on the main scheduler.
            this.registerSubject.Throttle(System.TimeSpan.FromSeconds(ConverterSupport.IntLookup.bqz(73)), Synchronizer.MainScheduler)
                .Subscribe(_ => this.Register());
        }

        /// <summary>
        ///     If <paramref name="items"/> is a <see cref="DataGrid"/>, then the row header column visibility is
        ///     changed based on the <see cref="ItemCollection.Count"/>.
        /// </summary>
        /// <param name="items">
        ///     The items object, or something else.
        /// </param>
        private void VisibilityForRowHeaderForItems(object items)
        {
            if (!(items is DataGrid dataGrid))
            {
                return;
            }

            // The chosen column is shown only while the item count exceeds the looked-up
            // threshold, and is collapsed otherwise.
            Visibility visibility = dataGrid.Items.Count > ConverterSupport.IntLookup.bqw(0) ? Visibility.Visible : Visibility.Collapsed;
            dataGrid.Columns[ConverterSupport.IntLookup.bqw(3)].Visibility = visibility;
        }

        /// <summary>
        ///     Sets keyboard focus to a cell at the end of the table.
        /// </summary>
        private void Register()
        {
            List<TextBox> cells = ConverterSupport.VisualTreeSearch.ListDescendantsOfType<TextBox>(this.ScalingTable);
            if (cells.Count > ConverterSupport.IntLookup.bqw(0))
            {
                // The index counts back from the end of the TextBox list that the visual tree
                // search returns.
                Keyboard.Focus(cells[cells.Count - ConverterSupport.IntLookup.bqw(3)]);
            }
        }

        private void ScalingTable_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = ConverterSupport.IntLookup.bqw(0) != 0;
        }

        private void ScalingTable_Loaded(object sender, RoutedEventArgs e)
        {
            this.VisibilityForRowHeaderForItems(sender);
        }

        private void ScalingTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            this.VisibilityForRowHeaderForItems(sender);
            // Each row subscribes as it loads and unsubscribes in UnloadingRow, so recycled rows
            // do not collect duplicate handlers.
            e.Row.Loaded += this.Row_Loaded;
        }

        private void ScalingTable_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Loaded -= this.Row_Loaded;
        }

        private void Row_Loaded(object sender, RoutedEventArgs e)
        {
            this.registerSubject.OnNext(ConverterSupport.IntLookup.bqw(0) != 0);
        }

        private void ScalingCell_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs with a null parameter, and does nothing when the DataContext is another type.
            if (this.DataContext is ProbesScalingTableViewModel viewModel)
            {
                viewModel.RebuildTableRows.Execute(null);
            }
        }

        private void ScalingCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.ScalingCell_KeyDown(sender as TextBox);
                // Only the Return key is acted on; other keys pass through untouched.
                e.Handled = ConverterSupport.IntLookup.bqw(0) != 0;
            }
        }

        private void ScalingCell_KeyDown(TextBox focusTextBox = null)
        {
            // The cell that had focus is excluded, so Return moves on even if that cell is still
            // empty.
            TextBox textBox = ConverterSupport.VisualTreeSearch.ListDescendantsOfType<TextBox>(this.ScalingTable).FirstOrDefault(t => t != focusTextBox && string.IsNullOrEmpty(t.Text));
            if (textBox != null)
            {
                Keyboard.Focus(textBox);
                return;
            }

            // When no empty cell is left, focus goes to the grid itself.
            this.ScalingTable.Focus();
        }
    }
}
