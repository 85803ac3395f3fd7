/*
 * Code-behind for a user control whose only logic is the XAML-generated InitializeComponent call
 * in its constructor; it declares IComponentConnector, the interface that generated code uses to
 * connect named elements.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using Velbebex.ViewModels;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using NorleFen.Localisation;
using System.Reactive.Disposables;
using NorleFen.Analysis;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for TotalPowerView.xaml
    /// </summary>
    internal sealed partial class TotalPowerView : UserControl, IComponentConnector
    {
        public TotalPowerView()
        {
            this.InitializeComponent();
        }
    }
}
