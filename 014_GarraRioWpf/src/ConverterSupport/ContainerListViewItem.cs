/*
 * Serves as the item container type that ContainerListView creates.
 */
namespace ConverterSupport;

using System.Windows;
using System.Windows.Controls;

internal sealed class ContainerListViewItem : ListViewItem
{
}
