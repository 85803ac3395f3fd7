/*
 * A dialog that shows a crash report's text under the caller's title, centred on its owner window,
 * or on the screen when the owner is null.
 */
using System.Windows;

namespace CrashReporter.WPF;

/// <summary>
/// Interaction logic for CrashReportViewer.xaml
/// </summary>
public partial class CrashReportViewer
    : Window
{
    public CrashReportViewer(string report, string title, Window owner)
    {
        Title = title;
        Owner = owner;
        this.report = report;
        WindowStartupLocation = Owner != null 
            ? WindowStartupLocation.CenterOwner
            : WindowStartupLocation.CenterScreen;
        
        InitializeComponent();
    }

    public string Report => report;

    private readonly string report;
}
