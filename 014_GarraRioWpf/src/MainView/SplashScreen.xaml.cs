/*
 * Shows a splash window whose image and size come from an embedded PNG. The constructor decodes
 * the stream chosen by StreamSource and sizes both the image and the window to the bitmap's pixel
 * dimensions. Two dependency properties expose version display settings, and their defaults are
 * read from SplashScreenHelper when the type registers them.
 */
namespace GarraRio.Wpf.MainView
{
	using System;
	using System.CodeDom.Compiler;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Imaging;
	using System.Windows.Markup;

	using Velbebex.MVVM.Extensions;
	using Velbebex.Services.Helpers;
	using Velbebex.ViewModels.ViewModels.MainView;

	using GarraRio.Wpf.Toolbars;

	using UriKind = System.UriKind;

	internal sealed partial class SplashScreen : Window, IComponentConnector
	{
		/// <summary>
		/// The registered name is taken from the property expression, so it matches the CLR wrapper
		/// below. The default is read from SplashScreenHelper once, at type initialization.
		/// </summary>
		public static readonly DependencyProperty ShowVersionProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SplashScreen>(x => x.ShowVersion), typeof(bool), typeof(SplashScreen), new PropertyMetadata(SplashScreenHelper.ShowVersion));
		public static readonly DependencyProperty VersionNumberProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SplashScreen>(x => x.VersionNumber), typeof(string), typeof(SplashScreen), new PropertyMetadata(SplashScreenHelper.VersionNumber));

		public SplashScreen()
		{
			InitializeComponent();

			// The window takes the bitmap's pixel width and height, so a larger splash image
			// yields a larger window.
			var decoder = BitmapFrame.Create(StreamSource());
			Splash.Height = decoder.PixelHeight;
			SplashWindow.Height = Splash.Height;
			Splash.Width = decoder.PixelWidth;
			Splash.Source = decoder;
			SplashWindow.Width = Splash.Width;
		}

		public bool ShowVersion
		{
			get => (bool)GetValue(ShowVersionProperty);
			set => SetValue(ShowVersionProperty, value);
		}

		public string VersionNumber
		{
			get => (string)GetValue(VersionNumberProperty);
			set => SetValue(VersionNumberProperty, value);
		}

		#region Support methods and data

		private const string _EMBEDDED_ASSEMBLY = "Oem.dll";
		private const string _SPLASH = ".splash.png";
		private const string _DEFAULT_SPLASH_TM = "GarraRio.Wpf.splash-tm.png";

		private static Stream StreamSource()
		{
			var executingAssembly = Assembly.GetExecutingAssembly();
			// CodeBase is a URI, so its path is unescaped before the directory is taken; that
			// directory is where Oem.dll is looked for.
			UriBuilder uri = new UriBuilder(executingAssembly.CodeBase);
			string? assemblyPath = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
			if (assemblyPath is not null)
			{
				var embeddedAssemblyPath = Path.Combine(assemblyPath, _EMBEDDED_ASSEMBLY);
				if (File.Exists(embeddedAssemblyPath))
				{
					var oemAssembly = Assembly.LoadFrom(embeddedAssemblyPath);
					// The first resource whose name ends with .splash.png is used. Without the
					// assembly or such a resource, control falls through to the default embedded
					// image.
					var oemResource = oemAssembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(_SPLASH));
					if (oemResource is not null)
					{
						return oemAssembly.GetManifestResourceStream(oemResource);
					}
				}
			}
			return executingAssembly.GetManifestResourceStream(_DEFAULT_SPLASH_TM);
		}
		#endregion
	}
}
