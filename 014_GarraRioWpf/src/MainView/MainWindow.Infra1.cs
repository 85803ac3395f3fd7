namespace GarraRio.Wpf.MainView
{
    /// <summary>
    /// The main window, as the popup window names it (infra-1); MainWindow.xaml.cs holds the window.
    /// </summary>
    internal sealed partial class MainWindow
    {
    }
}
