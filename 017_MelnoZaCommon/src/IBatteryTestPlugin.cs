/*
 * A battery test plugin exposes a settable saver for its data files.
 */
using MelnoZa.Common.Saving;

namespace MelnoZa.Common
{
	public interface IBatteryTestPlugin
	{
		IFileSavable FileSavable { get; set; }
	}
}
