using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// The keypad of a calculator box: takes keys through <see cref="Input"/>, keeps the number typed
    /// and the SI prefix chosen, and writes each new value to the view model's property.
    /// </summary>
    public interface IReactor
    {
        IObserver<string> Input { get; }

        /// <summary>
        /// The number as typed (without its unit).
        /// </summary>
        string Value { get; }

        /// <summary>
        /// The SI prefixes the value's range spans, smallest first ("" for none).
        /// </summary>
        IReadOnlyList<string> Magnitudes { get; }

        /// <summary>
        /// Raised with the number as typed.
        /// </summary>
        event Action<string> ValueChanged;

        /// <summary>
        /// Raised with the prefixed unit chosen.
        /// </summary>
        event Action<string> UnitChanged;

        /// <summary>
        /// Starts again from the view model's value; after <paramref name="opening"/> the next digit
        /// typed replaces it rather than extending it.
        /// </summary>
        void Reset(bool opening);
    }

    /// <summary>
    /// The keypad over the <see cref="EngineeringNumber"/> property <c>valueProperty</c> of
    /// <typeparamref name="TViewModel"/>, within the range its property <c>rangeProperty</c> gives.
    /// Keys: a digit; the decimal sign ("." or the culture's, or "Dot"); "CLR" or "Clear" (to 0);
    /// "Backspace"; "NEG" or "Neg" (the sign); "MAG-n" or "Mn" (the n-th of <see cref="Magnitudes"/>);
    /// a prefix letter (p, n, u, m, k, M, G). Each key that changes the number writes it, kept
    /// within the range, to the view model.
    /// </summary>
    public sealed class CalculatorInputReactor<TViewModel> : IReactor, IDisposable
    {
        private static readonly string[] Prefixes = { "p", "n", "\u00B5", "m", string.Empty, "k", "M", "G" };
        private const int FirstExponent = -12;

        private readonly TViewModel _viewModel;
        private readonly PropertyInfo _value;
        private readonly PropertyInfo _range;
        private readonly Func<int> _precision;
        private readonly Subject<string> _input = new Subject<string>();
        private readonly IDisposable _subscription;
        private string _entry = "0";
        private int _exponent;
        private bool _replaceNext;

        public CalculatorInputReactor(TViewModel viewModel, string valueProperty, string rangeProperty, Func<int> precision)
        {
            _viewModel = viewModel;
            _value = typeof(TViewModel).GetProperty(valueProperty);
            _range = rangeProperty == null ? null : typeof(TViewModel).GetProperty(rangeProperty);
            _precision = precision;
            _subscription = _input.Subscribe(OnKey);
            Reset(false);
        }

        public event Action<string> ValueChanged;

        public event Action<string> UnitChanged;

        public IObserver<string> Input => _input;

        public string Value => _entry;

        public IReadOnlyList<string> Magnitudes
        {
            get
            {
                var magnitudes = new List<string>();
                if (!(Current?.Unit?.UsePrefixes ?? false))
                {
                    magnitudes.Add(string.Empty);
                    return magnitudes;
                }

                // From the prefix of the range's smallest step (or of its smaller end) to that of its larger end.
                IRange<EngineeringNumber> range = Range;
                int high = range?.Min == null || range.Max == null ? _exponent : Math.Max(ExponentOf(range.Min), ExponentOf(range.Max));
                int low = range?.SmallestAbsolute != null ? ExponentOf(range.SmallestAbsolute)
                    : range?.Min == null || range.Max == null ? _exponent : Math.Min(ExponentOf(range.Min), ExponentOf(range.Max));
                for (int exponent = low; exponent <= high; exponent += 3)
                {
                    magnitudes.Add(Prefixes[(exponent - FirstExponent) / 3]);
                }

                return magnitudes;
            }
        }

        private EngineeringNumber Current => _value?.GetValue(_viewModel) as EngineeringNumber;

        private IRange<EngineeringNumber> Range => _range?.GetValue(_viewModel) as IRange<EngineeringNumber>;

        public void Reset(bool opening)
        {
            EngineeringNumber current = Current;
            _exponent = current == null || !(current.Unit?.UsePrefixes ?? false) ? 0 : ClampExponent(current.EngineeringMagnitude);
            double scaled = current == null ? 0 : current.Value / Math.Pow(10, _exponent);
            _entry = Math.Round(scaled, Math.Max(0, _precision())).ToString(CultureInfo.CurrentCulture);
            _replaceNext = opening;
            Tell();
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _input.Dispose();
        }

        private void OnKey(string key)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (key.Length == 1 && char.IsDigit(key[0]))
            {
                _entry = _replaceNext || _entry == "0" ? key : _entry == "-0" ? "-" + key : _entry + key;
            }
            else if (key == separator || key == "." || key == "Dot")
            {
                if (_replaceNext)
                {
                    _entry = "0";
                }

                if (!_entry.Contains(separator))
                {
                    _entry += separator;
                }
            }
            else if (key == "CLR" || key == "Clear")
            {
                _entry = "0";
            }
            else if (key == "Backspace")
            {
                _entry = _entry.Length <= 1 || (_entry.Length == 2 && _entry[0] == '-') ? "0" : _entry.Substring(0, _entry.Length - 1);
            }
            else if (key == "NEG" || key == "Neg")
            {
                _entry = _entry.StartsWith("-") ? _entry.Substring(1) : "-" + _entry;
            }
            else if (key.StartsWith("MAG-") || (key.Length > 1 && key[0] == 'M' && char.IsDigit(key[1])))
            {
                IReadOnlyList<string> magnitudes = Magnitudes;
                if (!int.TryParse(key.StartsWith("MAG-") ? key.Substring(4) : key.Substring(1), out int index) || index < 0 || index >= magnitudes.Count)
                {
                    return;
                }

                _exponent = FirstExponent + 3 * Array.IndexOf(Prefixes, magnitudes[index]);
            }
            else
            {
                int prefix = Array.IndexOf(Prefixes, key == "u" ? "\u00B5" : key);
                if (key.Length != 1 || prefix < 0 || !Magnitudes.Contains(Prefixes[prefix]))
                {
                    return;
                }

                _exponent = FirstExponent + 3 * prefix;
            }

            _replaceNext = false;
            Commit();
            Tell();
        }

        /// <summary>
        /// Writes the number typed, in the prefix chosen and kept within the range, to the view model.
        /// </summary>
        private void Commit()
        {
            EngineeringNumber current = Current;
            string number = _entry.EndsWith(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? _entry + "0" : _entry;
            if (current == null || !double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out double typed))
            {
                return;
            }

            double value = typed * Math.Pow(10, _exponent);
            IRange<EngineeringNumber> range = Range;
            if (range?.Min != null && value < range.Min.Value)
            {
                value = range.Min.Value;
            }

            if (range?.Max != null && value > range.Max.Value)
            {
                value = range.Max.Value;
            }

            _value.SetValue(_viewModel, new EngineeringNumber((float)value, current.Unit));
        }

        private void Tell()
        {
            ValueChanged?.Invoke(_entry);
            UnitChanged?.Invoke(Prefixes[(_exponent - FirstExponent) / 3] + Current?.Unit?.Symbol);
        }

        private static int ExponentOf(EngineeringNumber number) => ClampExponent(number.EngineeringMagnitude);

        private static int ClampExponent(int exponent) => Math.Max(FirstExponent, Math.Min(FirstExponent + 3 * (Prefixes.Length - 1), exponent));
    }
}
