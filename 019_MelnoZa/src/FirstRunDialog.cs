/*
 * Shows a first-run form whose usage-statistics panel is bound to the app's stats instance,
 * product name and privacy policy, saving its choices on OK.
 */
using System.Windows.Forms;
using Velbebex.UsageStats;
using Velbebex.Common;
using MelnoZa.Common;

internal partial class FirstRunDialog : Form
{
    public FirstRunDialog()
    {
        InitializeComponent();
        _usageStatisticsPanel.SetUsagePanel(MelnozaUsageStats.Instance, Application.ProductName, MelnoZa.Common.Properties.Resources.PrivacyPolicy);
    }

    void OK_Click(object sender, System.EventArgs e)
    {
        _usageStatisticsPanel.SaveChanges();
        Close();
    }
}
