using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.BitStream;

/// <summary>
/// The awg logic low value view class.
/// </summary>
/// <seealso cref="UserControl"/>
internal sealed partial class AwgLogicLowValueView : UserControl
{
    /// <summary>
    /// Initialises a new instance of the <see cref="AwgLogicLowValueView"/> class.
    /// </summary>
    public AwgLogicLowValueView()
    {
        // Loads the companion XAML markup; without this call the low-level view stays empty and
        // its named elements remain null.
        InitializeComponent();
    }
}
