/*
 * Raises an event carrying the new converter whenever it changes.
 */
using System;
using Velbebex.Devices;

namespace PropshaftBalancing
{
    public interface IConverterChanged
    {
        event Action<IConverter> ConverterChanged;
    }
}
