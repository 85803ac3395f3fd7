using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex;

partial class VehicleSelectionViewModel
{
    #region Event handlers

    /// <summary>
    /// Handles the <see cref="IModel.ModelChanged"/> event.
    /// </summary>
    /// <param name="sender">The object which sent the event.</param>
    /// <param name="e">The event argument.</param>
    private void ModelChanged(object? sender, EventArgs e)
    {
        // Setting make then model then code runs each cascade in turn; each step first resets the
        // lower levels to their first entries before this handler overwrites them with the model's
        // own values.
        SelectedMake = _powertrain.Model.Make;
        SelectedModel = _powertrain.Model.Name;
        // Engine and transmission codes are not restored here; after the model code cascade they
        // hold the first listed codes until TransmissionChanged, raised once the engine and
        // transmission are copied too, selects the current powertrain's own.
        SelectedModelCode = _powertrain.Model.Code;
    }

    /// <summary>
    /// Handles the <see cref="IEngine.EngineChanged"/> event.
    /// </summary>
    /// <param name="sender">The object which sent the event.</param>
    /// <param name="e">The event argument.</param>
    private void PowertrainChanged(object? sender, EventArgs e)
    {
        CylinderCount = _powertrain.Engine.CylinderCount;
        OnPropertyChanged(nameof(EngineConfiguration));
    }

    /// <summary>
    /// Handles the <see cref="IPulleyValues.PulleyValuesChanged"/> event.
    /// </summary>
    /// <param name="sender">The object which sent the event.</param>
    /// <param name="e">The event argument.</param>
    private void PulleyValuesMeasurementChanged(object? sender, EventArgs e)
    {
        PulleyMeasurementType = _powertrain.Engine.PulleyValues.PulleyValuesMeasurementType;
        CrankshaftPulley = _powertrain.Engine.PulleyValues.Crankshaft;
        WaterPumpPulley = _powertrain.Engine.PulleyValues.WaterPump;
        AlternatorPulley = _powertrain.Engine.PulleyValues.Alternator;
        PowerSteeringPumpPulley = _powertrain.Engine.PulleyValues.PowerSteering;
        AirCompressorPulley = _powertrain.Engine.PulleyValues.AirCompressor;
    }

    /// <summary>
    /// Handles the <see cref="ITransmission.TransmissionChanged"/> event.
    /// </summary>
    /// <param name="sender">The object which sent the event.</param>
    /// <param name="e">The event argument.</param>
    private void TransmissionChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(TransmissionDriveType));
        OnPropertyChanged(nameof(RoadSpeedWarningVisible));

        // Only codes listed for the selected model code are selected (the lists are empty during the
        // constructor's first sync). The engine code's cascade may load its first transmission's
        // powertrain, so the transmission code is read before it.
        string transmissionCode = _powertrain.Transmission.Code;
        if (_engineCodes.Contains(_powertrain.Engine.Code))
        {
            SelectedEngineCode = _powertrain.Engine.Code;
        }
        if (_transmissionCodes.Contains(transmissionCode))
        {
            SelectedTransmissionCode = transmissionCode;
        }

        TransferRatio = _powertrain.Transmission.TransferRatio;
        DifferentialRatio = _powertrain.Transmission.DifferentialRatio;
        FinalDriveRatio1To4 = _powertrain.Transmission.FinalDriveRatio1to4;
        FinalDriveRatio5To6 = _powertrain.Transmission.FinalDriveRatio5to6;

        // GearRatios may hold fewer than eight entries; unused gear slots are shown as 0.0, and
        // the change handlers ignore them since the index check against GearCount fails.
        int gearRatioCount = _powertrain.Transmission.GearRatios.Count;
        ObservableCollection<double> gearRatios = _powertrain.Transmission.GearRatios;

        // GearCount is announced before the ratios are assigned so bindings that hide unused gears
        // update before the ratio values do.
        OnPropertyChanged(nameof(GearCount));
        GearRatio1 = gearRatioCount >= 1 ? gearRatios[0] : 0.0;
        GearRatio2 = gearRatioCount >= 2 ? gearRatios[1] : 0.0;
        GearRatio3 = gearRatioCount >= 3 ? gearRatios[2] : 0.0;
        GearRatio4 = gearRatioCount >= 4 ? gearRatios[3] : 0.0;
        GearRatio5 = gearRatioCount >= 5 ? gearRatios[4] : 0.0;
        GearRatio6 = gearRatioCount >= 6 ? gearRatios[5] : 0.0;
        GearRatio7 = gearRatioCount >= 7 ? gearRatios[6] : 0.0;
        GearRatio8 = gearRatioCount >= 8 ? gearRatios[7] : 0.0;
    }

    /// <summary>
    /// Handles the <see cref="IPowertrain.TireChanged"/> event.
    /// </summary>
    /// <param name="sender">The object which sent the event.</param>
    /// <param name="e">The event argument.</param>
    private void TireChanged(object? sender, EventArgs e)
    {
        FrontTire = _powertrain.FrontTire;
        RearTire = _powertrain.RearTire;
    }
    #endregion

}
