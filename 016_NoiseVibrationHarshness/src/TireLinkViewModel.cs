/*
 * Links the rear tire of a shared powertrain to its front tire and exposes an editor for each
 * side. The link starts on when both tires are equal. While the link is on and SyncEnabled is
 * true, each front editor change copies the editor's tire to the rear. Turning the link off
 * restores the rear tire saved when it was turned on.
 */
using System.Runtime.CompilerServices;

using CommunityToolkit.Mvvm.ComponentModel;

using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;

internal partial class TireLinkViewModel : ObservableObject
{
    private readonly IPowertrain powertrain;

    private Tire? linkedTire;

    [ObservableProperty]
    private bool isLinked;

    private bool bound;

    private readonly TireEditorViewModel front;

    private readonly TireEditorViewModel rear;

    internal TireLinkViewModel(IPowertrain powertrain, TireEditorViewModel front, TireEditorViewModel rear)
    {
        this.powertrain = powertrain;
        this.front = front;
        this.rear = rear;

        if (this.powertrain.FrontTire.Equals(this.powertrain.RearTire))
        {
            // Setting IsLinked here runs OnIsLinkedChanged, which saves the current rear tire so a
            // later unlink can restore it.
            IsLinked = true;
        }

        FrontEditor.PropertyChanged += FrontPropertyChanged;
    }

    /// <summary>
    /// Defaults to false, so front edits are not copied to the rear until a caller enables syncing.
    /// </summary>
    public bool SyncEnabled
    {
        get => bound;
        set => bound = value;
    }

    public TireEditorViewModel FrontEditor
    {
        get => front;
    }

    public TireEditorViewModel RearEditor
    {
        get => rear;
    }

    private void FrontPropertyChanged(object? sender, System.EventArgs e)
    {
        if (SyncEnabled)
        {
            if (IsLinked)
            {
                powertrain.RearTire = FrontEditor.Tire!;
            }
        }
    }


    /// <summary>
    /// Linking saves the rear tire and replaces it with the front one. Unlinking restores the saved
    /// tire, and does nothing if no tire was saved.
    /// </summary>
    partial void OnIsLinkedChanged(bool value)
    {
        if (value)
        {
            linkedTire = powertrain.RearTire;
            powertrain.RearTire = powertrain.FrontTire;
        }
        else
        {
            if (linkedTire != null)
            {
                powertrain.RearTire = linkedTire;
            }
        }
    }
}
