/*
 * Exposes the system's light or dark theme setting as an observable. It starts with the registry
 * value read at construction and reads it again whenever a general user preference is changing. A
 * value that is missing, not an integer or unreadable counts as light.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security;
using Microsoft.Win32;
using Velbebex.Services.Themes;

namespace ConverterSupport {
	internal sealed class NativeThemeResolver : INativeThemeResolver {
		private readonly BehaviorSubject<ThemeSetting> configuredTheme = new BehaviorSubject<ThemeSetting>(ReadThemeSetting());

		private static ThemeSetting ReadThemeSetting() {
			try {
				var value = Registry.GetValue(
					StringVault.GetString(28635),
					StringVault.GetString(28426),
					null
				);

				if (!(value is int)) {
					return ThemeSetting.Light;
				}

				// A value of 1 means light; any other integer, including 0, means dark.
				return (int)value == 1 ? ThemeSetting.Light : ThemeSetting.Dark;
			}
			catch (SecurityException) {
				return ThemeSetting.Light;
			}
			catch (IOException) {
				return ThemeSetting.Light;
			}
		}

		public NativeThemeResolver() {
			// The behaviour subject replays the latest reading to each new subscriber and pushes
			// every fresh reading to current ones.
			Observable.Where(
				Observable
					.FromEventPattern<UserPreferenceChangingEventHandler, UserPreferenceChangingEventArgs>(
						handler => SystemEvents.UserPreferenceChanging += handler,
						handler => SystemEvents.UserPreferenceChanging -= handler
				),
				e => e.EventArgs.Category == UserPreferenceCategory.General
			).Select(e =>
				ReadThemeSetting()
			).Subscribe(configuredTheme);
		}

		public IObservable<ThemeSetting> ConfiguredTheme {
			get { return configuredTheme.AsObservable(); }
		}
	}
}
