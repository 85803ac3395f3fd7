/*
 * Hosts the entry rows and relays focus between them: OnFocusPassed lists the row views under
 * EntryCollection, picks the one whose Index equals the event's ItemIndex, and passes the event's
 * Delete flag to its SetDelete.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    internal sealed partial class DigitalTriggerEntryView : UserControl
    {
        public DigitalTriggerEntryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 当定义用于传递焦点的自定义事件时引发。查找下一个焦点并运行方法以将焦点传递给该位置。
        /// </summary>
        private void OnFocusPassed(object sender, ItemRoutedEventArgs e)
        {
            //为获得焦点的下一个条目获取索引值
            var entryList = VisualTreeSearch.ListDescendantsOfType<DigitalTriggerEntryItemView>(EntryCollection);
            var nextIndex = e.ItemIndex;
            var indexedEntry = entryList.FirstOrDefault(i => i.Index.Equals(nextIndex));

            var shouldDelete = e.Delete;

            // When no row has that index, nothing happens and focus stays where it was.
            indexedEntry?.SetDelete(shouldDelete);
        }
    }
}
