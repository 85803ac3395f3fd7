/*
 * Starts the crash reporter: loads shared resources, exits at once without enough arguments, then
 * shows the main window modally and puts any exception's message in a box.
 */
using System;
using System.Windows;

namespace CrashReporter.WPF;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    private void OnApplicationStartup(object sender, StartupEventArgs e)
    {
        Common.Bootstrap.InitialiseResources();

        // StartupEventArgs leaves out the program name, so three arguments here give MainWindow
        // entries at indices 1 to 3 of the full command line.
        if(e.Args.Length < 3)
        {
            Shutdown(0);
            return;
        }
        
        try
        {
            var mainWindow = new MainWindow();
            mainWindow.ShowDialog();
        }
        catch(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }
}
