/*
 * Holds two small types. ItemRoutedEventArgs is an immutable routed-event payload that carries an
 * item index and a delete flag. BetaIconHolder exposes a beta icon resource name as a read-only
 * dependency property, which is set once from its constructor.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace ConverterSupport
{
    internal sealed class ItemRoutedEventArgs : RoutedEventArgs
    {
        private readonly int index;
        private readonly bool delete;

        /// <summary>
        /// Only code in the same assembly can create these arguments. Index and flag are fixed
        /// after construction.
        /// </summary>
        internal ItemRoutedEventArgs(RoutedEvent routedEvent, int index, bool delete)
            : base(routedEvent)
        {
            this.index = index;
            this.delete = delete;
        }

        public int ItemIndex
        {
            get
            {
                return this.index;
            }
        }

        public bool Delete
        {
            get
            {
                return this.delete;
            }
        }
    }

    internal sealed class BetaIconHolder : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Writing the property is possible only through this key. Because the class is sealed,
        /// protected access does not reach beyond this class.
        /// </summary>
        protected static readonly DependencyPropertyKey BetaIconResourcePropertyKey
            = DependencyProperty.RegisterReadOnly(
                ((Expression<Func<BetaIconHolder, object>>)(obj => obj.BetaIconResource)).GetPropertyNameFromTypedExpression(),
                typeof(string), typeof(BetaIconHolder), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Only the read-side identifier is public, so bindings can read the value but outside code
        /// cannot set it.
        /// </summary>
        public static readonly DependencyProperty BetaIconResourceProperty
            = BetaIconResourcePropertyKey.DependencyProperty;

        public string BetaIconResource
        {
            get
            {
                return (string)this.GetValue(BetaIconResourceProperty);
            }

            protected set
            {
                this.SetValue(BetaIconResourcePropertyKey, value);
            }
        }

        #endregion
        #region Constructors

        public BetaIconHolder(string betaIcon)
        {
            // The protected setter writes through the key. When no value has been set, the
            // property reads as an empty string.
            this.BetaIconResource = betaIcon;
        }

        #endregion
    }
}
