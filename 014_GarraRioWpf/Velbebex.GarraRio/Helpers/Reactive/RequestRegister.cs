using System;

namespace Velbebex.Helpers.Reactive
{
    /// <summary>
    /// Holds one pending request (e.g. a view torn off a viewport, waiting for the viewport that
    /// takes it) until the taker completes it.
    /// </summary>
    public abstract class RequestRegister<T> where T : class
    {
        private Action _onCompleted;
        private bool _clearOnCompletion;

        /// <summary>
        /// The pending request; null when there is none.
        /// </summary>
        public T Request { get; private set; }

        /// <summary>
        /// Registers <paramref name="request"/>, replacing any pending one; <paramref name="onCompleted"/>
        /// runs when it completes, after which it is cleared when <paramref name="clearOnCompletion"/>.
        /// </summary>
        public void RegisterRequest(T request, Action onCompleted, bool clearOnCompletion)
        {
            Request = request;
            _onCompleted = onCompleted;
            _clearOnCompletion = clearOnCompletion;
        }

        /// <summary>
        /// Completes the pending request.
        /// </summary>
        public void Complete()
        {
            Action onCompleted = _onCompleted;
            if (_clearOnCompletion)
            {
                Request = null;
                _onCompleted = null;
            }

            onCompleted?.Invoke();
        }
    }
}
