/*
 * Shows a single-choice list whose item containers are ChoicePresenterItem objects. When items are
 * added to the bound collection, it makes sure the selected item's container is marked as
 * selected. The constructor allows only one selection and ties it to the collection view's current
 * item. OnItemsSourceChanged moves the CollectionChanged subscription from the old source to the
 * new one, and EnsureSelectionCorrectness handles only Add notifications.
 */
using ConverterSupport;
using GarraRio.Wpf.Controls.MultiState;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls.MultiState {
    [StyleTypedProperty( Property = "ItemContainerStyle", StyleTargetType = typeof( ChoicePresenterItem ) )]
    internal sealed class ChoicePresenter : ListView {
        public ChoicePresenter() {
            SelectionMode = SelectionMode.Single;
            IsSynchronizedWithCurrentItem = true;
        }

        protected override DependencyObject GetContainerForItemOverride() {
            return new ChoicePresenterItem();
        }

        /// <summary>
        /// An item that already is a ChoicePresenterItem is shown as it is, so no extra container
        /// is created around it.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride( object item ) {
            return item is ChoicePresenterItem;
        }

        protected override void OnItemsSourceChanged( IEnumerable oldValue, IEnumerable newValue ) {
            base.OnItemsSourceChanged( oldValue, newValue );

            // Unsubscribing from the old source stops it from calling this handler after the
            // source has been replaced.
            if( oldValue is INotifyCollectionChanged oldCollection ) {
                oldCollection.CollectionChanged -= EnsureSelectionCorrectness;
            }

            if( newValue is INotifyCollectionChanged newCollection ) {
                newCollection.CollectionChanged += EnsureSelectionCorrectness;
            }
        }

        private void EnsureSelectionCorrectness( object sender, NotifyCollectionChangedEventArgs args ) {
            var isNotAdd = args.Action != NotifyCollectionChangedAction.Add;
            var selectionDiffers = !Equals( SelectedItem, Items.CurrentItem );

            if( isNotAdd || !selectionDiffers ) {
                return;
            }

            // ContainerFromItem gives null when no container exists yet, so the pattern test fails
            // and nothing changes.
            if( ItemContainerGenerator.ContainerFromItem( SelectedItem ) is ChoiceItemBase item ) {
                item.IsSelected = true;
            }
        }
    }

    internal sealed class ChoicePresenterItem : ChoiceItemBase {
        public ChoicePresenterItem() {
        }
    }
}
