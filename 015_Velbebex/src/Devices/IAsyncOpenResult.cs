/*
 * Extends IAsyncResult for an open operation with a progress value and a change event.
 */
using System;

namespace Velbebex.Devices
{
    public interface IAsyncOpenResult : IAsyncResult
    {
        int Progress { get; }

        event EventHandler ProgressChanged;
    }
}
