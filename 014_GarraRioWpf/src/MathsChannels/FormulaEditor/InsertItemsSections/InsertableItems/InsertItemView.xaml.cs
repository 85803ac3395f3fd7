/*
 * Shows an insertable formula item by copying its view model's DisplayedTextResourceId into
 * DisplayedText. The constructor turns DataContextChanged into an observable subscription kept in
 * disposable. Each InsertableItemViewModel context replaces the previous property subscription in
 * propChangeDisposable with a new one. Dispose ends both the context subscription and the current
 * property subscription.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// Interaction logic for InsertItemView.xaml
    /// </summary>
    internal partial class InsertItemView : UserControl, IDisposable
    {
        private readonly CompositeDisposable disposable;

        private CompositeDisposable? propChangeDisposable;

        private InsertableItemViewModel? viewModel;

        private string? displayedText;
        public string? DisplayedText { get => this.displayedText; private set => this.displayedText = value; }

        public void Dispose()
        {
            this.disposable?.Dispose();

            this.propChangeDisposable?.Dispose();
        }

        public InsertItemView()
        {
            this.InitializeComponent();

            this.disposable = new CompositeDisposable(
                Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                    handler => this.DataContextChanged += handler,
                    handler => this.DataContextChanged -= handler).Subscribe(x =>
                    this.OnDataContextChanged(x.Sender, x.EventArgs)));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other context, including null, is ignored, so the last view model and its
            // subscription stay active.
            if (e.NewValue is InsertableItemViewModel viewModel)
            {
                this.viewModel = viewModel;

                // Ending the old subscription first stops a replaced view model from still writing
                // its text into this view.
                this.propChangeDisposable?.Dispose();

                this.SetUpPropChange(this.viewModel);
            }
        }

        private void SetUpPropChange(InsertableItemViewModel viewModel)
        {
            if(viewModel is null)
            {
                this.Visibility = Visibility.Collapsed;
                return;
            }

            var innerDisposable = new CompositeDisposable();

            // The returned handle sits in the inner group, so disposing propChangeDisposable
            // detaches this callback.
            innerDisposable.Add(viewModel.AttachMethodUp(() => viewModel.DisplayedTextResourceId, newValue => this.DisplayedText = newValue));

            this.propChangeDisposable = innerDisposable;
        }
    }
}
