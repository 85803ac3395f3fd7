/*
 * Provides a base for controls that lay out generated buttons in a wrapping UniformGrid. The
 * content is an ItemsControl whose grid column count is bound to Columns. Three things call the
 * abstract RefreshState(true): setting Columns, setting ItemsSource, and any change to the current
 * collection. Derived classes are expected to rebuild the buttons through ClearItems and AddChild,
 * which keep ChildrenCount in step with the items.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ConverterSupport;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.MultiState
{
    internal abstract class WrappingMultiStateControl : UserControl, IWrappingMultiStateControl
    {
        /// <summary>
        /// The buttons' ItemsControl is the control's content from the start, its panel a UniformGrid
        /// of Columns columns, so the buttons are built whenever ItemsSource arrives.
        /// </summary>
        protected WrappingMultiStateControl()
        {
            var factory = new FrameworkElementFactory(typeof(UniformGrid));
            // Source = this makes Columns resolve on the control itself rather than on whatever
            // DataContext the grid inherits.
            factory.SetBinding(UniformGrid.ColumnsProperty, new Binding(nameof(this.Columns)) { Source = this });
            // ItemsSource of the ItemsControl is never set, and this matters. Children are added
            // through Items, and WPF rejects Items.Add while an ItemsSource is in use.
            this.Content = new ItemsControl { ItemsPanel = new ItemsPanelTemplate(factory) };
        }

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            ((Expression<Func<WrappingMultiStateControl, object>>)(control => control.Columns)).GetPropertyNameFromTypedExpression(),
            typeof(int), typeof(WrappingMultiStateControl), new PropertyMetadata(2, OnColumnsPropertyChanged));

        public int Columns
        {
            get
            {
                return (int)this.GetValue(ColumnsProperty);
            }
            set
            {
                this.SetValue(ColumnsProperty, value);
            }
        }

        private static void OnColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WrappingMultiStateControl control)
            {
                // A change in the column count forces a full refresh with resizing.
                control.RefreshState(true);
            }
        }

        /// <summary>
        /// No change callback is registered. Only ClearItems and AddChild write this property.
        /// </summary>
        public static readonly DependencyProperty ChildrenCountProperty = DependencyProperty.Register(
            ((Expression<Func<WrappingMultiStateControl, object>>)(control => control.ChildrenCount)).GetPropertyNameFromTypedExpression(),
            typeof(int), typeof(WrappingMultiStateControl), new PropertyMetadata(0, null));

        public int ChildrenCount
        {
            get
            {
                return (int)this.GetValue(ChildrenCountProperty);
            }
            set
            {
                this.SetValue(ChildrenCountProperty, value);
            }
        }

        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register(
            ((Expression<Func<WrappingMultiStateControl, object>>)(control => control.ButtonHeight)).GetPropertyNameFromTypedExpression(),
            typeof(double), typeof(WrappingMultiStateControl), new PropertyMetadata(double.NaN, null));

        public double ButtonHeight
        {
            get
            {
                return (double)this.GetValue(ButtonHeightProperty);
            }
            set
            {
                this.SetValue(ButtonHeightProperty, value);
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            ((Expression<Func<WrappingMultiStateControl, object>>)(wrapping => wrapping.ItemsSource)).GetPropertyNameFromTypedExpression(),
            typeof(INotifyCollectionChanged), typeof(WrappingMultiStateControl), new PropertyMetadata(null, OnItemsSourceChanged));

        public INotifyCollectionChanged ItemsSource
        {
            get
            {
                return (INotifyCollectionChanged)this.GetValue(ItemsSourceProperty);
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is WrappingMultiStateControl control))
            {
                return;
            }

            // The old collection is unhooked first. After that, a replaced collection no longer
            // triggers refreshes and no longer holds a reference to this control through the
            // handler.
            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= control.OnItemsSourceCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += control.OnItemsSourceCollectionChanged;
            }

            // The refresh also runs when the new value is null, so the buttons get rebuilt for an
            // empty source.
            control.RefreshState(true);
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change action, whether add, remove, move, replace or reset, leads to the same
            // full refresh.
            this.RefreshState(true);
        }

        public abstract void RefreshState(bool forceResize = true);

        /// <summary>
        /// Does nothing if the content is not an ItemsControl, leaving ChildrenCount unchanged.
        /// </summary>
        protected void ClearItems()
        {
            var itemscontrol = this.Content as ItemsControl;
            if (itemscontrol is null)
            {
                return;
            }

            // Otherwise there might be memory-leaks due to keeping references to removed elements
            foreach (var item in itemscontrol.Items.Cast<DependencyObject>())
            {
                BindingOperations.ClearAllBindings(item);
            }

            itemscontrol.Items.Clear();
            this.ChildrenCount = 0;
        }

        /// <summary>
        /// Adds to the ItemsControl the constructor makes the content, before or after it is in the
        /// visual tree.
        /// </summary>
        protected void AddChild(UIElement element)
        {
            // The count is read before the item is added. For example, with 3 children it reads 3,
            // adds the fourth and then stores 4.
            var count = this.ChildrenCount;
            ((ItemsControl)this.Content).Items.Add(element);
            this.ChildrenCount = count + 1;
        }
    }
}
