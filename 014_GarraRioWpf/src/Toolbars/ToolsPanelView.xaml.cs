/*
 * Keeps a per-control list of tool entries for display: a leading "more tools" entry from the
 * current ToolsPanelViewModel, followed by that view model's filtered favourites, newest first. A
 * DataContext change rebuilds the list and subscribes to the favourites collection, and each
 * collection change then patches the list to match. Size changes and collection changes both run
 * UpdateFullHeight, which trims or refills the list to GetVisibleItemCount entries and, when
 * trimming, sets FullHeight. Subscriptions are also handed to the view model through
 * ShouldDispose.
 */
using Velbebex.MVVM.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.Toolbars;
using GarraRio.Wpf.Controls.ToolsPanel;

using Math = System.Math;

namespace GarraRio.Wpf.Toolbars
{
    /// <summary>
    /// Interaction logic for ToolsPanelView.xaml
    /// </summary>
    internal sealed partial class ToolsPanelView : UserControl
    {
        #region -- Data Members -- 

        /// <summary>
        /// The current view model, or null when the DataContext is not a ToolsPanelViewModel; while
        /// null, UpdateFullHeight does nothing.
        /// </summary>
        private ToolsPanelViewModel viewModel;

        /// <summary>
        /// Holds the DataContext and SizeChanged subscriptions made in the constructor, which are
        /// passed to each new view model's ShouldDispose.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

        /// <summary>
        /// Holds the subscription to the current view model's favourites; assigning a new
        /// Disposable disposes the previous one, so switching view models drops the old
        /// subscription.
        /// </summary>
        private readonly SerialDisposable favouritesSubscription = new SerialDisposable();

        #endregion // Data Members 
        #region ** Dependency Properties ** 
        public static readonly DependencyPropertyKey
              FavouriteToolsPropertyKey
            = DependencyProperty.RegisterReadOnly(
                  ExpressionExtensions.GetPropertyNameFromTypedExpression((ToolsPanelView x) => x.FavouriteTools),
                  typeof(ObservableCollection<ViewModelBase>),
                  typeof(ToolsPanelView),
                  new PropertyMetadata(new ObservableCollection<ViewModelBase>()));

        /// <summary>
        /// Gets FavouriteTools.
        /// </summary>
        public static readonly DependencyProperty FavouriteToolsProperty = FavouriteToolsPropertyKey.DependencyProperty;

        /// <summary>
        /// When a view model is set, index 0 is its MoreToolsToolsPanelViewModel and indexes 1
        /// onward are favourites, newest first; the insert and refill logic below depend on this
        /// layout.
        /// </summary>
        public ObservableCollection<ViewModelBase> FavouriteTools =>
            (ObservableCollection<ViewModelBase>)GetValue(FavouriteToolsProperty);


        /// <summary>
        /// Gets or sets FullHeight.
        /// </summary>
        public static readonly DependencyProperty FullHeightProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression((ToolsPanelView x) => x.FullHeight), typeof(double),
            typeof(ToolsPanelView), new PropertyMetadata(0.0));

        /// <summary>
        /// Written only by UpdateFullHeight, and only when the list has to be trimmed.
        /// </summary>
        public double FullHeight
        {
            get => (double)GetValue(FullHeightProperty);
            private set => SetValue( FullHeightProperty, value );
        }
        
        #endregion // Dependency Properties


        #region ** Events ** 
        /// <summary>
        /// Occurs when the list of favourite tools changes.
        /// </summary>
        public event Action FavouritesChanged;

        #endregion // Events 
        #region //// Constructors //// 
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolsPanelView"/> class.
        /// </summary>
        public ToolsPanelView()
        {
            // A WPF metadata default of a reference type is one instance shared by every control,
            // so each instance gets its own collection here.
            SetValue(FavouriteToolsPropertyKey, new ObservableCollection<ViewModelBase>());
            this.InitializeComponent();
            compositeDisposable.Add(Observable.FromEventPattern<DependencyPropertyChangedEventHandler,
                                DependencyPropertyChangedEventArgs>(
                                h => h.Invoke,
                                h => DataContextChanged += h,
                                h => DataContextChanged -= h).Subscribe(args => OnDataContextChanged(args.EventArgs)));
            ToolsPanelListView.SizeChanged += OnSizeChanged;
            compositeDisposable.Add(Observable.FromEventPattern<SizeChangedEventHandler,
                                SizeChangedEventArgs>(
                                h => h.Invoke,
                                h => ToolsPanelListView.SizeChanged += h,
                                h => ToolsPanelListView.SizeChanged -= h)
                                        .Subscribe(args => OnSizeChanged(args.Sender, args.EventArgs)));

        }
        #endregion // Constructors 
        
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
           UpdateFullHeight();
        }

        private void OnDataContextChanged(DependencyPropertyChangedEventArgs e)
        {
            var newViewModel = e.NewValue as ToolsPanelViewModel;

            // Any DataContext that is not a ToolsPanelViewModel, including null, empties the list
            // and detaches from the previous view model.
            if (newViewModel is null)
            {
                FavouriteTools.Clear();

                if (viewModel is not null)
                {
                    viewModel.FilteredFavouritesList.CollectionChanged -= FilteredFavouritesListOnCollectionChanged;
                    // Only the favourites subscription is disposed; the size and DataContext ones
                    // added in the constructor stay.
                    favouritesSubscription.Disposable = null;
                    viewModel = null;
                }

                return;

            }
            viewModel = newViewModel;
            // The list is rebuilt from scratch, so switching directly between two view models
            // leaves nothing from the first.
            FavouriteTools.Clear();
            FavouriteTools.Add(viewModel.MoreToolsToolsPanelViewModel);
            //copy list of favourites to ensure they are displayed in reverse order (latest ones shown first)
            var favouritesList =
                viewModel.FilteredFavouritesList.Reverse<MoreToolsViewModelBase>();
            foreach (var filteredFavorite in favouritesList)
            {
                FavouriteTools.Add(filteredFavorite);
            }
            var subscription = Observable.FromEventPattern<NotifyCollectionChangedEventHandler,
                                NotifyCollectionChangedEventArgs>(
                                h => h.Invoke,
                                h => newViewModel.FilteredFavouritesList.CollectionChanged += h,
                                h => newViewModel.FilteredFavouritesList.CollectionChanged -= h)
                            .Subscribe(args => FilteredFavouritesListOnCollectionChanged(args.Sender, args.EventArgs));
            // Replacing the SerialDisposable's content disposes any earlier favourites
            // subscription before this one takes over.
            favouritesSubscription.Disposable = subscription;
            newViewModel.ShouldDispose(subscription);

            // The constructor's subscriptions go to every view model that becomes the DataContext,
            // not only the first.
            foreach (var itemToDispose in compositeDisposable)
            {
                newViewModel.ShouldDispose(itemToDispose);
            }
        }

        private void FilteredFavouritesListOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    using (var enumerator = e.NewItems.OfType<ViewModelBase>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var vm = enumerator.Current;
                            // Index 0 holds the "more tools" entry, so new favourites go directly
                            // after it. Within one event, each item is inserted at 1 in turn, so
                            // the last item of a batch ends up first.
                            FavouriteTools.Insert(1, vm);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    using (var enumerator = e.OldItems.OfType<ViewModelBase>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var vm = enumerator.Current;
                            FavouriteTools.Remove(vm);
                        }
                    }

                    break;
                // Any other action, such as Reset, Replace or Move, clears the list back to the
                // "more tools" entry. UpdateFullHeight then refills it from the favourites list.
                default:
                    FavouriteTools.Clear();
                    if (viewModel is not null)
                    {
                        FavouriteTools.Add(viewModel.MoreToolsToolsPanelViewModel);
                    }

                    break;
            }

            // Runs after every change so that additions beyond the visible count are trimmed and
            // removals leave room to be refilled.
            UpdateFullHeight();
            FavouritesChanged?.Invoke();
        }

        /// <summary>
        /// This method updates the view when the size of the control changes
        /// </summary>
        private void UpdateFullHeight()
        {
            if (viewModel is null)
            {
                return;
            }
            // For example, with room for 6 entries and 8 entries listed, the last two (the oldest
            // favourites shown) are removed.
            int numberPerColumn = GetVisibleItemCount();

            if (FavouriteTools.Count > numberPerColumn)
            {
                while (FavouriteTools.Count > numberPerColumn)
                {
                    FavouriteTools.RemoveAt(FavouriteTools.Count - 1);
                }
                // Integer division: with 7 favourites, 7 / 2 + 1 = 4, so FullHeight is 4 item
                // heights.
                FullHeight = (viewModel.FilteredFavouritesList.Count / 2 + 1)*ToolsPanelPresenterItem.RequestedHeight;
            }

            else
            {
                // Count - 1 is the number of favourites shown, excluding the leading entry; a
                // refill is needed only if more favourites exist than are shown.
                if (FavouriteTools.Count < numberPerColumn && FavouriteTools.Count-1 < viewModel.FilteredFavouritesList.Count)
                {
                    var reverseCopyFaves = viewModel.FilteredFavouritesList.Reverse().ToList();
                    // Starting at Count - 1 in the reversed list picks the first favourite not yet
                    // shown, assuming the shown ones are its leading items. For example, with a
                    // limit of 6, a count of 3 and 5 favourites, indexes 2, 3 and 4 are added,
                    // reaching 6.
                    for (int i = FavouriteTools.Count-1; i < reverseCopyFaves.Count; i++)
                    {
                        if (FavouriteTools.Count >= numberPerColumn)
                        {
                            break;
                        }
                        
                        FavouriteTools.Add(reverseCopyFaves[i]);
                    }
                }
            }
        }


        public int GetVisibleItemCount()
        {
            // Whole rows of RequestedHeight that fit; for example, an ActualHeight of 130 with a
            // height of 40 gives 3 rows, so 6 entries are returned.
            int value = Convert.ToInt32(Math.Floor(ActualHeight / ToolsPanelPresenterItem.RequestedHeight));
            // A height that fits at most one row, including zero before layout, still yields 2
            // entries.
            if (value <= 1)
            {
                return 2;
            }

            return value * 2;
        }
    }
}
