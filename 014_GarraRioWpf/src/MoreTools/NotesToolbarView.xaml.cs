/*
 * Builds a toolbar control from its markup and gives the Notes element its label resource key.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.Resources;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class NotesToolbarView : UserControl, IComponentConnector
{
    public NotesToolbarView()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which assigns the named Notes element.
        Notes.LabelResourceId = "ToolbarNotesTitle";
    }
}
