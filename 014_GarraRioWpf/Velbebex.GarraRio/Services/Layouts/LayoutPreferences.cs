using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velbebex.Common;
using Velbebex.Common.Preferences;

namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// The main window's layout and the panels' state, kept between starts in a file under the user's local
    /// data folder: the window's place and size, where the options panels open and the favourite tools.
    /// </summary>
    public sealed class LayoutPreferences
    {
        private static readonly Lazy<LayoutPreferences> DefaultInstance = new Lazy<LayoutPreferences>(() => Load(DefaultFilePath));

        private PanelPosition _panelsPosition = PanelPosition.Docked;

        private LayoutPreferences(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>The program's layout, read from <see cref="DefaultFilePath"/> when first asked for.</summary>
        public static LayoutPreferences Instance => DefaultInstance.Value;

        /// <summary>GarraRioLayout.xml in the user's local data folder.</summary>
        public static string DefaultFilePath => Path.Combine(ApplicationPaths.LocalUserData, "GarraRioLayout.xml");

        /// <summary>The file the layout is read from and saved to.</summary>
        public string FilePath { get; }

        /// <summary>Raised when the options panels move.</summary>
        public event Action<PanelPosition> PanelsPositionChanged;

        public PanelPosition PanelsPosition
        {
            get => _panelsPosition;
            set
            {
                if (_panelsPosition == value)
                    return;
                _panelsPosition = value;
                PanelsPositionChanged?.Invoke(value);
            }
        }

        /// <summary>The main window's left edge; NaN until the window has been placed.</summary>
        public double WindowLeft { get; set; } = double.NaN;

        /// <summary>The main window's top edge; NaN until the window has been placed.</summary>
        public double WindowTop { get; set; } = double.NaN;

        public double WindowWidth { get; set; } = 1280;

        public double WindowHeight { get; set; } = 800;

        public bool WindowMaximized { get; set; }

        /// <summary>The favourite tools by name, in the order they were chosen.</summary>
        public IList<string> Favourites { get; } = new List<string>();

        /// <summary>
        /// The layout kept in <paramref name="filePath"/>; the defaults when the file is missing or cannot be
        /// read, and for each value it lacks.
        /// </summary>
        public static LayoutPreferences Load(string filePath)
        {
            var preferences = new LayoutPreferences(filePath);
            if (!File.Exists(filePath))
                return preferences;
            try
            {
                var root = XDocument.Load(filePath).Root;
                var window = root?.Element("Window");
                preferences.WindowLeft = Read(window, "Left", preferences.WindowLeft);
                preferences.WindowTop = Read(window, "Top", preferences.WindowTop);
                preferences.WindowWidth = Read(window, "Width", preferences.WindowWidth);
                preferences.WindowHeight = Read(window, "Height", preferences.WindowHeight);
                preferences.WindowMaximized = (bool?)window?.Attribute("Maximized") ?? false;
                if (Enum.TryParse((string)root?.Element("Panels")?.Attribute("Position"), out PanelPosition position))
                    preferences._panelsPosition = position;
                foreach (var tool in root?.Element("Favourites")?.Elements("Tool") ?? Enumerable.Empty<XElement>())
                    preferences.Favourites.Add(tool.Value);
            }
            catch (Exception error)
            {
                Tracer.WriteException(TraceLevel.Warning, "GarraRio: the layout " + filePath + " cannot be read; the defaults are used.", error);
            }

            return preferences;
        }

        /// <summary>Writes the layout to <see cref="FilePath"/>.</summary>
        public void Save()
        {
            var document = new XDocument(new XElement("GarraRioLayout",
                new XElement("Window",
                    new XAttribute("Left", Write(WindowLeft)),
                    new XAttribute("Top", Write(WindowTop)),
                    new XAttribute("Width", Write(WindowWidth)),
                    new XAttribute("Height", Write(WindowHeight)),
                    new XAttribute("Maximized", WindowMaximized)),
                new XElement("Panels", new XAttribute("Position", PanelsPosition)),
                new XElement("Favourites", Favourites.Select(tool => new XElement("Tool", tool)))));
            document.Save(FilePath);
        }

        private static double Read(XElement element, string name, double defaultValue)
        {
            return double.TryParse((string)element?.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }

        private static string Write(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
