/*
 * Provides the base for balancing plugins: it hosts a GenericBalancingUI, adds a tools menu with
 * options, calibrate and reset entries, runs the balance-configuration dialog and passes the
 * converter on to the UI's analyser. The first read of Control runs OnManualBalanceClick, whose
 * chosen configuration goes to ui.SetConfig; afterwards the calibrate and reset entries are
 * enabled by whether an analyser exists. Setting Converter re-hooks the Disconnected handler and
 * tells ConverterChanged subscribers, and a disconnect sets the converter back to null through the
 * same setter. Abort stops the analyser, cancels an open dialog, disposes the UI and sets
 * disposed, after which the dialog method returns at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using NorleFen.Resources;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using ToolStripItem = System.Windows.Forms.ToolStripItem;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace PropshaftBalancing
{
    public abstract class BaseBalancePlugin : MelnoZaPlugin, IConverterChanged, IPropshaftBalancingPlugin
    {
        /// <summary>
        /// Guards the Control getter; the subscriber list has its own lock, converterChangedLocker.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Created with the plugin and disposed in Abort; its Analyser stays null until a
        /// configuration has been applied through SetConfig.
        /// </summary>
        private readonly GenericBalancingUI ui = new GenericBalancingUI();
        private readonly IMelnoZaPluginDescriptor descriptor;
        private readonly ToolStripItem calibrateToolStripItem;
        private readonly ToolStripItem freeRunToolStripItem;
        private readonly object converterChangedLocker = new object();
        private IConverter converter;
        private Action<IConverter> converterChanged;
        private IBalanceConfig config;
        private bool disposed;
        private bool selectionShown;
        /// <summary>
        /// Non-null only while OnManualBalanceClick is running, so Abort can cancel a dialog that
        /// is still open.
        /// </summary>
        private IBalanceDialog balanceSelection;

        protected BaseBalancePlugin(IMelnoZaPluginDescriptor descriptor)
        {
            this.descriptor = descriptor;
            // Kept in a field so its Enabled state can be set after each dialog closes.
            this.calibrateToolStripItem = new ToolStripMenuItem(Resources.CaptionCalibrate, null, this.OnCalibrateClick);
            this.freeRunToolStripItem = new ToolStripMenuItem(Resources.CaptionReset, null, this.OnFreeRunClick);

            Menu = new ToolStripMenuItem(Resources.BaseBalancePluginToolsMenu);
            // The options entry is not kept in a field and is never disabled by this class.
            Menu.DropDownItems.Add(Resources.CaptionOptions, null, this.OnManualBalanceClick);
            Menu.DropDownItems.Add(this.calibrateToolStripItem);
            Menu.DropDownItems.Add(this.freeRunToolStripItem);
        }
        /// <summary>
        /// Adding a handler at once invokes every subscriber, not only the new one, with the
        /// current converter (possibly null), so a late subscriber still learns the current state.
        /// </summary>
        public event Action<IConverter> ConverterChanged
        {
            add
            {
                lock (converterChangedLocker)
                {
                    this.converterChanged += value;
                }
                // Runs after the add lock is released; OnConverterChanged takes the same lock
                // again to invoke.
                this.OnConverterChanged(this.converter);
            }
            remove
            {
                lock (converterChangedLocker)
                {
                    if (this.converterChanged != null)
                    {
                        this.converterChanged -= value;
                    }
                }
            }
        }
        
        /// <summary>
        /// The first read of Control opens the balance-selection dialog before the UI comes back,
        /// so the getter blocks until the user closes it; later reads return the UI as is.
        /// </summary>
        public override Control Control
        {
            get
            {
                lock (this.locker)
                {
                    if (!this.selectionShown)
                    {
                        this.selectionShown = true;
                        this.OnManualBalanceClick(this, EventArgs.Empty);
                    }
                    // Pushed again on each read because the analyser may have been created by the
                    // dialog after the converter was set.
                    if (this.converter != null && this.ui.Analyser != null)
                    {
                        this.ui.Analyser.Controller.Converter = this.converter;
                    }
                    return this.ui;
                }
            }
        }

        public override bool ConverterSupported
        {
            get { return true; }
        }
        public override IMelnoZaPluginDescriptor Descriptor
        {
            get { return this.descriptor; }
        }
        public override bool PrintingSupported
        {
            // False while no configuration has produced an analyser.
            get { return this.ui.Analyser != null && this.ui.Analyser.PrintingSupported; }
        }
        public override bool HasData
        {
            get { return (this.ui.Analyser != null && this.ui.Analyser.HasPrintData); }
        }
        public override MelnoZaPrintDocument PrintDocument
        {
            get
            {
                // Null when there is no analyser or it has nothing to print, and the property then
                // returns null.
                Printing.IBalancingPrintResult printResult = this.ui.Analyser?.PrintResult;
                if (printResult != null)
                {
                    return new Printing.BalancingPrintDocument(printResult);
                }
                return null;
            }
        }

        public override IConverter Converter
        {
            set
            {
                // Unhook the old converter first so its later Disconnected event cannot null out
                // the new one.
                if (this.converter != null)
                {
                    this.converter.Disconnected -= this.OnDisconnected;
                }

                // Subscribers hear the new value before the field is updated.
                this.OnConverterChanged(value);

                this.converter = value;
                if (this.converter != null)
                {
                    this.converter.Disconnected += this.OnDisconnected;
                }

                // With a null value the analyser's controller is not touched, so it keeps whatever
                // converter it had.
                if (value == null)
                {
                    return;
                }
                
                if (this.ui.Analyser != null) 
                {
                    this.ui.Analyser.Controller.Converter = value;
                }
            }
        }

        protected virtual IBalanceConfig DefaultBalanceConfig => StandardBalancingConfigurations.Default;

        /// <summary>
        /// The order is: stop the controller and clear the config, cancel a dialog still in
        /// progress, dispose the UI, then mark the plugin disposed.
        /// </summary>
        public override void Abort()
        {
            if (this.ui.Analyser != null)
            {
                this.ui.Analyser.Controller?.Stop();
                this.ui.SetConfig(null);
            }

            this.balanceSelection?.Cancel();
            this.ui.Dispose();
            this.disposed = true;
            base.Abort();
        }

        /// <summary>
        /// Nothing to stop here; the analyser's controller is stopped in Abort.
        /// </summary>
        protected override void StopCollecting()
        {
            
        }

        protected virtual void OnConverterChanged(IConverter obj)
        {
            lock (this.converterChangedLocker)
            {
                // Handlers run while the lock is held, so adding or removing a handler on another
                // thread waits until they finish.
                this.converterChanged?.Invoke(obj);
            }
        }
        
        /// <summary>
        /// Returns null when the "BalanceConfigs" resource is missing or ArgumentException is
        /// thrown; otherwise it returns the deserialised category list.
        /// </summary>
        private static IEnumerable<BalancingCategory> GetCategories()
        {
            try
            {
                using (var stream = AppResources.GetResourceStream("BalanceConfigs", true))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    var serialiser = new XmlSerializer(typeof (List<BalancingCategory>));
                    // The "as" cast yields null when the XML does not give a
                    // List<BalancingCategory>.
                    return serialiser.Deserialize(stream) as List<BalancingCategory>;
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    
        private void OnManualBalanceClick(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            var categories = GetCategories();
            // The OEM dialog exists only when categories loaded; the default dialog starts from
            // the analyser's current config, or DefaultBalanceConfig when there is no analyser
            // yet.
            IBalanceDialog oemSelection = categories != null
                ? new OemBalanceSelection(categories, this.ui, this.config, this)
                : null;
            IBalanceDialog defaultSelection = new BalanceSelection(this.ui.Analyser == null ? this.DefaultBalanceConfig : this.ui.Analyser.Config);
            
            this.balanceSelection = oemSelection ?? defaultSelection;
            var result = DialogResult.Retry;
            // Example: OEM dialog returns Retry, so a default dialog opens seeded with its config;
            // Cancel there returns to the OEM dialog; OK on it applies the config and ends the
            // loop. Any other result clears the config and ends it.
            while (result == DialogResult.Retry)
            {
                // Checked on each pass so an Abort during the loop stops further dialogs from
                // opening.
                if (this.disposed)
                {
                    return;
                }
                result = this.balanceSelection.ShowDialog(this.ui);
                if (result == DialogResult.Retry)
                {
                    this.balanceSelection = new BalanceSelection(this.balanceSelection.Config);
                }
                else if (result == DialogResult.OK)
                {
                    this.ui.SetConfig(this.balanceSelection.Config);
                }
                else if (this.balanceSelection is BalanceSelection && oemSelection != null)
                {
                    this.balanceSelection = oemSelection;
                    result = DialogResult.Retry;
                }
                else
                {
                    this.ui.SetConfig(null);
                }
            }

            // Remembered and handed to the next OemBalanceSelection as its starting config.
            this.config = this.balanceSelection.Config;
            // Calibration needs an analyser and a strobe configuration; reset needs only an
            // analyser.
            this.calibrateToolStripItem.Enabled = this.ui.Analyser != null && this.balanceSelection.Config is IStrobeBalanceConfig;
            this.freeRunToolStripItem.Enabled = this.ui.Analyser != null;
            // Cleared so Abort has no dialog to cancel once selection has finished.
            this.balanceSelection = null;
        }
        private void OnDisconnected(object sender, EventArgs e)
        {
            // Goes through the setter so the handler is removed and subscribers are notified with
            // null.
            this.Converter = null;
        }
        private void OnCalibrateClick(object sender, EventArgs e)
        {
            // Analyser is read directly; this entry is enabled only if an analyser existed when
            // the last dialog closed.
            var speedProtImbConfig = this.ui.Analyser.Config as IStrobeBalanceConfig;
            if (speedProtImbConfig != null)
            {
                // A config that is already a CalibrateConfig is not wrapped again; the wrapper
                // gets ui.SetConfig as a callback so it can apply configs itself.
                if (!(speedProtImbConfig is CalibrateConfig))
                {
                    this.ui.SetConfig(new CalibrateConfig(this.ui, speedProtImbConfig, this.ui.SetConfig));
                }
            }
        }
        private void OnFreeRunClick(object sender, EventArgs e)
        {
            // Reset unwraps a calibrate config back to its strobe config, and otherwise applies
            // the current config again.
            this.ui.SetConfig(
                this.ui.Analyser.Config is CalibrateConfig calibrateConfig
                    ? calibrateConfig.ToIStrobeBalanceConfig()
                    : this.ui.Analyser.Config);
        }
    }
}
