using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex.Automotive.OBD;

using System;
using System.Collections.Generic;
using System.Xml;

using TSWizards;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    /// <summary>
    /// Delegate method signature to call when a car is selected.
    /// </summary>
    /// <param name="car"></param>
    public delegate void SelectedVehicleChanged(IPowertrain car);

    /// <summary>
    /// A UI for a Vibration Analysiser that provides the ability to setup a powertrain.
    /// </summary>
    public interface IPowertrainEditor: IVciStateMachineStateListener
    {
        /// <summary>
        /// Name of this PowerTrain
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Are we enabled?
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Select a powertrain to use.
        /// </summary>
        /// <param name="car"></param>
        void SelectPowertrain(IPowertrain car);

        /// <summary>
        /// Get the wizard stages.
        /// </summary>
        /// <param name="moveToTab"></param>
        /// <param name="controller"></param>
        /// <returns></returns>
        IEnumerable<BaseStep> GetWizardStages(Action<NVHTab> moveToTab, ITachController controller);

        /// <summary>
        /// Load from XML.
        /// </summary>
        /// <param name="rootNode"></param>
        void LoadXml(XmlNode rootNode);

        /// <summary>
        /// Save.
        /// </summary>
        /// <param name="writer"></param>
        void SaveXml(XmlWriter writer);

        /// <summary>
        /// Dispose.
        /// </summary>
        void DisposeWizardStages();

        /// <summary>
        /// For the VIN Wizard, or even be able to diagnose and refresh a vehicle.
        /// In protocol switching environments, we may need more than one.
        /// </summary>
        /// <param name="diagnosticDeviceDecoder"></param>
        void SetVciCommunicationsHandler(VciCommunicationHandler diagnosticDeviceDecoder);
    }
}
