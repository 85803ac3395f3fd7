using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>
    /// Picks a colour: one of the palette's, or any the user mixes (the view's colour dialog sets
    /// <see cref="Color"/>). Each new colour is handed to the owner at once.
    /// </summary>
    public sealed partial class ColorViewModel : ViewModelBase
    {
        private readonly Action<Color> _colorChanged;
        private Color _color;

        public ColorViewModel(Color color, IReadOnlyList<Color> palette, Action<Color> colorChanged)
        {
            _color = color;
            Palette = palette;
            _colorChanged = colorChanged;
            SelectColor = new RelayCommand<object>(parameter =>
            {
                if (parameter is Color color)
                {
                    Color = color;
                }
            }, parameter => parameter is Color);
        }

        public IReadOnlyList<Color> Palette { get; }

        public Color Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    _colorChanged?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Takes the palette colour given as the parameter.
        /// </summary>
        public ICommand SelectColor { get; }
    }
}
