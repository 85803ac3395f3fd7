using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex;

partial class VehicleSelectionViewModel
{
    #region Partial methods

    /// <summary>
    /// Handles selected vehicle transmission code change to (potentially) change the vehicle state.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnSelectedTransmissionCodeChanged(string? value)
    {
        UpdateSelectedModel();
    }

    /// <summary>
    /// Handles selected vehicle engine code change to (potentially) change the vehicle state.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnSelectedEngineCodeChanged(string? value)
    {
        _transmissionCodes.Clear();
        _transmissionCodes.AddRange(_powertrainCollection.GetTransmissionCodes(SelectedEngineCode, SelectedModelCode));
        // Indexing the first entry throws if no transmission code exists for this engine and model
        // code.
        SelectedTransmissionCode = TransmissionCodes[0];

        // This call repeats the lookup already made by the transmission code setter when that
        // value changed, but still runs when it did not.
        UpdateSelectedModel();
    }

    /// <summary>
    /// Handles selected vehicle model code change to change the available vehicle engine codes and to (potentially) change the vehicle state.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnSelectedModelCodeChanged(string? value)
    {
        _engineCodes.Clear();
        // The model code is queried together with the model name, so a code shared by several
        // models yields only the engine codes of the selected model.
        _engineCodes.AddRange(_powertrainCollection.GetEngineCodes(SelectedModelCode, SelectedModel));
        SelectedEngineCode = EngineCodes[0];
        UpdateSelectedModel();
    }

    /// <summary>
    /// Handles selected vehicle model change to change the available vehicle model codes and to (potentially) change the vehicle state.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnSelectedModelChanged(string? value)
    {
        // The option store is resolved on every change; the make, model and year are only
        // persisted when the matching key already exists.
        MelnoZa.Common.Interfaces.ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();

        if (options.Contains("vehicle.model"))
        {
            options.Option("vehicle.model").Value = SelectedModel;
        }

        _modelCodes.Clear();
        _modelCodes.AddRange(_powertrainCollection.GetModelCodes(SelectedMake, SelectedModel));
        // Assigning the first code cascades down to engine and transmission codes before
        // UpdateSelectedModel runs here.
        SelectedModelCode = ModelCodes[0];
        UpdateSelectedModel();
    }

    /// <summary>
    /// Handles selected vehicle make change to change the available vehicle models and to (potentially) change the vehicle state.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnSelectedMakeChanged(string? value)
    {
        MelnoZa.Common.Interfaces.ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();

        if (options.Contains("vehicle.make"))
        {
            options.Option("vehicle.make").Value = SelectedMake;
        }

        _models.Clear();
        _models.AddRange(_powertrainCollection.GetModels(SelectedMake));
        // Changing the make always resets the model to the first listed one, discarding any model
        // set just before.
        SelectedModel = Models[0];
        UpdateSelectedModel();
    }

    /// <summary>
    /// Handles a change to the vehicle year.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnYearChanged(int value)
    {
        MelnoZa.Common.Interfaces.ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();

        if (options.Contains("vehicle.year"))
        {
            options.Option("vehicle.year").Value = value;
        }

        // The year is written to the model but does not take part in powertrain matching.
        _powertrain.Model.Year = value;
    }

    /// <summary>
    /// Updates the crankshaft pulley.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnCrankshaftPulleyChanged(double value)
    {
        _powertrain.Engine.PulleyValues.Crankshaft = value;
    }

    /// <summary>
    /// Updates the water pump pulley.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnWaterPumpPulleyChanged(double value)
    {
        _powertrain.Engine.PulleyValues.WaterPump = value;
    }

    /// <summary>
    /// Updates the alternator pulley.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnAlternatorPulleyChanged(double value)
    {
        _powertrain.Engine.PulleyValues.Alternator = value;
    }

    /// <summary>
    /// Updates the power steering pump pulley.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnPowerSteeringPumpPulleyChanged(double value)
    {
        _powertrain.Engine.PulleyValues.PowerSteering = value;
    }

    /// <summary>
    /// Updates the air compressor pulley.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnAirCompressorPulleyChanged(double value)
    {
        _powertrain.Engine.PulleyValues.AirCompressor = value;
    }

    /// <summary>
    /// Updates the cylinder count.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnCylinderCountChanged(int value)
    {
        _powertrain.Engine.CylinderCount = value;
    }

    /// <summary>
    /// Updates the differential ratio.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnDifferentialRatioChanged(double value)
    {
        _powertrain.Transmission.DifferentialRatio = value;
    }

    /// <summary>
    /// Updates the transfer ratio.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnTransferRatioChanged(double value)
    {
        _powertrain.Transmission.TransferRatio = value;
    }

    /// <summary>
    /// Updates the final drive ratio1to4.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnFinalDriveRatio1To4Changed(double value)
    {
        _powertrain.Transmission.FinalDriveRatio1to4 = value;
    }

    /// <summary>
    /// Updates the final drive ratio5to6.
    /// </summary>
    /// <param name="value">The value.</param>
    partial void OnFinalDriveRatio5To6Changed(double value)
    {
        _powertrain.Transmission.FinalDriveRatio5to6 = value;
    }

    /// <summary>
    /// Handles a change to the pulley values measurement.
    /// </summary>
    partial void OnPulleyMeasurementTypeChanged(PulleyValuesMeasurementType value)
    {
        _powertrain.Engine.PulleyValues.PulleyValuesMeasurementType = value;
    }

    /// <summary>
    /// Handles a change to gear ratio 1.
    /// </summary>
    partial void OnGearRatio1Changed(double value)
    {
        // Gear ratios beyond the transmission's gear count are kept only in the view model and
        // never reach the model.
        if (GearCount >= 1)
        {
            // Writing only a changed value avoids a collection change notification for an edit
            // that would not alter the ratio.
            if (_powertrain.Transmission.GearRatios[0] != value)
            {
                _powertrain.Transmission.GearRatios[0] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 2.
    /// </summary>
    partial void OnGearRatio2Changed(double value)
    {
        if (GearCount >= 2)
        {
            if (_powertrain.Transmission.GearRatios[1] != value)
            {
                _powertrain.Transmission.GearRatios[1] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 3.
    /// </summary>
    partial void OnGearRatio3Changed(double value)
    {
        if (GearCount >= 3)
        {
            if (_powertrain.Transmission.GearRatios[2] != value)
            {
                _powertrain.Transmission.GearRatios[2] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 4.
    /// </summary>
    partial void OnGearRatio4Changed(double value)
    {
        if (GearCount >= 4)
        {
            if (_powertrain.Transmission.GearRatios[3] != value)
            {
                _powertrain.Transmission.GearRatios[3] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 5.
    /// </summary>
    partial void OnGearRatio5Changed(double value)
    {
        if (GearCount >= 5)
        {
            if (_powertrain.Transmission.GearRatios[4] != value)
            {
                _powertrain.Transmission.GearRatios[4] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 6.
    /// </summary>
    partial void OnGearRatio6Changed(double value)
    {
        if (GearCount >= 6)
        {
            if (_powertrain.Transmission.GearRatios[5] != value)
            {
                _powertrain.Transmission.GearRatios[5] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 7.
    /// </summary>
    partial void OnGearRatio7Changed(double value)
    {
        if (GearCount >= 7)
        {
            if (_powertrain.Transmission.GearRatios[6] != value)
            {
                _powertrain.Transmission.GearRatios[6] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to gear ratio 8.
    /// </summary>
    partial void OnGearRatio8Changed(double value)
    {
        if (GearCount >= 8)
        {
            if (_powertrain.Transmission.GearRatios[7] != value)
            {
                _powertrain.Transmission.GearRatios[7] = value;
            }
        }
    }

    /// <summary>
    /// Handles a change to the front tire.
    /// </summary>
    partial void OnFrontTireChanged(Tire value)
    {
        _powertrain.FrontTire = value;
        // The tire size is persisted at once through the collection, so every tire change,
        // including the initial sync, writes it out.
        PowertrainCollection.WriteFrontTireSize(_powertrain);
    }

    /// <summary>
    /// Handles a change to the rear tire.
    /// </summary>
    partial void OnRearTireChanged(Tire value)
    {
        _powertrain.RearTire = value;
        PowertrainCollection.WriteRearTireSize(_powertrain);
    }
    #endregion
}
