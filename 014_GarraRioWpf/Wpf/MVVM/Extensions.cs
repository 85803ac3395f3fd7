using System;
using System.ComponentModel;
using System.Globalization;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.WPF.Extensions
{
    /// <summary>
    /// A program text that a binding follows: <see cref="Text"/> (also as <see cref="Format"/>, for
    /// texts that are formats) is the text under the key in the culture chosen, told again each time
    /// the culture changes, until disposed.
    /// </summary>
    internal sealed class LocalizedData : INotifyPropertyChanged, IDisposable
    {
        private readonly string _key;
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly IDisposable _cultureChanged;

        public LocalizedData(string key)
        {
            _key = key ?? string.Empty;
            _cultureChanged = _localizer.CultureChanged.Subscribe(new CultureObserver(this));
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text => _key.Length == 0 ? string.Empty : _localizer.GetString(_key);

        public string Format => Text;

        /// <inheritdoc />
        public void Dispose() => _cultureChanged.Dispose();

        private sealed class CultureObserver : IObserver<CultureInfo>
        {
            private readonly LocalizedData _owner;

            public CultureObserver(LocalizedData owner) => _owner = owner;

            public void OnNext(CultureInfo value) => _owner.PropertyChanged?.Invoke(_owner, new PropertyChangedEventArgs(string.Empty));

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }

    /// <summary>
    /// The language the program's windows are shown in.
    /// </summary>
    internal static class I18nManager
    {
        /// <summary>
        /// The prefix of the titles and buttons of confirmations: the user interface's language, e.g. "en-GB ".
        /// </summary>
        public static string GetLanguageForTitleAndButtons() => CultureInfo.CurrentUICulture.Name + " ";
    }
}
