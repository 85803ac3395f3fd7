using Velbebex.MVVM.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static Velbebex.MVVM.Extensions.ExpressionExtensions;

// Namespace to make this control specific to the GarraRio application.
namespace GarraRio.Wpf.Controls.MultiState
{
    /// <summary>
    /// The Multi-State button row.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(MultiStateRowItem))]
    internal sealed class MultiStateButtonRow : ListBox
    {
        #region Private members

        /// <summary>
        /// Horizontal by default. Each container copies this value when it is created.
        /// </summary>
        public static readonly DependencyProperty PanelOrientationProperty
            = DependencyProperty.Register(GetPropertyNameFromTypedExpression<MultiStateButtonRow>(p => p.PanelOrientation),
                                          typeof(Orientation),
                                          typeof(MultiStateButtonRow),
                                          new FrameworkPropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty BottomBorderProperty
            = DependencyProperty.Register(GetPropertyNameFromTypedExpression<MultiStateButtonRow>(p => p.BottomBorder),
                                          typeof(bool),
                                          typeof(MultiStateButtonRow),
                                          new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty RightBorderProperty
            = DependencyProperty.Register(GetPropertyNameFromTypedExpression<MultiStateButtonRow>(p => p.RightBorder),
                                          typeof(bool),
                                          typeof(MultiStateButtonRow),
                                          new FrameworkPropertyMetadata(false));

        
        /// <summary>
        /// This value is passed to each container as its HorizontalContentAlignment. The default is
        /// Left.
        /// </summary>
        public static readonly DependencyProperty HorizontalButtonContentAlignmentProperty
            = DependencyProperty.Register(GetPropertyNameFromTypedExpression<MultiStateButtonRow>(p => p.HorizontalButtonContentAlignment),
                                          typeof(HorizontalAlignment),
                                          typeof(MultiStateButtonRow),
                                          new UIPropertyMetadata(HorizontalAlignment.Left));

        #endregion Private members

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiStateButtonRow" /> class.
        /// </summary>
        public MultiStateButtonRow()
        {
            var factory = new FrameworkElementFactory(typeof(StackPanel));
            factory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // The binding to PanelOrientation on this row supplies the panel's orientation. The
            // Horizontal value set above matches the property's default.
            factory.SetBinding(StackPanel.OrientationProperty, new Binding()
            {
                Path = new PropertyPath(GetPropertyNameFromTypedExpression<MultiStateButtonRow>(r => r.PanelOrientation)),
                Source = this
            });
            // Selection follows the items view's CurrentItem, which ItemsCollectionChanged
            // compares against SelectedItem.
            IsSynchronizedWithCurrentItem = true;
            ItemsPanel = new ItemsPanelTemplate(factory);
            // This is set on the factory after the template is built. It must still happen before
            // the template is first used, because WPF seals the factory at that point.
            factory.SetValue(Panel.IsItemsHostProperty, true);
        }

        /// <summary>
        /// Returns a <see cref="MultiStateRowItem"/> that is used as the container of a <see cref="MultiStateRowItemBase"/> for layout.
        /// </summary>
        /// <returns>
        /// A new <see cref="MultiStateRowItem"/> that is the container that bears the item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // The row's settings are copied into each container only when it is created. Changing
            // PanelOrientation, the borders or the alignment later does not update containers that
            // already exist.
            return new MultiStateRowItem
            {
                PanelOrientation = this.PanelOrientation,
                HorizontalContentAlignment = this.HorizontalButtonContentAlignment,
                BottomBorder = this.BottomBorder,
                RightBorder = this.RightBorder
            };
        }

        /// <summary>
        /// Determines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>
        /// True if the item is (or is eligible to be) its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already MultiStateRowItemBase are used as their own containers, so
            // GetContainerForItemOverride never runs for them and they do not get the row's border
            // and alignment values.
            return item is MultiStateRowItemBase;
        }
        #endregion Public methods

        #region Public members

        /// <summary>
        /// Gets or sets the panel orientation.
        /// </summary>
        public Orientation PanelOrientation
        {
            get { return (Orientation)GetValue(PanelOrientationProperty); }
            set { SetValue(PanelOrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets a boolean value that denotes whether a bottom border is to be shown.
        /// </summary>
        public bool BottomBorder
        {
            get { return (bool)GetValue(BottomBorderProperty); }
            set { SetValue(BottomBorderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a boolean value that denotes whether a right border is to be shown.
        /// </summary>
        public bool RightBorder
        {
            get { return (bool)GetValue(RightBorderProperty); }
            set { SetValue(RightBorderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a object that represents the horizontal OSD Button Content Alignment.
        /// </summary>
        public HorizontalAlignment HorizontalButtonContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalButtonContentAlignmentProperty); }
            set { SetValue(HorizontalButtonContentAlignmentProperty, value); }
        }
        #endregion Public members

        #region Protected methods

        /// <summary>
        /// Handler for when the Items source changes.
        /// </summary>
        /// <param name="oldValue">The previous value of the items source object.</param>
        /// <param name="newValue">The new value of the items source object.</param>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // The base call goes first so the items view is attached to the new source before the
            // handlers change.
            base.OnItemsSourceChanged(oldValue, newValue);

            // Unhook the previous source first so that a collection that is set again or swapped
            // out never raises ItemsCollectionChanged more than once per change.
            INotifyCollectionChanged? oldCollectionChanged = oldValue as INotifyCollectionChanged;
            if (oldCollectionChanged != null)
            {
                oldCollectionChanged.CollectionChanged -= ItemsCollectionChanged;
            }
            INotifyCollectionChanged? newCollectionChanged = newValue as INotifyCollectionChanged;
            if (newCollectionChanged != null)
            {
                newCollectionChanged.CollectionChanged += ItemsCollectionChanged;
            }
        }
        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Handles the CollectionChanged event of the Items
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset is skipped, and so is the case where the selection already matches the view's
            // current item; only then is the selected container re-marked so it stays highlighted
            // after items are added.
            if (e.Action != NotifyCollectionChangedAction.Reset &&
                SelectedItem != Items.CurrentItem)
            {
                // ContainerFromItem returns null while the new item's container has not been
                // generated yet; the pattern match then skips it, and it also skips containers
                // that are not MultiStateRowItemBase.
                if (ItemContainerGenerator.ContainerFromItem(SelectedItem) is MultiStateRowItemBase container)
                {
                    container.IsSelected = true;
                }
            }
        }
        #endregion Private methods
    }
}
