using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.BitStream;

/// <summary>
/// The awg logic high value view class.
/// </summary>
/// <seealso cref="UserControl"/>
internal sealed partial class AwgLogicHighValueView : UserControl
{
    /// <summary>
    /// Initialises a new instance of the <see cref="AwgLogicHighValueView"/> class.
    /// </summary>
    public AwgLogicHighValueView()
    {
        // Loads the companion XAML markup; without this call the high-level view stays empty and
        // its named elements remain null.
        InitializeComponent();
    }
}
