using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using BalancingLibrary;
using BalancingLibrary.Config;
using Velbebex;

/// <summary>
/// A balancing control
/// </summary>
public abstract class BalancingPrintController : PrintControllerBase, IBalanceHost
{
    /// <summary>
    /// Returns the balance config that is used by default.
    /// </summary>
    protected virtual IBalanceConfig DefaultBalanceConfig
    {
        get { return BalanceConfigDefaults.CreateDefault(); }
    }

    /// <summary>
    /// Listens to shown event triggers the config dialog.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BalanceControlShown(object sender, EventArgs e)
    {
        var loadedConfigs = LoadConfigs();

        // The category dialog is built only when the bundled categories load; otherwise it stays
        // null.
        BalanceDialog baseDialog = (loadedConfigs != null) ? new CategoryBalanceDialog(loadedConfigs, this._balanceControl, this) : null;
        // Seeds the config dialog with the current config, or with the default when none is set
        // yet.
        BalanceDialog newBaseDialog = new ConfigBalanceDialog(_balanceControl.Config == null ? DefaultBalanceConfig : _balanceControl.Config.Config);

        // The category dialog takes precedence whenever it exists.
        BalanceDialog activeDialog = baseDialog ?? newBaseDialog;

        // Starting at Retry makes the loop show a dialog at least once.
        var result = DialogResult.Retry;
        while (result == DialogResult.Retry)
        {
            result = activeDialog.ShowDialog(this._balanceControl);

            if (result == DialogResult.Retry)
            {
                // Retry swaps in a config dialog seeded with whatever the active dialog had
                // chosen.
                newBaseDialog = new ConfigBalanceDialog(activeDialog.Config);
                activeDialog = newBaseDialog;
            }
            else if (result == DialogResult.OK)
            {
                this._balanceControl.SetConfig(activeDialog.Config);
            }
            else
            {
                // Cancelling the config dialog goes back to the category dialog if one exists;
                // only otherwise is the config cleared.
                if (activeDialog is ConfigBalanceDialog && baseDialog != null)
                {
                    activeDialog = baseDialog;
                    result = DialogResult.Retry;
                }
                else
                {
                    this._balanceControl.SetConfig(null);
                }
            }

        }

        // Calibration needs a strobe config.
        btzCalibrate.Enabled = this._balanceControl.Config != null &&
                                       activeDialog.Config is IStrobeBalanceConfig;
        btzConfig.Enabled = !(this._balanceControl.Config == null);
    }
    /// <summary>
    /// Loads the list of BalanceCategories from resources
    /// </summary>
    /// <returns></returns>
    private IEnumerable<BalancingCategory> LoadConfigs()
    {
        try
        {
            // A null stream returns null, so the caller falls back to the default config dialog.
            using (var stream = Resources.LoadDataStream("BalanceConfigs", true))
            {
                //stream == null -> Is true if Exception in Load,
                //Is expected if "BalanceConfigs" is not in Resources
                if (stream == null)
                    return null;
                var serializer = new XmlSerializer(typeof(List<BalancingCategory>));
                // The as-cast gives null if the root is not a category list, which also falls
                // back.
                return serializer.Deserialize(stream) as List<BalancingCategory>;
            }
        }
        catch (ArgumentException)
        {
            //This should only happen if the Resources has no DataStream
            //with the specified name. In this case default config should be used.
        }
        return null;
    }

    private bool _configDialogShown;

    /// <summary>
    /// Return the control object
    /// </summary>
    public override System.Windows.Forms.Control Control
    {
        get
        {
            lock (syncLock)
            {
                // Only the first read of Control runs the dialog loop; the lock keeps concurrent
                // reads from overlapping.
                if (!_configDialogShown)
                {
                    _configDialogShown = true;
                    BalanceControlShown(this, EventArgs.Empty);
                }
                if (converter != null && this._balanceControl.Config != null)
                {
                    // The converter is applied only when both a converter and a chosen config
                    // exist.
                    this._balanceControl.Config.Controller.Converter = converter;
                }
                return this._balanceControl;
            }
        }
    }

    /// <summary>
    /// get if the converter should be shown
    /// </summary>
    public override bool ConverterSupported
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// get if printing can be done
    /// </summary>
    public override bool PrintingSupported
    {
        get
        {
            return this._balanceControl.Config != null && this._balanceControl.Config.PrintingSupported;
        }
    }

    /// <summary>
    /// Get wether Data can be printet
    /// </summary>
    public override bool HasData
    {
        get
        {
            return this._balanceControl.Config != null && this._balanceControl.Config.HasPrintData;
        }
    }

    /// <summary>
    /// Abort
    /// </summary>
    public override void Abort()
    {
        // The measurement is stopped before the config is cleared, because the controller is
        // reached through the config.
        if (this._balanceControl.Config != null)
        {
            if (this._balanceControl.Config.Controller != null) 
                this._balanceControl.Config.Controller.Stop();
            this._balanceControl.SetConfig(null);
        }
        this._balanceControl.Dispose();

        //Abort Automotive Control Base
        base.Abort();
    }

    /// <summary>
    /// Called when configuration button is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btzConfig_Click(object sender, EventArgs e)
    {
        IStrobeBalanceConfig config = _balanceControl.Config.Config as IStrobeBalanceConfig;
        // The CalibrateConfig check keeps a config from being wrapped twice.
        if(config != null && !(config is CalibrateConfig))
        {
            //If the config is not already a calibrate config make it calibratable
            _balanceControl.SetConfig(new CalibrateConfig(_balanceControl, config, _balanceControl.SetConfig));
        }
    }

    /// <summary>
    /// Called when calibration is done and the dialog is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btzCalibrate_Click(object sender, EventArgs e)
    {
        // A calibration wrapper is unwrapped back to its strobe config; any other config is
        // reapplied as is.
        CalibrateConfig config = _balanceControl.Config.Config as CalibrateConfig;
        //If the Calibration dialog was opened reset the config
        //configurated in the calibration dialog
        if (config != null)
            _balanceControl.SetConfig(config.ToIStrobeBalanceConfig());
        //Set the old config
        else _balanceControl.SetConfig(_balanceControl.Config.Config);
    }
}
