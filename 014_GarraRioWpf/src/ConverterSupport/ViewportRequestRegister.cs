/*
 * A sealed RequestRegister of HeaderElement with no members of its own.
 */
using Velbebex.Helpers.Reactive;

namespace ConverterSupport
{
	internal sealed class ViewportRequestRegister : RequestRegister<HeaderElement>
	{
	}
}
