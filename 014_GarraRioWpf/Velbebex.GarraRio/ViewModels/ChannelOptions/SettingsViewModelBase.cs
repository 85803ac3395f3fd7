using System;
using System.Runtime.CompilerServices;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A view model whose properties are settings of the scope model: a change is stored in the model, told to
    /// the views, and followed by <see cref="OnSettingChanged"/> (e.g. sending the settings to the device).
    /// </summary>
    public abstract partial class SettingsViewModelBase : ViewModelBase
    {
        /// <summary>Stores <paramref name="value"/> through <paramref name="store"/> when it differs from <paramref name="current"/>.</summary>
        /// <returns>True when the setting changed.</returns>
        protected bool SetSetting<T>(T value, Action<T> store, T current, [CallerMemberName] string name = null)
        {
            if (Equals(value, current))
                return false;
            store(value);
            RaisePropertyChanged(name);
            OnSettingChanged();
            return true;
        }

        /// <summary>What follows each change of a setting.</summary>
        protected virtual void OnSettingChanged()
        {
        }
    }
}
