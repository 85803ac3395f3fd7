/*
 * Builds a toolbar control from its markup and gives the Masks element its label resource key.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.Resources;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MasksToolbarView : UserControl, IComponentConnector
{
    public MasksToolbarView()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which assigns the named Masks element.
        Masks.LabelResourceId = "ToolbarMasksTitle";
    }
}
