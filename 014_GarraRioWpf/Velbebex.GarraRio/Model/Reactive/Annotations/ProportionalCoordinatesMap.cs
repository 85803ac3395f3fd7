using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.GarraRio.Reactive.Annotations
{
    /// <summary>
    /// Maps a point of a graph between its place as a proportion of the graph's bounds (0 to 1, which an
    /// annotation keeps, so it stays in its place as the graph is resized) and the view's units, following the
    /// bounds as they change.
    /// </summary>
    public sealed class ProportionalCoordinatesMap : IDisposable
    {
        private readonly IDisposable _subscription;
        private RectangleF _bounds;

        public ProportionalCoordinatesMap(IObservable<RectangleF> bounds)
        {
            _subscription = bounds.Subscribe(value => _bounds = value);
        }

        public double ProportionalXToAbsolute(double proportional) => _bounds.X + proportional * _bounds.Width;

        public double ProportionalYToAbsolute(double proportional) => _bounds.Y + proportional * _bounds.Height;

        /// <summary>The proportion of a place across the bounds; 0 while the bounds have no width.</summary>
        public double AbsoluteXToProportional(double absolute) => _bounds.Width <= 0 ? 0 : (absolute - _bounds.X) / _bounds.Width;

        public double AbsoluteYToProportional(double absolute) => _bounds.Height <= 0 ? 0 : (absolute - _bounds.Y) / _bounds.Height;

        public void Dispose() => _subscription.Dispose();
    }
}
