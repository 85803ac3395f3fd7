using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;

namespace GarraRio.Wpf.OptionsPanel;

using static Properties.Resources;

/// <summary>
/// Interaction logic for MaskOptionsPanelView.xaml
/// </summary>
internal sealed partial class MaskOptionsPanelView : OptionPanelControl
{
    /// <summary>
    /// Instance field, so each panel resolves its own localizer when it is constructed.
    /// </summary>
    private readonly Localizer _ = VelbebexIoC.Default.Resolve<Localizer>(ConverterSupport.StringVault.GetString(16269));

    /// <summary>
    /// Initializes a new instance of the <see cref="MaskOptionsPanelView"/> class.
    /// </summary>
    public MaskOptionsPanelView()
    {
        this.InitializeComponent();
        // Subscribed after InitializeComponent, so the handler runs only for data context changes
        // made after the layout has loaded.
        this.DataContextChanged += this.OnDataContextChanged;
    }

    /// <summary>
    /// Updates the title and the channel name when a new model has been selected.
    /// </summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">The event data.</param>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Runs before the type check, so the title is reset even when the new context is null or
        // not a mask model. The placeholder is filled with an empty string.
        this.Title = string.Format(_.GetString(nameof(MaskOptionsPanelTitle)), string.Empty);
        if (e.NewValue is Velbebex.ViewModels.OptionsPanel.MaskOptionsPanelViewModel model)
        {
            // When the new context is not a mask model, ChannelName keeps the value from the
            // previous model.
            this.ChannelName = model.ChannelName;
        }
    }
}
