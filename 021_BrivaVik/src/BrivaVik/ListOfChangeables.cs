/*
 * Extends ChangeableList so that each non-null item's Changed event is watched while the item is
 * in the list and released when it leaves, through the overridden add and remove hooks. A change
 * inside an item is raised again as ItemChanged, with the item's current index, and then as the
 * list's Changed.
 */
using System;

namespace BrivaVik
{
    public class ListOfChangeables<T> : ChangeableList<T> where T : IChangeable
    {
        public event ItemEventHandler<T> ItemChanged;
        /// <summary>
        /// One delegate instance is kept so that -= removes exactly the handler that += added.
        /// </summary>
        protected EventHandler item_OnChangedHandler;

        public ListOfChangeables()
        {
            this.item_OnChangedHandler = new EventHandler(item_OnChanged);
        }

        void item_OnChanged(object sender, EventArgs e)
        {
            // IndexOf gives the first equal item's position, or -1 if the sender is no longer in
            // the list.
            this.OnItemChanged(this, new ItemEventArgs<T>(this.list.IndexOf((T)sender), (T)sender));
        }

        protected override void OnItemAdded(object sender, ItemEventArgs<T> args)
        {
            if (args.Item != null)
            {
                args.Item.Changed += item_OnChangedHandler;
            }
            base.OnItemAdded(sender, args);
        }

        protected override void OnItemRemoved(object sender, ItemEventArgs<T> args)
        {
            if (args.Item != null)
            {
                // Detaching here matters because Clear and the indexer setter both report each
                // removed item through this hook.
                args.Item.Changed -= item_OnChangedHandler;
            }
            base.OnItemRemoved(sender, args);
        }

        protected virtual void OnItemChanged(object sender, ItemEventArgs<T> args)
        {
            try
            {
                if (ItemChanged != null) ItemChanged(sender, args);
                this.OnChanged(sender, null);
            }
            catch 
            {
            }
        }
    }
}
