using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// An observable collection of gear ratios
    /// </summary>
    public class GearRatioCollection : ObservableCollection<decimal>
    {
        /// <summary>
        /// The owning editor, which is told about every change so its controls stay in step with
        /// the collection.
        /// </summary>
        private readonly GearRatioEditor _editor;

        internal GearRatioCollection(GearRatioEditor editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// Gets or sets the desired number of collection elements.  If the value is greater than the current collection number,
        /// elements will be appended to the end.  Elements at the end of the collection will be deleted if the value
        /// is less than the current collection number.
        /// </summary>
        /// <param name="requiredCount">The desired collection number.</param>
        /// <param name="valueToExpandCollectionWith">The value to use when expanding the collection.</param>
        public void SetCount(int requiredCount, decimal valueToExpandCollectionWith = 0)
        {
            // Grows or shrinks the collection one item at a time, so each Add or Remove raises its
            // own change notification. A negative requiredCount empties the collection.
            while (requiredCount > this.Count)
            {
                this.Add(valueToExpandCollectionWith);
            }

            while (requiredCount < this.Count)
            {
                this.RemoveLastItem();
            }
        }

        /// <summary>
        /// Add a collection of values to the collection
        /// </summary>
        /// <param name="collection">A collection of values to add</param>
        public void AddRange(IEnumerable<decimal> collection)
        {
            var addedAtLeastOneItem = false;
            // The editor ignores spin box value events while items are added one by one. Its
            // layout still refreshes on each Add, through OnCollectionChanged.
            _editor.IgnoreUpDownValueChangeEvents = true;
            try
            {
                foreach (var item in collection)
                {
                    this.Add(item);

                    addedAtLeastOneItem = true;
                }
            }
            finally
            {
                _editor.IgnoreUpDownValueChangeEvents = false;
            }

            // A final Add refresh runs after the flag is cleared, and only if something was added.
            // An empty input causes no refresh.
            if (addedAtLeastOneItem)
            {
                _editor.RefreshForCollectionChange(NotifyCollectionChangedAction.Add);
            }
        }

        /// <summary>
        /// Remove the last element in the collection (if there is any)
        /// </summary>
        public void RemoveLastItem()
        {
            // If the collection is empty, this becomes RemoveAt(-1), which throws
            // ArgumentOutOfRangeException.
            var lastItemPosition = this.Count - 1;
            this.RemoveAt(lastItemPosition);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // Every collection change, including a replace made from a spin box, is forwarded to
            // the editor. The editor ignores it while it is itself writing a value.
            _editor.RefreshForCollectionChange(e.Action);
        }
    }
}
