/*
 * Lists items in ContainerListViewItem containers and keeps a collection-changed handler attached
 * only to the current ItemsSource, moving it whenever the source is replaced.
 */
namespace ConverterSupport;

using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Tells designers and tools that ItemContainerStyle targets ContainerListViewItem, matching the
/// containers GetContainerForItemOverride creates.
/// </summary>
[StyleTypedProperty(Property = "ItemContainerStyle",
    StyleTargetType = typeof(ContainerListViewItem))]
internal sealed class ContainerListView : ListView
{
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new ContainerListViewItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is ContainerListViewItem;
    }

    protected override void OnItemsSourceChanged(IEnumerable? oldValue, IEnumerable? newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);
        // Detaching first stops a replaced source from raising events into this view; sources
        // without change notification are skipped.
        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= OnItemsCollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += OnItemsCollectionChanged;
        }
    }

    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
    }
}
