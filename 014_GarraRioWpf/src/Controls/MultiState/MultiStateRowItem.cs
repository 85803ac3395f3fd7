/*
 * Shows a string taken from DataContext as the item's Content, either as it is or replaced by a
 * localized object whose resource id is built from ResourceIdFormat and that string. A non-string
 * DataContext clears Content and drops the culture subscription. The single subscription in
 * _labelSubscription re-runs CreateLabel on the synchronizer's main scheduler whenever the culture
 * changes. It is dropped on Unloaded and restored on Loaded while DataContext is still a string.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.Controls.MultiState
{
    internal class MultiStateRowItem : MultiStateRowItemBase
    {
        /// <summary>
        /// Resolved once for the type from the IoC container and shared by every instance, it
        /// supplies the scheduler that culture callbacks are observed on.
        /// </summary>
        protected static readonly ISynchronizer Synchronizer =
            VelbebexIoC.Default.Resolve<ISynchronizer>();

        internal static readonly DependencyProperty PanelOrientationProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItem>(obj => obj.PanelOrientation),
            typeof(Orientation),
            typeof(MultiStateRowItem),
            new PropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty BottomBorderProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItem>(obj => obj.BottomBorder),
            typeof(Boolean),
            typeof(MultiStateRowItem),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty RightBorderProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItem>(obj => obj.RightBorder),
            typeof(Boolean),
            typeof(MultiStateRowItem),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ResourceIdFormatProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItem>(o => o.ResourceIdFormat),
            typeof(String),
            typeof(MultiStateRowItem),
            new PropertyMetadata(null, OnResourceIdFormatChanged));
        /// <summary>
        /// Null means there is no subscription, and both SubscribeToCulture and the Loaded handler
        /// test for this to avoid making a second one.
        /// </summary>
        private IDisposable _labelSubscription;

        public MultiStateRowItem()
        {
            // The culture subscription lives only while the item is loaded; it is restored and the
            // label rebuilt when the item is loaded again.
            Loaded += (sender, args) =>
            {
                // This skips items without string data, as well as items that DataContextChanged
                // already subscribed before Loaded fired.
                if (DataContext is String && _labelSubscription == null)
                {
                    SubscribeToCulture();
                    this.CreateLabel();
                }
            };
            Unloaded += (sender, args) =>
            {
                _labelSubscription?.Dispose();
                _labelSubscription = null;
            };
            DataContextChanged += (sender, args) =>
            {
                if (!(args.NewValue is String item))
                {
                    // Item keeps its old value, and only Content and the subscription are cleared.
                    // An item that never had a string does nothing here.
                    if (Item != null)
                        this.RemoveLabel();

                    return;
                }

                Item = item;
                SubscribeToCulture();
                this.CreateLabel();
            };
        }

        private void SubscribeToCulture()
        {
            if (_labelSubscription == null)
            {
                // ObserveOn moves the CreateLabel call onto Synchronizer.MainScheduler, so Content
                // is set there rather than on the thread that raised CultureChanged.
                _labelSubscription = Localizer.CultureChanged.ObserveOn(Synchronizer.MainScheduler).Subscribe(c => { this.CreateLabel(); });
            }
        }

        public Orientation PanelOrientation
        {
            get => (Orientation)GetValue(PanelOrientationProperty);
            set => SetValue(PanelOrientationProperty, value);
        }

        public Boolean BottomBorder
        {
            get => (Boolean)GetValue(BottomBorderProperty);
            set => SetValue(BottomBorderProperty, value);
        }

        public Boolean RightBorder
        {
            get => (Boolean)GetValue(RightBorderProperty);
            set => SetValue(RightBorderProperty, value);
        }

        /// <summary>
        /// Hides the base member with a string-typed one, which is set only from
        /// DataContextChanged.
        /// </summary>
        public new String Item { get; protected set; }

        private static void OnResourceIdFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiStateRowItem)d).CreateLabel();
        }

        private void CreateLabel()
        {
            if (ResourceIdFormat != null && Item != null)
            {
                try
                {
                    // For example, the format "State_{0}" with Item "Open" gives the resource id
                    // "State_Open".
                    String resourceId = String.Format(ResourceIdFormat, Item);
                    this.Content = Localizer.GetObject(resourceId);
                }
                catch (FormatException)
                {
                    // A format with a placeholder that has no argument, such as "{1}" with only
                    // one value, throws FormatException, and the raw Item is shown instead.
                    this.Content = Item;
                }
            }
            else
            {
                // When there is no format or no item yet, Content shows Item directly, which may
                // be null.
                this.Content = Item;
            }
        }


        private void RemoveLabel()
        {
            _labelSubscription?.Dispose();
            _labelSubscription = null;
            // Content is cleared even though Item keeps its value.
            this.Content = null;
        }

        public String ResourceIdFormat
        {
            get => (String)GetValue(ResourceIdFormatProperty);
            set => SetValue(ResourceIdFormatProperty, value);
        }
    }
}
