/*
 * Names RequestRegister over HeaderElement as a sealed type, adding nothing.
 */
using Velbebex.Helpers.Reactive;

namespace ConverterSupport
{
	internal sealed class DockRequestRegister : RequestRegister<HeaderElement>
	{
	}
}
