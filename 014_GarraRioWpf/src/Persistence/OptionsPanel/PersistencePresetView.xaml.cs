/*
 * Code-behind that only builds the persistence preset view.
 */
#nullable enable
using System.Windows.Controls;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

internal sealed partial class PersistencePresetView
{
    public PersistencePresetView()
    {
        this.InitializeComponent();
    }
}
