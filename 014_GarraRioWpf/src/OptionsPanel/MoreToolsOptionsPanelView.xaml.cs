/*
 * Reorders the tool groups received through SourceItems into the read-only ArrangedItems property
 * and sets a localized panel title. When SourceItems is assigned, the list is split into a first
 * half and a second half, and the two halves are interleaved. The order is rebuilt only when the
 * SourceItems property itself is replaced, not when items are added to or removed from the
 * existing collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Extensions;
using System.Windows;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using System;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRio.Wpf.OptionsPanel
{
    internal sealed partial class MoreToolsOptionsPanelView : MoreToolsOptionsPanelControl
    {
        protected static readonly Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>(@"Velbebex.ViewModels.MoreTools.OptionsPanel.MoreToolsOptionsPanelViewModel");
        
        #region ArrangedItems Dependency Property

        private static readonly DependencyPropertyKey ArrangedItemsPropertyKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<MoreToolsOptionsPanelView>(_ => _.ArrangedItems), typeof(ObservableCollection<MoreToolsGroupViewModel>), typeof(MoreToolsOptionsPanelView), new PropertyMetadata(new ObservableCollection<MoreToolsGroupViewModel>()));

        public static readonly DependencyProperty ArrangedItemsProperty = ArrangedItemsPropertyKey.DependencyProperty;

        #endregion

        #region Properties
        
        public ObservableCollection<MoreToolsGroupViewModel> ArrangedItems
        {
            get { return (ObservableCollection<MoreToolsGroupViewModel>)GetValue(ArrangedItemsProperty); }
        }

        #endregion

        public MoreToolsOptionsPanelView()
        {
            InitializeComponent();

            Title = ResourceLocalizer.GetString("OptionsPanel_AutomatedMeasurements_Label_Title");
        }

        
        protected override void OnSourceItemsChanged(ObservableCollection<MoreToolsGroupViewModel> items)
        {
            if (items == null) return;

            var newItems = new List<MoreToolsGroupViewModel>();
            // The first half holds the larger share when the count is odd, for example 5 items
            // gives 3 and 4 items gives 2. An empty list gives 0, so ArrangedItems becomes empty.
            var columns = (int)Math.Ceiling(items.Count / 2.0);

            for (var i = 0; i < columns; i++)
            {
                newItems.Add(items[i]);
            }

            var p = 1;

            for (var i = columns; i < items.Count; i++)
            {
                // Items are inserted at positions 1, 3, 5 and so on, or added at the end. For
                // items a to e, the result is a, d, b, e, c.
                if (p < newItems.Count)
                {
                    newItems.Insert(p, items[i]);
                }
                else
                {
                    newItems.Add(items[i]);
                }

                p = p + 2;
            }

            // A new collection is stored through the private key because the property is read-only
            // to callers.
            SetValue(ArrangedItemsPropertyKey, new ObservableCollection<MoreToolsGroupViewModel>(newItems));
        }
    }
}
