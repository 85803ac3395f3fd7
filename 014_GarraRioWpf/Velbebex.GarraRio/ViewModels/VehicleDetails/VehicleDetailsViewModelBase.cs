using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle-details lightbox: the user edits a copy of the session's details; Save takes them into the
    /// session (and onto the list of recent vehicles, kept for later starts) once nothing is wrong, Cancel drops
    /// them. Either ends it.
    /// </summary>
    public abstract partial class VehicleDetailsViewModelBase : ViewModelBase
    {
        private const string RecentVehiclesKey = "VehicleDetails.Recent";
        private const int RecentVehiclesKept = 10;

        private readonly VehicleDetailsPropertiesViewModel _session;
        private readonly SettingsStore _settings;

        protected VehicleDetailsViewModelBase(VehicleDetailsPropertiesViewModel session, SettingsStore settings)
        {
            _session = session;
            _settings = settings;
            Properties = new VehicleDetailsPropertiesViewModel();
            Properties.CopyFrom(session);
            RecentVehicles = (settings.GetValue(RecentVehiclesKey) ?? string.Empty)
                .Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(RecentVehicle.Parse)
                .ToList();
            UseRecentVehicle = new RelayCommand<object>(parameter => (parameter as RecentVehicle)?.ApplyTo(Properties), parameter => parameter is RecentVehicle);
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Dispose);
        }

        /// <summary>
        /// The details being edited.
        /// </summary>
        public VehicleDetailsPropertiesViewModel Properties { get; }

        /// <summary>
        /// The vehicles whose details were saved last, the latest first.
        /// </summary>
        public IReadOnlyList<RecentVehicle> RecentVehicles { get; }

        /// <summary>
        /// Fills the details from the recent vehicle given as the parameter.
        /// </summary>
        public ICommand UseRecentVehicle { get; }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// True once the details were saved into the session.
        /// </summary>
        public bool Saved { get; private set; }

        /// <summary>
        /// What is wrong with the details, by field name; nothing can be saved until it is empty.
        /// </summary>
        public virtual IReadOnlyList<string> Mistakes => Properties.InvalidFields.ToList();

        private void Save()
        {
            if (Mistakes.Count > 0)
            {
                return;
            }

            _session.CopyFrom(Properties);
            var vehicle = new RecentVehicle(Properties.Make, Properties.Model, Properties.Year, Properties.VehicleId);
            var recent = new[] { vehicle }.Concat(RecentVehicles.Where(other => !other.Equals(vehicle))).Take(RecentVehiclesKept);
            _settings.SetValue(RecentVehiclesKey, string.Join("\n", recent.Select(other => other.ToString())));
            Saved = true;
            Dispose();
        }
    }

    /// <summary>
    /// A vehicle whose details were saved: make, model, year and identification.
    /// </summary>
    public sealed class RecentVehicle
    {
        public RecentVehicle(string make, string model, string year, string vehicleId)
        {
            Make = make;
            Model = model;
            Year = year;
            VehicleId = vehicleId;
        }

        public string Make { get; }

        public string Model { get; }

        public string Year { get; }

        public string VehicleId { get; }

        internal static RecentVehicle Parse(string line)
        {
            var parts = line.Split('\t').Concat(Enumerable.Repeat(string.Empty, 4)).ToArray();
            return new RecentVehicle(parts[0], parts[1], parts[2], parts[3]);
        }

        internal void ApplyTo(VehicleDetailsPropertiesViewModel properties)
        {
            properties.Make = Make;
            properties.Model = Model;
            properties.Year = Year;
            properties.VehicleId = VehicleId;
        }

        public override string ToString() => string.Join("\t", Make, Model, Year, VehicleId);

        public override bool Equals(object obj) => obj is RecentVehicle other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
