using System.Runtime.CompilerServices;

// The plug-in's tests reach the internal file loader and writer and the options dialog.
[assembly: InternalsVisibleTo("NoiseVibrationHarshness.Tests")]
