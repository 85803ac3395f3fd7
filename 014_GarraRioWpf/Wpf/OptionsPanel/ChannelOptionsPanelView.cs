namespace GarraRio.Wpf.OptionsPanel
{
    internal sealed partial class ChannelOptionsPanelView
    {
        /// <summary>
        /// The height the manage-probes button takes with the space around it, which the probe controls leave
        /// free below them.
        /// </summary>
        private const double ManageProbesButtonSpacingAndMargins = 40;
    }
}
