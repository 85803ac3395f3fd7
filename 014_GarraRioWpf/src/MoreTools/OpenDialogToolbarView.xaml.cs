/*
 * Builds a toolbar control from its markup alone, with no label key or view model set in code.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class OpenDialogToolbarView : UserControl, IComponentConnector
{
    public OpenDialogToolbarView()
    {
        InitializeComponent();
    }
}
