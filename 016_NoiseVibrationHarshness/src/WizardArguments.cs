/*
 * A plain holder of settable references handed to the wizard: the vibration settings, powertrain
 * editor, analyser, vehicle types, and a function that yields the tach input type. Nothing is
 * validated, and each stays null until set.
 */
using System;
using Velbebex.Automotive.VehicleTypeDefinitions;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Views.PowertrainEditor;

internal class WizardArguments
{
    public IVibrationSettings VibrationSettings { get; set; }

    public IPowertrainEditor PowertrainEditor { get; set; }

    public Func<TachInputTypes> TachInputSource { get; set; }

    public VibrationAnalyser VibrationAnalyser { get; set; }

    public VehicleTypes VehicleTypes { get; set; }
}
