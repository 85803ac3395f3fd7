using System;
using System.IO;

using NoiseVibrationHarshness;
using NoiseVibrationHarshness.VibrationSettings;

using FileExportFormat = MelnoZa.Common.FileExportFormat;
using FileExportSupport = MelnoZa.Common.FileExportSupport;

/// <summary>
/// This refresh hook deliberately does nothing, for when no refresh work is required.
/// </summary>
internal class NoOpAnalysisHook : IRefreshable
{
    public void Refresh()
    {
    }
}

/// <summary>
/// On refresh, this restores some settings to their defaults, but only for the VE_NvhStatic OEM
/// variant.
/// </summary>
internal class VariantSettingsResetter : IRefreshable
{
    private readonly VibrationAnalyser va;
    private IVibrationSettings aVibrationSettings;
    private bool isVariant;

    internal VariantSettingsResetter( IVibrationSettings aVibrationSettings, VibrationAnalyser va )
    {
        this.va = va;
        // The variant is read once at construction; later changes to the settings' variant are not
        // picked up.
        this.IsOemVariant = aVibrationSettings.FeaturesLookupBehavior.Variant == Velbebex.Devices.OemType.VE_NvhStatic;

        this.Settings = aVibrationSettings;
    }

    public IVibrationSettings Settings
    {
        get => aVibrationSettings;
        set => aVibrationSettings = value;
    }

    public bool IsOemVariant
    {
        get => isVariant;
        set => isVariant = value;
    }

    public void Refresh()
    {
        if( IsOemVariant )
        {
            // A freshly built settings object supplies the default values that are copied below.
            var aDefaultValuesVibrationSettings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings( new FeaturesLookupBehaviour() );

            Settings.AdvancedMode = aDefaultValuesVibrationSettings.AdvancedMode;
            Settings.EnableNvhWizard = aDefaultValuesVibrationSettings.EnableNvhWizard;
            Settings.CalculateRoadSpeed = aDefaultValuesVibrationSettings.CalculateRoadSpeed;
            Settings.ObdLoggingEnabled = aDefaultValuesVibrationSettings.ObdLoggingEnabled;
            // Advanced options are reset in place rather than replaced, so existing references to
            // them stay valid.
            Settings.AdvancedOptions.Reset();
        }
    }
}

/// <summary>
/// Offers the signal history for export as an ATFX file.
/// </summary>
internal class AtfxFileExporter : FileExportSupport
{
    private readonly VibrationAnalyser va;

    public AtfxFileExporter( VibrationAnalyser a )
    {
        this.va = a;
        var exportFormat = new FileExportFormat( NoiseVibrationHarshness.Properties.Resources.AtfxFile, "atfx" );
        SupportedExportFormats.Add( exportFormat );
    }

    /// <summary>
    /// Export some file type, determined by the export format parameter.
    /// </summary>
    /// <param name="aActualFilename">Output file name.</param>
    /// <param name="aSelectedExportFormat">Export format file extension.</param>
    /// <param name="aShowSaveFileDialog">True if you wish for an export file save dialog to be shown, if not then false.</param>
    public override void Export( string aActualFilename, FileExportFormat aSelectedExportFormat, bool aShowSaveFileDialog )
    {
        // Other formats are ignored silently; only the "atfx" extension, matched
        // case-insensitively, triggers an export.
        if( string.Compare( aSelectedExportFormat.FileFormatExtension, "atfx", StringComparison.OrdinalIgnoreCase ) == 0 )
        {
            // The binary data file sits beside the export with the same name and a .bin extension,
            // for example run.atfx beside run.bin.
            var aFilePath = Path.ChangeExtension( aActualFilename, "bin" );
            WriteAtfx( aActualFilename, aFilePath, aShowSaveFileDialog );
        }
    }

    /// <summary>
    /// Exports the signal history to an atfx file.
    /// </summary>
    /// <param name="aExportFileName">Output file name.</param>
    /// <param name="aBinaryFileName">Bin file name to be added to the atfx file.</param>
    /// <param name="aShowSaveFileDialog">True if you wish for an export file save dialog to be shown, if not then false.</param>
    public void WriteAtfx( string aExportFileName, string aBinaryFileName, bool aShowSaveFileDialog )
    {
        var exporter = new AtfxExporter( aShowSaveFileDialog, va, va.InterfaceManager, va.VibrationSettings, aExportFileName, aBinaryFileName );
        exporter.ExportAtfx();
    }
}
