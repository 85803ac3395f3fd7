using System;
using System.Collections.Concurrent;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Extensions;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// One icon, drawn for each state in the theme's colours and turned into the views' image type.
    /// The icon art is not part of this source: each icon is drawn as a placeholder square in the
    /// colour of its state (or the colour asked for).
    /// </summary>
    public abstract class ThemedIcon<TImage>
    {
        private const int PlaceholderSize = 16;

        private readonly ConcurrentDictionary<(ThemedIconState, Color?), TImage> _images = new ConcurrentDictionary<(ThemedIconState, Color?), TImage>();

        protected ThemedIcon(string source)
        {
            Source = source;
        }

        /// <summary>
        /// The icon's resource name.
        /// </summary>
        public string Source { get; }

        /// <summary>
        /// The icon in <paramref name="state"/>, in <paramref name="customColor"/> when one is given.
        /// </summary>
        public TImage GetImage(ThemedIconState state, Color? customColor)
        {
            return _images.GetOrAdd((state, customColor), key => ConvertImage(new PlaceholderImage(PlaceholderSize, PlaceholderSize, key.Item2 ?? StateColour(key.Item1))));
        }

        /// <summary>
        /// Turns the drawn icon into the views' image type.
        /// </summary>
        protected abstract TImage ConvertImage(IImage image);

        private static Color StateColour(ThemedIconState state)
        {
            ThemeArgs colour = (state & ThemedIconState.Disabled) != 0 ? ThemeArgs.DisabledText : ThemeArgs.MainText;
            Color themed = colour.ToResourcedHTMLColour();
            return (state & ThemedIconState.Inverted) != 0 ? Color.FromArgb(themed.A, 255 - themed.R, 255 - themed.G, 255 - themed.B) : themed;
        }
    }

    /// <summary>
    /// The icon of a measurement lozenge.
    /// </summary>
    public abstract class LozengeIcon<TImage> : ThemedIcon<TImage>
    {
        protected LozengeIcon(string source) : base(source)
        {
        }
    }

    /// <summary>
    /// The icon of an options-panel tab.
    /// </summary>
    public abstract class OptionsPanelTabIcon<TImage> : ThemedIcon<TImage>
    {
        protected OptionsPanelTabIcon(string source) : base(source)
        {
        }
    }

    /// <summary>
    /// Keeps one <typeparamref name="TIcon"/> per icon name; drops them all when the theme changes,
    /// and says so through <see cref="CacheChanged"/>.
    /// </summary>
    public abstract class ThemedIconProvider<TIcon, TImage> where TIcon : ThemedIcon<TImage>
    {
        private readonly ConcurrentDictionary<string, TIcon> _icons = new ConcurrentDictionary<string, TIcon>();

        protected ThemedIconProvider()
        {
            Theme.Instance.Changed.Subscribe(theme =>
            {
                _icons.Clear();
                CacheChanged?.Invoke();
            });
        }

        /// <summary>
        /// Raised when the icons are drawn anew; images shown should be fetched again.
        /// </summary>
        public event Action CacheChanged;

        /// <summary>
        /// The icon <paramref name="name"/> in <paramref name="state"/>.
        /// </summary>
        public TImage GetImage(string name, ThemedIconState state, Color? customColor)
        {
            return _icons.GetOrAdd(name, CreateThemedIcon).GetImage(state, customColor);
        }

        /// <summary>
        /// Makes the icon for the resource <paramref name="source"/>.
        /// </summary>
        protected abstract TIcon CreateThemedIcon(string source);
    }

    /// <summary>
    /// An image of one colour.
    /// </summary>
    internal sealed class PlaceholderImage : IImage
    {
        private readonly Color _colour;

        public PlaceholderImage(int width, int height, Color colour)
        {
            Width = width;
            Height = height;
            _colour = colour;
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] GetPixelData()
        {
            var pixels = new byte[Width * Height * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = _colour.B;
                pixels[i + 1] = _colour.G;
                pixels[i + 2] = _colour.R;
                pixels[i + 3] = _colour.A;
            }

            return pixels;
        }

        public void Dispose()
        {
        }
    }
}
