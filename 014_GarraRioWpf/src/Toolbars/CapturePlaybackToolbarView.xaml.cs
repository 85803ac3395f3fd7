using System.Windows.Controls;

namespace GarraRio.Wpf.Toolbars{internal sealed partial class CapturePlaybackToolbarView:UserControl{public CapturePlaybackToolbarView(){InitializeComponent();}}}
