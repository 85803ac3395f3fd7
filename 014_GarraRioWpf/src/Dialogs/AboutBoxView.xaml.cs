/*
 * Shows application and, when a device is connected, device details in a text block, and closes
 * itself through its view model. The constructor sets the button caption from the shared localizer
 * and listens for DataContextChanged. When the data context becomes an AboutBoxViewModel, the view
 * keeps it and fills the text block from the AppInfo iterator, which AppInfoText joins into one
 * string. The button click disposes the stored view model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Dialogs
{
    using AboutBoxViewModel = AboutBoxViewModel;

    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    internal sealed partial class AboutBoxView : UserControl
    {
        /// <summary>
        /// Static, so it is resolved once from the IoC container and shared by every instance of
        /// this view.
        /// </summary>
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("Localizer");

        /// <summary>
        /// Set only in OnDataContextChanged and null until then, so the click handler and
        /// AppInfoText need a data context to have been set first.
        /// </summary>
        private AboutBoxViewModel viewModel;

        public AboutBoxView()
        {
            this.InitializeComponent();
            this.SetLocalizedStrings();
            // The text block stays unfilled until a matching data context arrives through this
            // event.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void SetLocalizedStrings()
        {
            string undoText = localizer.GetString("OK");

            this.CheckForUpdates.Content = undoText;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Data contexts of any other type are ignored, so the previous view model and text are
            // kept.
            if (e.NewValue is AboutBoxViewModel viewModel)
            {
                this.viewModel = viewModel;
                this.TextBlock.Text = this.AppInfoText();
            }
        }

        /// <summary>
        /// The box's OK: its view model ends, so the lightbox closes.
        /// </summary>
        private void CheckForUpdatesOnClick(object sender, RoutedEventArgs e)
        {
            this.viewModel.Dispose();
        }

        /// <summary>
        /// Each line ends with a newline, and Trim drops the trailing one along with any blank last
        /// line, such as an empty firmware line.
        /// </summary>
        public string AppInfoText()
        {
            var info = new StringBuilder();
            foreach (var line in this.AppInfo())
            {
                info.AppendLine(line);
            }

            return info.ToString().Trim();
        }

        /// <summary>
        /// Lazy iterator that runs only as AppInfoText enumerates it. It yields three header lines,
        /// then a blank separator, then either the not-connected message or the device lines.
        /// </summary>
        private IEnumerable<string> AppInfo()
        {
            string productName = localizer.GetString("ProductName");
            this.SetLocalizedStrings();
            yield return string.Format(CultureInfo.CurrentCulture.NumberFormat, "{0} {1}", productName, localizer.GetString("ProductEdition"));

            yield return string.Format(localizer.GetString("UserInterfaceVersion"), Assembly.GetExecutingAssembly().GetName().Version);

            var copyrightAttribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            yield return copyrightAttribute?.Copyright;

            yield return "";

            if (!this.viewModel.Connected)
            {
                yield return localizer.GetString("NotConnectedToDevice");
                // Stops here, so no device fields are read from the view model when it is not
                // connected.
                yield break;
            }

            yield return string.Format("{0}: {1}", localizer.GetString("DeviceModel.lable"), this.viewModel.DeviceModel);
            yield return string.Format("{0}: {1}", localizer.GetString("SerialNumber.lable"), this.viewModel.SerialNumber);

            yield return string.Format("{0}: {1}", localizer.GetString("DriverVersion.label"), this.viewModel.DriverVersion);

            if (this.viewModel.HasExtendedInfo)
            {
                // Shows either the USB version or the port, never both.
                if (this.viewModel.IsUSBPort)
                {
                    yield return string.Format("{0}: {1}", localizer.GetString("USBVersion.label"), this.viewModel.USBVersion);
                }
                else
                {
                    yield return string.Format("{0}: {1}", localizer.GetString("Port.label"), this.viewModel.Port);
                }

                yield return string.Format("{0}: {1}", localizer.GetString("CalibrationDate.label"), this.viewModel.CalibrationDate);

                yield return string.Format("{0}: {1}", localizer.GetString("HardwareVersion.label"), this.viewModel.HardwareVersion);

                // Builds one line in which the first non-empty version gets the firmware label and
                // each later one is added after a comma. For example, FirmwareVersion "1.2" and
                // FpgaVersion "3" with the other two empty give "label: 1.2, 3".
                var sb = new StringBuilder();

                if (this.viewModel.FirmwareVersion != string.Empty)
                {
                    sb.Append(localizer.GetString("FirmwareVersion.label") + ": " + this.viewModel.FirmwareVersion);
                }

                if (!string.IsNullOrEmpty(this.viewModel.FpgaVersion))
                {
                    sb.Append(sb.Length > 0 ? ", " + this.viewModel.FpgaVersion : localizer.GetString("FirmwareVersion.label") + ": " + this.viewModel.FpgaVersion);
                }

                if (!string.IsNullOrEmpty(this.viewModel.FpgaVersion2))
                {
                    sb.Append(sb.Length > 0 ? ", " + this.viewModel.FpgaVersion2 : localizer.GetString("FirmwareVersion.label") + ": " + this.viewModel.FpgaVersion2);
                }

                if (!string.IsNullOrEmpty(this.viewModel.FrontPanelFirmwareVersion))
                {
                    sb.Append(sb.Length > 0 ? ", " + this.viewModel.FrontPanelFirmwareVersion : localizer.GetString("FirmwareVersion.label") + ": " + this.viewModel.FrontPanelFirmwareVersion);
                }

                yield return sb.ToString();
            }
        }
    }
}
