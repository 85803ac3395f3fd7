/*
 * Adds a balancing plugin variant that accepts a single intelligent clamp probe, defaults to the
 * M156Prop balancing configuration and warns the user when that probe drops out. Each call to
 * GetIntelligentProbeErrorMessage compares the probe's current connection with the one seen on the
 * previous call, and shows the warning only on a connected-to-disconnected change while the base
 * method reports no error.
 */
using System.Windows.Forms;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using NorleFen.DalDefinitions;
using NorleFen.Resources;
using PropshaftBalancing;
using PropshaftBalancing.Config.Interfaces;

internal class M156BalancingPlugin : BaseBalancePlugin
{
    /// <summary>
    /// Connection state seen on the previous call; starts false, so no warning can appear before
    /// the probe has first been seen connected.
    /// </summary>
    private bool lastState;
    public M156BalancingPlugin(MelnoZa.Common.IMelnoZaPluginDescriptor descriptor)
      : base(descriptor)
    {
        VelbebexConnectProbe[] myClamps = new VelbebexConnectProbe[1] { VelbebexConnectProbe.IntelligentProbeMeggerBloc };
        // Each of the other three probe lists holds one element left at the enum's default value.
        VelbebexConnectProbe[] myVats = new VelbebexConnectProbe[1];
        VelbebexConnectProbe[] myCars = new VelbebexConnectProbe[1];
        VelbebexConnectProbe[] myObds = new VelbebexConnectProbe[1];
        this.AllowedIntelligentProbes = new MelnoZa.Common.AllowedIntelligentProbes(myClamps, myVats, myCars, myObds);
    }

    protected override IBalanceConfig DefaultBalanceConfig => StandardBalancingConfigurations.M156Prop;

    public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] probeStatuses, string productName, IConverter converter)
    {
        // Only the first status is looked at; a null array leaves probe null, which makes
        // currentState false.
        var probe = probeStatuses != null ? probeStatuses[0] : null;
        var resourceProvider = Velbebex.SimpleIoC.Current.Resolve<IAppResourceProvider>();
        string errorMessage = base.GetIntelligentProbeErrorMessage(probeStatuses, productName, converter);
        bool currentState = probe?.ProbeName == VelbebexConnectProbe.IntelligentProbeMeggerBloc &&
                            probe.IsConnected;
        // Example: previous call connected (lastState true), now disconnected and base message
        // empty: the box shows once; the next call finds lastState false and stays silent.
        if (string.IsNullOrWhiteSpace(errorMessage) && this.lastState && !currentState)
        {
            MessageBox.Show(this, string.Format(AppResources.GetString("ProbeDisconnected", true, false),
                                resourceProvider.GetString(ResourceBundles.VelbebexConnectProbes,
                                    $"DeviceProbe{VelbebexConnectProbe.IntelligentProbeMeggerBloc}LongName", true)),
                productName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        // Updated after the check so the next call compares against this call's state.
        this.lastState = currentState;
        return errorMessage;
    }
}
