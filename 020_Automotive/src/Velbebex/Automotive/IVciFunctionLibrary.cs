/*
 * Disposable source of delegates, each fetched by its delegate type.
 */
using System;

namespace Velbebex.Automotive
{
    public interface IVciFunctionLibrary : IDisposable
    {
        T GetDelegate<T>() 
            where T : Delegate;
    }
}
