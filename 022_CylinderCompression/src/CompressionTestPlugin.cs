/*
 * Registers the compression test under the name "CompressionTest" with a resource title, and each
 * CreatePlugin call builds a new CompressionTestControl for it.
 */
using System.Windows.Forms;
using CylinderCompression.Properties;

public class CompressionTestPlugin
    : PluginBase
{
    public override string Name
    {
        get
        {
            return "CompressionTest";
        }
    }

    protected override string DefaultTitle
    {
        get
        {
            return Resources.PluginTitle;
        }
    }

    public override IPlugin CreatePlugin()
    {
        return new CompressionTestControl(this);
    }

}
