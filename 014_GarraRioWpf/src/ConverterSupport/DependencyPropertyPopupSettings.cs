/*
 * Popup settings that extend the base settings with one settable callback taking a popup window
 * and a dependency property.
 */
using System;
using Velbebex.Services.PopupService;
using System.Windows;

namespace ConverterSupport
{
    internal sealed class DependencyPropertyPopupSettings : PopupSettingsBase
    {
        public Action<GarraRio.Wpf.Helpers.PopupService.PopupWindow, DependencyProperty> PropertyChangedCallback { get; set; }

        public DependencyPropertyPopupSettings()
        {
        }

        /// <summary>
        /// Passes the given settings to the base constructor, but the callback stays null here
        /// until it is assigned.
        /// </summary>
        public DependencyPropertyPopupSettings(IPopupSettings settings) : base(settings)
        {
        }
    }
}
