/*
 * Code-behind for one digital pin item. The constructor fixes the pin settings popup's options,
 * the mouse handler passes the click to that popup, and the Loaded handler anchors the popup to
 * the settings button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins
{
    /// <summary>
    /// Interaction logic for DigitalPinsItemView.xaml
    /// </summary>
    internal sealed partial class DigitalPinsItemView : UserControl
    {
        public DigitalPinsItemView()
        {
            InitializeComponent();

            // The popup is fixed in size and has an empty literal title rather than a resource id;
            // it takes activation when shown.
            PinSettingsPopup.CanMaximize         = false;
            PinSettingsPopup.CanPopOut           = false;
            PinSettingsPopup.PopupTitle          = "";
            PinSettingsPopup.TitleIsResourceId   = false;
            PinSettingsPopup.UseParentWidth      = false;
            PinSettingsPopup.ActivateWhenShowing = true;
        }

		private void EditPinSettings(object sender, MouseButtonEventArgs e)
        {
            PinSettingsPopup.HandleParentClick(e);
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
		}

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var ancestor = new PopupParent(SettingsButton);

            // Two placements at zero offset, both relative to the settings button: left edges
            // aligned, or the popup's top at the button's bottom.
            PinSettingsPopup.Positions = new List<IPopupPosition>
            {
                new PopupPosition(ancestor, 0)
                {
                    ParentRelation = PopupRelation.Left,
                    ChildRelation  = PopupRelation.Left
                },
                new PopupPosition(ancestor, 0)
                {
                    ParentRelation = PopupRelation.Bottom,
                    ChildRelation  = PopupRelation.Top
                }
            };

            PinSettingsPopup.UpdatePosition();
        }
	}
}
