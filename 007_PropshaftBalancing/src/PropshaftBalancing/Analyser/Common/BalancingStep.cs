/*
 * Describes one step of a balancing sequence as a set of callbacks (initialise, run, finish,
 * clear) plus Enabled and Active flags that notify bound views. Property change events are raised
 * through the invoker delegate given to the constructor. Two steps count as equal when their
 * descriptions match.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PropshaftBalancing.Analyser.Common
{
    [DebuggerDisplay("{" + nameof(Description) + "}")]
    public class BalancingStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Every PropertyChanged raise is handed to this delegate rather than called directly, so
        /// whoever builds the step decides where the handlers run.
        /// </summary>
        private readonly Action<System.Action> synchronousInvoker;
        private bool active;
        private bool enabled;

        public BalancingStep(Action<System.Action> synchronousInvoker)
        {
            this.synchronousInvoker = synchronousInvoker;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description { get; set; }

        public Action InitialiseStep { get; set; }

        public Action RunStep { get; set; }

        public Func<bool> FinishedStep { get; set; }

        public Action ClearResult { get; set; }

        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                // Skipping equal values means a notification is raised only on a real change.
                if (value.Equals(this.enabled))
                    return;
                this.enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public bool Active
        {
            get { return this.active; }
            set
            {
                if (value.Equals(this.active))
                    return;
                this.active = value;
                OnPropertyChanged("Active");
            }
        }
        /// <summary>
        /// Plain auto-property: changing it raises no PropertyChanged.
        /// </summary>
        public bool Finished { get; set; }

        #region Object
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact type check: an instance of a derived class never equals a BalancingStep, even
            // with the same Description.
            if (obj.GetType() != typeof(BalancingStep))
                return false;
            return IsSameStep((BalancingStep)obj);
        }

        /// <summary>
        /// Hashes the Description alone to agree with Equals; a null Description hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Description == null ? 0 : Description.GetHashCode();
        }
        #endregion

        #region Protected
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eventHandler;
            
            // The handler is copied to a local before the null check, so the delegate that is
            // tested is the one that gets invoked.
            if ((eventHandler = PropertyChanged) != null)
            {
                this.synchronousInvoker(() => eventHandler(this, new PropertyChangedEventArgs(propertyName)));
            }
        }
        #endregion

        #region Private
        private bool IsSameStep(BalancingStep balancingStep)
        {
            return string.Equals(Description, balancingStep.Description);
        }
        #endregion
    }
}
