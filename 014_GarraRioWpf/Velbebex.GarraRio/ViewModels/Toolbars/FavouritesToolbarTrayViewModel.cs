/*
 * Keeps the favourites toolbar's buttons in the same order as the tools panel's filtered
 * favourites, rebuilding by reconciliation on every change to that list. Buttons are reused while
 * their tool stays a favourite and disposed once it leaves. The handler is removed when this view
 * model is disposed.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The favourites toolbar: a button for each favourite tool that has one, in the order of the tools panel.
    /// </summary>
    public sealed partial class FavouritesToolbarTrayViewModel : ViewModelBase
    {
        private readonly ToolsPanelViewModel _toolsPanel;

        public FavouritesToolbarTrayViewModel(ToolsPanelViewModel toolsPanel)
        {
            _toolsPanel = toolsPanel;
            // Update runs before subscribing so the buttons exist before any change arrives.
            Update();
            toolsPanel.FilteredFavouritesList.CollectionChanged += OnFavouritesChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
                toolsPanel.FilteredFavouritesList.CollectionChanged -= OnFavouritesChanged));
        }

        public ObservableCollection<ToolbarItemViewModelBase> Items { get; } = new ObservableCollection<ToolbarItemViewModelBase>();

        private void OnFavouritesChanged(object sender, NotifyCollectionChangedEventArgs e) => Update();

        private void Update()
        {
            var tools = _toolsPanel.FilteredFavouritesList.ToList();
            // The ToList calls take snapshots, so Items can be changed inside the loop; each
            // button dropped here is also disposed.
            foreach (var item in Items.Where(item => !tools.Contains(item.Tool)).ToList())
            {
                Items.Remove(item);
                item.Dispose();
            }

            // index counts only tools that have a button. For example, with favourites [A, B, C]
            // where B returns null: A is inserted at 0, B is skipped, and C is moved to or
            // inserted at 1.
            var index = 0;
            foreach (var tool in tools)
            {
                var item = Items.FirstOrDefault(i => i.Tool == tool);
                if (item == null)
                {
                    item = tool.CreateToolbarItem();
                    if (item == null)
                        continue;
                    Items.Insert(index, item);
                }
                else if (Items.IndexOf(item) != index)
                {
                    // Move keeps the existing button instance instead of recreating it.
                    Items.Move(Items.IndexOf(item), index);
                }

                index++;
            }
        }
    }
}
