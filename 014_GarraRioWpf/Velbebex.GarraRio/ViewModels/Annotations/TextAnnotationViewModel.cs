using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Annotations
{
    /// <summary>
    /// A text note on a graph: its text, its place as a proportion of the graph (so it keeps its place as the
    /// graph is resized) and its size in the view's units.
    /// </summary>
    public sealed partial class TextAnnotationViewModel : ViewModelBase
    {
        private readonly GraphViewModel _graph;
        private string _value = string.Empty;
        private double _proportionalX;
        private double _proportionalY;
        private double _absoluteWidth = 120;
        private double _absoluteHeight = 40;

        internal TextAnnotationViewModel(GraphViewModel graph)
        {
            _graph = graph;
            Delete = new RelayCommand(() => graph.RemoveAnnotation(this));
            graph.PropertyChanged += OnGraphChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => graph.PropertyChanged -= OnGraphChanged));
        }

        /// <summary>The graph's area in the view's units: the annotation's place is a proportion of it.</summary>
        public RectangleF Bounds => _graph.Bounds;

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value ?? string.Empty);
        }

        /// <summary>The left of the text as a proportion of the graph's width (0 to 1).</summary>
        public double ProportionalX
        {
            get => _proportionalX;
            set => SetProperty(ref _proportionalX, Math.Max(0, Math.Min(1, value)));
        }

        /// <summary>The top of the text as a proportion of the graph's height (0 to 1).</summary>
        public double ProportionalY
        {
            get => _proportionalY;
            set => SetProperty(ref _proportionalY, Math.Max(0, Math.Min(1, value)));
        }

        public double AbsoluteWidth
        {
            get => _absoluteWidth;
            set => SetProperty(ref _absoluteWidth, value);
        }

        public double AbsoluteHeight
        {
            get => _absoluteHeight;
            set => SetProperty(ref _absoluteHeight, value);
        }

        /// <summary>The annotation's top left in the view's units, from its proportions of the graph's bounds.</summary>
        public (double X, double Y) Location => (Bounds.X + ProportionalX * Bounds.Width, Bounds.Y + ProportionalY * Bounds.Height);

        /// <summary>Takes the annotation off its graph.</summary>
        public ICommand Delete { get; }

        private void OnGraphChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GraphViewModel.Bounds))
                RaisePropertyChanged(nameof(Bounds));
        }
    }
}
