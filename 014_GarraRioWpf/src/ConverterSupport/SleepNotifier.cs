/*
 * Raises Wake with true when the system resumes, listening to power mode changes from construction
 * until disposal.
 */
using System;
using Microsoft.Win32;
using NorleFen;

namespace ConverterSupport {
	internal sealed class SleepNotifier : ISleepNotifier, IDisposable {
		public SleepNotifier() {
			SystemEvents.PowerModeChanged += OnPowerModeChanged;
		}

		public event Action<bool> Wake;

		private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e) {
			if (e.Mode == PowerModes.Resume) {
				// Copying the delegate first means a handler removed concurrently cannot cause a
				// null call.
				var handler = Wake;

				if (handler == null) {
					return;
				}

				handler(true);
			}
		}

		public void Dispose() {
			SystemEvents.PowerModeChanged -= OnPowerModeChanged;
		}
	}
}
