using System.Windows.Forms;
using BatteryTest.Properties;

/// <summary>
/// Start test plugin.
/// </summary>
public class StartTestPlugin : TestPlugin {
  #region Plugin overrides
  /// <summary>
  /// Gets the internal name of the plugin.
  /// </summary>
  /// <value>The plugin name.</value>
  public override string Name {
    get {
      // Internal name of the plugin, kept apart from the localised title below.
      return "StartTest";
    }
  }

  /// <summary>
  /// Gets the default title of the plugin.
  /// </summary>
  /// <value>The plugin title.</value>
  protected override string DefaultTitle {
    get {
      return Resources.StartTestPluginTitle;
    }
  }

  /// <summary>
  /// Creates the plugin control.
  /// </summary>
  /// <returns>The plugin control.</returns>
  public override IPlugin CreatePlugin() {
    // Each call builds a new control bound to this plugin.
    return new StartTestControl(this);
  }
  #endregion
}
