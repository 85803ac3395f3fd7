using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.MVVM.Base;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// One advanced option of a decoder: its header and the decode engine's option it sets in the decoder's
    /// settings. Until it is set the engine takes the plug-in's own value, which the option shows.
    /// </summary>
    public abstract partial class AdvancedOptionViewModelBase : ViewModelBase
    {
        private readonly SerialDecoderSettings _settings;

        protected AdvancedOptionViewModelBase(string header, string key, SerialDecoderSettings settings)
        {
            Header = header;
            Key = key;
            _settings = settings;
        }

        public string Header { get; }

        /// <summary>The key of the engine's option.</summary>
        public string Key { get; }

        /// <summary>The option's text in the settings; null while it is not set.</summary>
        protected string Text
        {
            get => _settings.Options.TryGetValue(Key, out string text) ? text : null;
            set
            {
                _settings.Options[Key] = value;
                RaisePropertyChanged(string.Empty);
            }
        }
    }

    /// <summary>
    /// An option with a value of its own type, written in the settings as text.
    /// </summary>
    public abstract partial class AdvancedOptionViewModelBase<T> : AdvancedOptionViewModelBase
    {
        private readonly T _default;
        private readonly Func<string, T> _read;
        private readonly Func<T, string> _write;

        protected AdvancedOptionViewModelBase(string header, string key, SerialDecoderSettings settings, T defaultValue, Func<string, T> read, Func<T, string> write)
            : base(header, key, settings)
        {
            _default = defaultValue;
            _read = read;
            _write = write;
        }

        public T Value
        {
            get => Text == null ? _default : _read(Text);
            set => Text = _write(value);
        }
    }

    /// <summary>An option that is on or off (the inversion).</summary>
    public sealed partial class BoolAdvancedOptionViewModel : AdvancedOptionViewModelBase<bool>
    {
        public BoolAdvancedOptionViewModel(string header, string key, SerialDecoderSettings settings, bool defaultValue)
            : base(header, key, settings, defaultValue, text => text == "on", value => value ? "on" : "off")
        {
        }
    }

    /// <summary>The baud rate, in bits a second.</summary>
    public sealed partial class BaudRateAdvancedOptionViewModel : AdvancedOptionViewModelBase<double>
    {
        public BaudRateAdvancedOptionViewModel(string header, string key, SerialDecoderSettings settings, double defaultValue)
            : base(header, key, settings, defaultValue, text => double.Parse(text, CultureInfo.InvariantCulture), value => value.ToString("R", CultureInfo.InvariantCulture))
        {
        }
    }

    /// <summary>A whole number (the bits of a packet or a field).</summary>
    public sealed partial class IntegerAdvancedOptionViewModel : AdvancedOptionViewModelBase<int>
    {
        private static readonly EngineeringUnit Bits = new EngineeringUnit("", "Bits", false);

        public IntegerAdvancedOptionViewModel(string header, string key, SerialDecoderSettings settings, int defaultValue)
            : base(header, key, settings, defaultValue, text => int.Parse(text, CultureInfo.InvariantCulture), value => value.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>The value as the option's calculator box shows and sets it, rounded to a whole number.</summary>
        public EngineeringNumber Number
        {
            get => new EngineeringNumber(Value, Bits);
            set
            {
                if (value != null && !float.IsNaN(value.Value))
                    Value = (int)Math.Round(value.Value);
            }
        }

        /// <summary>The bits the box takes: from none to 64, the most that a value the table shows as a number holds.</summary>
        public IRange NumberRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(0, Bits), new EngineeringNumber(64, Bits));
    }

    /// <summary>
    /// One of a list of choices (the bit order, a plug-in's own setting): each choice's text and the engine's
    /// option value it stands for.
    /// </summary>
    public abstract partial class EnumAdvancedOptionViewModelBase : AdvancedOptionViewModelBase
    {
        private readonly IReadOnlyList<KeyValuePair<string, string>> _choices;
        private readonly string _default;
        private readonly Action<string> _chosen;

        protected EnumAdvancedOptionViewModelBase(string header, string key, SerialDecoderSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> choices, string defaultValue, Action<string> chosen)
            : base(header, key, settings)
        {
            _choices = choices;
            _default = defaultValue;
            _chosen = chosen;
        }

        /// <summary>The choices' texts.</summary>
        public IReadOnlyList<string> Choices => _choices.Select(choice => choice.Key).ToList();

        /// <summary>The text of the choice made.</summary>
        public string SelectedChoice
        {
            get
            {
                string value = Text ?? _default;
                return _choices.FirstOrDefault(choice => string.Equals(choice.Value, value, StringComparison.OrdinalIgnoreCase)).Key;
            }
            set
            {
                string chosen = _choices.First(choice => choice.Key == value).Value;
                Text = chosen;
                _chosen?.Invoke(chosen);
            }
        }
    }

    /// <summary>A choice among a few, each shown.</summary>
    public sealed partial class ShortEnumAdvancedOptionViewModel : EnumAdvancedOptionViewModelBase
    {
        public ShortEnumAdvancedOptionViewModel(string header, string key, SerialDecoderSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> choices, string defaultValue, Action<string> chosen = null)
            : base(header, key, settings, choices, defaultValue, chosen)
        {
        }
    }

    /// <summary>A choice among many, picked from a list of those holding the characters typed.</summary>
    public sealed partial class LongEnumAdvancedOptionViewModel : EnumAdvancedOptionViewModelBase
    {
        public LongEnumAdvancedOptionViewModel(string header, string key, SerialDecoderSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> choices, string defaultValue, Action<string> chosen = null)
            : base(header, key, settings, choices, defaultValue, chosen)
        {
            ShouldDispose(Characters.AttachMethodUp(() => Characters.CharacterInput, typed => RaisePropertyChanged(nameof(Matches))));
        }

        /// <summary>The characters typed to find a choice.</summary>
        public CharactersAdvancedOptionViewModel Characters { get; } = new CharactersAdvancedOptionViewModel();

        /// <summary>The choices whose text holds the characters typed (ignoring case); all while none are.</summary>
        public IReadOnlyList<string> Matches => Choices.Where(choice => choice.IndexOf(Characters.CharacterInput ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
    }

    /// <summary>Text typed in (a long choice's search), with the caret and selection the characters view keeps.</summary>
    public sealed partial class CharactersAdvancedOptionViewModel : ViewModelBase
    {
        private string _characterInput;
        private int _selectionStart;
        private int _selectionLength;

        public string CharacterInput
        {
            get => _characterInput;
            set => SetProperty(ref _characterInput, value);
        }

        public int SelectionStart
        {
            get => _selectionStart;
            set => SetProperty(ref _selectionStart, value);
        }

        public int SelectionLength
        {
            get => _selectionLength;
            set => SetProperty(ref _selectionLength, value);
        }
    }

    /// <summary>
    /// One row of the advanced options: the option, shown by the view of its type.
    /// </summary>
    public sealed partial class AdvancedOptionItemViewModel : ViewModelBase
    {
        public AdvancedOptionItemViewModel(AdvancedOptionViewModelBase option)
        {
            Option = option;
        }

        public AdvancedOptionViewModelBase Option { get; }

        public string Header => Option.Header;
    }
}
