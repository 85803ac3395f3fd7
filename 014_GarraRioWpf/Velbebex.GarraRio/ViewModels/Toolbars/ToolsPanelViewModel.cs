using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.Services.Helpers;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The tools panel of the properties sheet: the More Tools entry, then the favourite tools. Holds every
    /// tool; the favourites are kept in the layout between starts.
    /// </summary>
    public sealed partial class ToolsPanelViewModel : ViewModelBase
    {
        private readonly LayoutPreferences _layout;
        private readonly List<MoreToolsViewModelBase> _favourites = new List<MoreToolsViewModelBase>();

        public ToolsPanelViewModel(LayoutPreferences layout)
        {
            _layout = layout;
            MoreToolsToolsPanelViewModel = ShouldDispose(new MoreToolsToolsPanelViewModel());
            Tools = typeof(MoreToolsViewModelBase).Assembly.GetTypes()
                .Where(type => type.Namespace == typeof(MoreToolsToolsPanelViewModel).Namespace && !type.IsAbstract
                               && typeof(MoreToolsViewModelBase).IsAssignableFrom(type) && type != typeof(MoreToolsToolsPanelViewModel))
                .OrderBy(type => type.Name)
                .Select(type => ShouldDispose((MoreToolsViewModelBase)System.Activator.CreateInstance(type)))
                .ToList();
            Tools.OfType<GuidedTestsToolsPanelViewModel>().Single().IsAvailable = GuidedTestsFeatureHelper.ToolboxEnabled;

            foreach (var key in layout.Favourites)
            {
                var tool = Tools.FirstOrDefault(t => t.Key == key);
                if (tool != null && !tool.IsFavourite)
                {
                    tool.IsFavourite = true;
                    _favourites.Add(tool);
                }
            }

            FilteredFavouritesList = new ObservableCollection<MoreToolsViewModelBase>(_favourites.Where(tool => tool.IsAvailable));
            foreach (var tool in Tools)
                tool.PropertyChanged += OnToolChanged;
        }

        /// <summary>The first entry of the panel, which opens the More Tools panel.</summary>
        public MoreToolsToolsPanelViewModel MoreToolsToolsPanelViewModel { get; }

        /// <summary>Every tool but the More Tools entry.</summary>
        public IReadOnlyList<MoreToolsViewModelBase> Tools { get; }

        /// <summary>The favourite tools that can be used now, in the order they were chosen.</summary>
        public ObservableCollection<MoreToolsViewModelBase> FilteredFavouritesList { get; }

        private void OnToolChanged(object sender, PropertyChangedEventArgs e)
        {
            var tool = (MoreToolsViewModelBase)sender;
            if (e.PropertyName == nameof(MoreToolsViewModelBase.IsFavourite))
            {
                _favourites.Remove(tool);
                if (tool.IsFavourite)
                    _favourites.Add(tool);
                _layout.Favourites.Clear();
                foreach (var favourite in _favourites)
                    _layout.Favourites.Add(favourite.Key);
            }
            else if (e.PropertyName != nameof(MoreToolsViewModelBase.IsAvailable))
            {
                return;
            }

            var shown = tool.IsFavourite && tool.IsAvailable;
            if (!shown)
            {
                FilteredFavouritesList.Remove(tool);
            }
            else if (!FilteredFavouritesList.Contains(tool))
            {
                // In the order chosen: after the favourites shown that were chosen before it.
                var index = _favourites.Take(_favourites.IndexOf(tool)).Count(FilteredFavouritesList.Contains);
                FilteredFavouritesList.Insert(index, tool);
            }
        }
    }
}
