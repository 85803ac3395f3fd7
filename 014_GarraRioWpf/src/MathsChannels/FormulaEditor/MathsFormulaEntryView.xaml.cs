/*
 * Keeps a formula text box and a MathsFormulaEntryViewModel in two-way sync for the formula text
 * and the selection. When the data context becomes such a view model, the view copies its values
 * into the box and then subscribes both ways: box edits and selection moves are written to the
 * view model, and view model changes are written to the box. Writes into the box run under a
 * suppression flag, so the box events they raise are not echoed back to the view model. The view's
 * subscriptions are disposed when the view model it was attached to is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using System.Windows;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System.Windows.Controls;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor
{
    /// <summary>
    /// Interaction logic for MathsFormulaEntryView.xaml
    /// </summary>
    internal sealed partial class MathsFormulaEntryView
    {
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("MainThreadSynchronizer");
        /// <summary>
        /// Lives as long as the view and only watches DataContextChanged.
        /// </summary>
        private readonly CompositeDisposable _dataContextSubscription;
        /// <summary>
        /// True only while ExecuteSuppressingModelSync is writing into the box; the sync methods
        /// skip writing to the view model while it is set.
        /// </summary>
        private bool _suppressModelSync;

        private MathsFormulaEntryViewModel _viewModel;
        /// <summary>
        /// Holds the subscriptions for the current view model; each new view model replaces them.
        /// </summary>
        private CompositeDisposable _viewModelChangedSubscription;

        public MathsFormulaEntryView()
        {
            InitializeComponent();

            _dataContextSubscription = new CompositeDisposable();

            _dataContextSubscription.Add(Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                x => DataContextChanged += x,
                x => DataContextChanged -= x)
                .Subscribe(x => OnDataContextChanged(x.EventArgs)));
        }

        private void Dispose()
        {
            _dataContextSubscription?.Dispose();
            _viewModelChangedSubscription?.Dispose();
        }

        private void OnDataContextChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue is MathsFormulaEntryViewModel viewModel)
            {
                _viewModel = viewModel;
                // The check inside the callback stops an older view model's disposal from tearing
                // down subscriptions that now belong to a newer one.
                _viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
                {
                    if (ReferenceEquals(_viewModel, viewModel))
                        Dispose();
                }));

                // Old subscriptions are dropped before new ones are made, so edits never reach a
                // previous view model.
                _viewModelChangedSubscription?.Dispose();
                SyncViewModelToView();
            }
        }

        private void SyncViewModelToView()
        {
            // The initial copy happens before any subscription exists, so these assignments are
            // not pushed back to the view model.
            FormulaTextBox.Text = _viewModel.Formula;

            FormulaTextBox.SelectionStart = _viewModel.SelectionStart;
            FormulaTextBox.SelectionLength = _viewModel.SelectionLength;

            _viewModelChangedSubscription = new CompositeDisposable();

            _viewModelChangedSubscription.Add(Observable.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                x => FormulaTextBox.TextChanged += x,
                x => FormulaTextBox.TextChanged -= x)
                .Subscribe(x => SyncFormulaTextBoxToViewModel()));

            _viewModelChangedSubscription.Add(Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                x => FormulaTextBox.SelectionChanged += x,
                x => FormulaTextBox.SelectionChanged -= x)
                .Subscribe(x => SyncFormulaTextBoxSelectionToViewModel()));

            _viewModelChangedSubscription.Add(_viewModel.AttachMethodUp(() => _viewModel.SelectionStart, SetSelectionStart));
            _viewModelChangedSubscription.Add(_viewModel.AttachMethodUp(() => _viewModel.SelectionLength, SetSelectionLength));
            _viewModelChangedSubscription.Add(_viewModel.AttachMethodUp(() => _viewModel.Formula, SetFormula));
        }

        private void FormulaTextBox_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Marking the preview event handled cancels the focus change, so the formula box keeps
            // keyboard focus.
            e.Handled = true;
        }

        private void SyncFormulaTextBoxSelectionToViewModel()
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                if (!_suppressModelSync)
                {
                    // Length is written before start, so if the SelectionStart change reaches
                    // SetSelectionStart, it pairs the new index with the already updated length
                    // and finds the box unchanged.
                    _viewModel.SelectionLength = FormulaTextBox.SelectionLength;
                    _viewModel.SelectionStart = FormulaTextBox.SelectionStart;
                }
            });
        }

        private void SyncFormulaTextBoxToViewModel()
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                if (!_suppressModelSync)
                {
                    _viewModel.Formula = FormulaTextBox.Text;
                }
            });
        }

        private void SetSelectionStart(int index)
        {
            SetSelection(index, _viewModel.SelectionLength);
        }

        private void SetSelectionLength(int length)
        {
            SetSelection(_viewModel.SelectionStart, length);
        }

        private void SetSelection(int newStart, int newLength)
        {
            // The condition skips the update when the box already shows this selection.
            ExecuteSuppressingModelSync(
                () => FormulaTextBox.SelectionStart != newStart || FormulaTextBox.SelectionLength != newLength,
                () =>
                {
                    FormulaTextBox.SelectionStart = newStart;
                    FormulaTextBox.SelectionLength = newLength;

                    // SelectionLength doesn't scroll to selected text
                    SnapSelectionIntoView();

                    // switch to character indexing instead of index of selected text
                    FormulaTextBox.CaretIndex = newStart;
                });
        }

        private void SetFormula(string formula)
        {
            ExecuteSuppressingModelSync(
                () => FormulaTextBox.Text != formula,
                () =>
                {
                    FormulaTextBox.Text = formula;
                });
        }

        private void SnapSelectionIntoView()
        {
            var boundary = FormulaTextBox.GetRectFromCharacterIndex(0);
            // If no rectangle is available for the first character, there is nothing to measure,
            // so no scrolling happens.
            if (boundary == Rect.Empty)
                return;

            // Indices are clamped to 0 so an empty selection at the start reads character 0.
            // Example: "a b\n" with start 2 and length 2 gives start 1 (a space) and end 3 (a
            // newline), so the view scrolls.
            var start = Math.Max(0, _viewModel.SelectionStart - 1);
            var end = Math.Max(0, _viewModel.SelectionStart + _viewModel.SelectionLength - 1);

            if (FormulaTextBox.Text[start] != ' ')
                return;

            if (FormulaTextBox.Text[end] != '\n')
                return;

            var startRect = FormulaTextBox.GetRectFromCharacterIndex(_viewModel.SelectionStart);

            // Puts the selection start in the middle of the box: a start 400 units from the first
            // character in a box 200 wide gives an offset of 300.
            var offsetFromCaret = (startRect.Left - boundary.Left) - FormulaTextBox.ActualWidth / 2;

            FormulaTextBox.ScrollToHorizontalOffset(offsetFromCaret);
        }

        /// <summary>
        /// The condition and the action both run through the main-thread synchronizer. The finally
        /// block clears the flag even if the action throws, so later edits still reach the view
        /// model.
        /// </summary>
        private void ExecuteSuppressingModelSync(Func<bool> condition, Action action)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                if (condition())
                {
                    try
                    {
                        _suppressModelSync = true;
                        action();
                    }
                    finally
                    {
                        _suppressModelSync = false;
                    }
                }
            });
        }
    }
}
