using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Velbebex.Automotive.Vin;
using Velbebex.GarraRio.FileHandling;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The details of the vehicle under test, one text a field, kept with the captures saved. The vehicle
    /// identification is checked as a VIN (17 characters, none of I, O and Q); a field with a mistake is named
    /// in <see cref="InvalidFields"/>. The engine capacity is given in litres or cubic inches, each kept in
    /// step with the other.
    /// </summary>
    public sealed partial class VehicleDetailsPropertiesViewModel : ViewModelBase
    {
        private const double CubicInchesPerLitre = 61.0237441;

        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        /// <summary>
        /// The fields with a mistake, by name (e.g. "VehicleId").
        /// </summary>
        public ObservableCollection<string> InvalidFields { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Any field, by name; the extended (VCDS) fields are read and set this way.
        /// </summary>
        public string this[string field]
        {
            get => _fields.TryGetValue(field, out string value) ? value : string.Empty;
            set
            {
                value = value ?? string.Empty;
                if (this[field] == value)
                {
                    return;
                }

                _fields[field] = value;
                RaisePropertyChanged(field);
                RaisePropertyChanged("Item[]");
            }
        }

        public string Make { get => Get(); set => Set(value); }

        public string Model { get => Get(); set => Set(value); }

        public string Year { get => Get(); set => Set(value); }

        /// <summary>
        /// The vehicle identification number; empty is allowed, a malformed one is a mistake.
        /// </summary>
        public string VehicleId
        {
            get => Get();
            set
            {
                Set(value?.Trim().ToUpperInvariant());
                MarkInvalid(nameof(VehicleId), VehicleId.Length > 0 && new VinValidator(VehicleId).IssuesDetected);
            }
        }

        /// <summary>
        /// The registration mark.
        /// </summary>
        public string Vrm { get => Get(); set => Set(value); }

        public string Mileage { get => Get(); set => Set(value); }

        public string Hours { get => Get(); set => Set(value); }

        public string TestConditions { get => Get(); set => Set(value); }

        public string EngineCode { get => Get(); set => Set(value); }

        public string PrimaryFuelType { get => Get(); set => Set(value); }

        public string Transmission { get => Get(); set => Set(value); }

        public string Cylinders { get => Get(); set => Set(value); }

        public string Notes { get => Get(); set => Set(value); }

        /// <summary>
        /// The engine capacity in litres; setting it sets <see cref="EngineCapacityCubicInches"/> too.
        /// </summary>
        public string EngineCapacityLitres
        {
            get => Get();
            set => SetCapacity(value, nameof(EngineCapacityLitres), nameof(EngineCapacityCubicInches), CubicInchesPerLitre);
        }

        /// <summary>
        /// The engine capacity in cubic inches; setting it sets <see cref="EngineCapacityLitres"/> too.
        /// </summary>
        public string EngineCapacityCubicInches
        {
            get => Get();
            set => SetCapacity(value, nameof(EngineCapacityCubicInches), nameof(EngineCapacityLitres), 1 / CubicInchesPerLitre);
        }

        /// <summary>
        /// Takes every field of <paramref name="other"/>.
        /// </summary>
        public void CopyFrom(VehicleDetailsPropertiesViewModel other)
        {
            foreach (var field in _fields.Keys.Union(other._fields.Keys).ToList())
            {
                this[field] = other[field];
            }

            InvalidFields.Clear();
            foreach (var field in other.InvalidFields)
            {
                InvalidFields.Add(field);
            }
        }

        /// <summary>
        /// Writes the fields that are filled into a file's header, as "Vehicle.&lt;field&gt;".
        /// </summary>
        public void Write(FileSettings settings)
        {
            foreach (var pair in _fields.Where(pair => pair.Value.Length > 0))
            {
                settings.Set("Vehicle." + pair.Key, pair.Value);
            }
        }

        private string Get([CallerMemberName] string field = null) => this[field];

        private void Set(string value, [CallerMemberName] string field = null) => this[field] = value;

        private void SetCapacity(string value, string field, string otherField, double factor)
        {
            this[field] = value;
            bool valid = double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double capacity) && capacity >= 0;
            MarkInvalid(field, !valid && !string.IsNullOrEmpty(value));
            MarkInvalid(otherField, false);
            this[otherField] = valid ? Math.Round(capacity * factor, 2).ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        private void MarkInvalid(string field, bool invalid)
        {
            if (invalid && !InvalidFields.Contains(field))
            {
                InvalidFields.Add(field);
            }
            else if (!invalid)
            {
                InvalidFields.Remove(field);
            }
        }
    }
}
