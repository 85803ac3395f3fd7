using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>A row of the scaling table: the volts at the scope's input and the probe's reading, as typed.</summary>
    public sealed partial class ProbeScalingRowViewModel : ViewModelBase
    {
        private string _input;
        private string _output;

        public ProbeScalingRowViewModel(string input = "", string output = "")
        {
            _input = input;
            _output = output;
        }

        public string Input
        {
            get => _input;
            set => SetProperty(ref _input, value);
        }

        public string Output
        {
            get => _output;
            set => SetProperty(ref _output, value);
        }

        internal bool IsEmpty => string.IsNullOrWhiteSpace(Input) && string.IsNullOrWhiteSpace(Output);
    }

    /// <summary>
    /// The scaling tab's table: rows of input volts and readings. <see cref="RebuildTableRows"/> (run as a
    /// cell loses focus) orders the filled rows by input and keeps one empty row at the end to type into.
    /// </summary>
    public sealed partial class ProbesScalingTableViewModel : ViewModelBase
    {
        public ProbesScalingTableViewModel()
        {
            RebuildTableRows = new RelayCommand(Rebuild);
            Rebuild();
        }

        public ObservableCollection<ProbeScalingRowViewModel> Rows { get; } = new ObservableCollection<ProbeScalingRowViewModel>();

        public ICommand RebuildTableRows { get; }

        /// <summary>Fills the table with a probe's points (none for null).</summary>
        internal void Load(IReadOnlyList<ProbeScalingPoint> points)
        {
            Rows.Clear();
            foreach (var point in points ?? Array.Empty<ProbeScalingPoint>())
                Rows.Add(new ProbeScalingRowViewModel(point.Input.ToString("R", CultureInfo.CurrentCulture), point.Output.ToString("R", CultureInfo.CurrentCulture)));
            Rebuild();
        }

        /// <summary>
        /// The table's points, in order of input.
        /// </summary>
        /// <exception cref="ArgumentException">A row that is not two numbers, fewer than two rows, or a reading that does not rise with the input.</exception>
        public IReadOnlyList<ProbeScalingPoint> GetPoints()
        {
            var points = new List<ProbeScalingPoint>();
            foreach (var row in Rows.Where(row => !row.IsEmpty))
            {
                if (!TryParse(row.Input, out double input) || !TryParse(row.Output, out double output))
                    throw new ArgumentException("Each row of the scaling table needs an input and a reading.");
                points.Add(new ProbeScalingPoint(input, output));
            }

            points.Sort((a, b) => a.Input.CompareTo(b.Input));
            ProbeDefinition.CheckTable(points);
            return points;
        }

        private void Rebuild()
        {
            var filled = Rows.Where(row => !row.IsEmpty).ToList();
            var ordered = filled.OrderBy(row => TryParse(row.Input, out double input) ? input : double.MaxValue).ToList();
            Rows.Clear();
            foreach (var row in ordered)
                Rows.Add(row);
            Rows.Add(new ProbeScalingRowViewModel());
        }

        internal static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
