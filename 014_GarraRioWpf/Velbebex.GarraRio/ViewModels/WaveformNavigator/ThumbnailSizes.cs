/*
 * Holds the navigator's thumbnail size, Medium by default, and lets an options view model read and
 * set it by passing straight through to the navigator, so the two never hold separate values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.WaveformNavigator;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>The size of the navigator's thumbnails.</summary>
    public sealed partial class ThumbnailViewerViewModel
    {
        private ThumbnailSize _thumbnailSizeName = ThumbnailSize.Medium;

        public ThumbnailSize ThumbnailSizeName
        {
            get => _thumbnailSizeName;
            set => SetProperty(ref _thumbnailSizeName, value);
        }
    }

    /// <summary>The thumbnail sizes to choose from.</summary>
    public sealed partial class WaveformNavigatorOptionsViewModel
    {
        /// <summary>
        /// Lists every ThumbnailSize value once, in ascending numeric order, built when the options
        /// view model is created.
        /// </summary>
        public IReadOnlyList<ThumbnailSize> ThumbnailSizes { get; } = Enum.GetValues(typeof(ThumbnailSize)).Cast<ThumbnailSize>().ToList();

        public ThumbnailSize ThumbnailSizeName
        {
            get => Navigator.ThumbnailSizeName;
            set
            {
                Navigator.ThumbnailSizeName = value;
                // This is raised on every set, even an unchanged one, because this class stores
                // nothing and cannot compare.
                RaisePropertyChanged();
            }
        }
    }
}
