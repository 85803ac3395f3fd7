/*
 * Code-behind for a user control that fills a label's content with a localized string from a
 * localizer resolved by key from the IoC container.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows.Controls;

namespace GarraRio.Wpf.Persistence.OptionsPanel
{
    /// <summary>
    /// Interaction logic for PersistenceLineDrawingView.xaml
    /// </summary>
    internal sealed partial class PersistenceLineDrawingView : UserControl
    {
        private static readonly Localizer Resource = VelbebexIoC.Default.Resolve<Localizer>("LINE_DRAWING_LOCALIZER");

        public PersistenceLineDrawingView()
        {
            InitializeComponent();
            // This must run after InitializeComponent, which assigns the named
            // PersistenceLineDrawing element; before that call the field is null.
            this.PersistenceLineDrawing.Content = Resource.GetString("LineDrawingContent");
        }

    }
}
