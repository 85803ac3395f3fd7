using Velbebex.MVVM.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;

namespace GarraRio.Wpf.OptionsPanel;

using Velbebex.ViewModels.MoreTools.OptionsPanel;

/// <summary>
/// An options panel control that exposes a collection of tool groups.
/// </summary>
internal class MoreToolsOptionsPanelControl : OptionPanelControl
{
    /// <summary>
    /// The SourceItems dependency property.
    /// </summary>
    public static readonly DependencyProperty SourceItemsProperty =
    DependencyProperty.Register(((Expression<Func<MoreToolsOptionsPanelControl, object>>)(x => x.SourceItems)).GetPropertyNameFromTypedExpression(), typeof(ObservableCollection<MoreToolsGroupViewModel>), typeof(MoreToolsOptionsPanelControl), new PropertyMetadata(OnSourceItemsChanged));

    /// <summary>
    /// Gets or sets the collection of tool groups shown by the panel.
    /// </summary>
    public ObservableCollection<MoreToolsGroupViewModel> SourceItems
    {
        get
        {
            return (ObservableCollection<MoreToolsGroupViewModel>)this.GetValue(SourceItemsProperty);
        }

        set
        {
            this.SetValue(SourceItemsProperty, value);
        }
    }

    /// <summary>
    /// A null value or a value of another type is ignored, so clearing SourceItems never reaches
    /// the virtual handler.
    /// </summary>
    private static void OnSourceItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MoreToolsOptionsPanelControl control)
        {
            if (e.NewValue is ObservableCollection<MoreToolsGroupViewModel> collection)
            {
                // Passes only non-null collections to the instance handler, which derived panels
                // override to rebuild their content.
                control.OnSourceItemsChanged(collection);
            }
        }
    }

    /// <summary>
    /// On Items Source Changed
    /// </summary>
    /// <param name="items">the new items</param>
    protected virtual void OnSourceItemsChanged(ObservableCollection<MoreToolsGroupViewModel> items)
    {
    }
}
