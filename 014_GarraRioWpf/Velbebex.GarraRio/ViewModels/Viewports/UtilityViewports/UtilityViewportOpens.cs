using System;
using System.Collections.Specialized;
using NorleFen.Viewports.Enums;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// The utility views that open as something is added to the view model behind them, on the program's scope
    /// display: the measurements' grid as a measurement is added, the mask editor as a mask is, a decoder's
    /// table as the serial-decoding wizard sets the decoder up, and the AWG editor as the generator's wave becomes
    /// the arbitrary one. The registrations hand each view model here as
    /// they make it.
    /// </summary>
    public static class UtilityViewportOpens
    {
        public static MeasurementsViewModel ShowOnAdd(MeasurementsViewModel measurements)
        {
            OnAdded(measurements.MainGrid.AllLozenges, added => Display.ShowUtility(ViewportMemberType.Measurements, () => new MeasurementsMemberHeaderViewModel(measurements.MainGrid)));
            return measurements;
        }

        public static MasksViewModel ShowOnAdd(MasksViewModel masks)
        {
            OnAdded(masks.Masks, added => Display.ShowUtility(ViewportMemberType.Masks, () => new MasksMemberHeaderViewModel(masks)));
            return masks;
        }

        /// <summary>Each decoder's table has a view of its own, titled with the decoder's name.</summary>
        public static SerialDecodingWizardViewModel ShowOnAdd(SerialDecodingWizardViewModel wizard)
        {
            OnAdded(wizard.Tables, added => Display.MainGrid.Add(new SerialDecodingTableMemberHeaderViewModel((SerialDecodingTableViewModel)added)));
            return wizard;
        }

        public static SignalGeneratorOptionsViewModel ShowOnArbitrary(SignalGeneratorOptionsViewModel generator)
        {
            generator.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(generator.WaveType) && generator.WaveType == SignalGeneratorWaveType.Arbitrary)
                    Display.ShowUtility(ViewportMemberType.Awg, () => new AwgMemberHeaderViewModel(VelbebexIoC.Default.Resolve<AwgViewModel>()));
            };
            return generator;
        }

        private static MainViewportGridViewModel Display => VelbebexIoC.Default.Resolve<MainViewportGridViewModel>();

        private static void OnAdded(INotifyCollectionChanged items, Action<object> show)
        {
            items.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (var added in e.NewItems)
                        show(added);
            };
        }
    }
}
