using System;
using System.ComponentModel;
using System.Reactive.Linq;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.WPF.Extensions
{
    /// <summary>
    /// The text of one key, for a view to bind to: it tells its bindings again when the user's culture
    /// changes. The views bind to it as their element calls it: <see cref="Text"/>, <see cref="Title"/>,
    /// <see cref="Format"/>.
    /// </summary>
    public sealed class LocalizedData : INotifyPropertyChanged, IDisposable
    {
        private readonly string _key;
        private readonly Localizer _localizer;
        private readonly IDisposable _cultureChanges;

        public LocalizedData(string key)
        {
            _key = key;
            _localizer = VelbebexIoC.Default.Resolve<Localizer>();
            _cultureChanges = _localizer.CultureChanged.Skip(1).Subscribe(_ => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text => _localizer.GetString(_key);

        public string Title => Text;

        public string Format => Text;

        public void Dispose()
        {
            _cultureChanges.Dispose();
        }
    }
}
