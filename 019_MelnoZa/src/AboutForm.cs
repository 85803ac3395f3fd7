using MelnoZa;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Drivers;
using Velbebex.Devices;
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;


/// <summary>
/// Summary description for AboutForm.
/// </summary>
internal partial class AboutForm : Form
{
	#region Constructors

	public AboutForm()
	{
		// This must run first, because it creates the picture box and layout panel that the next
		// lines use; before it, those fields are null.
		InitializeComponent();
		//Load the splash image from the resources
		pictureBoxSplash.Image = AppResources.GetImage("splash");
		// With KeyPreview on, the form sees key presses before its focused control does.
		KeyPreview = true;

		//Resize the for to suit the splash image
		ClientSize = new Size(pictureBoxSplash.PreferredSize.Width, tableLayoutPanel.PreferredSize.Height);

		SetTextAndCaptions();
	}



	#endregion

	#region Version

	/// <summary>
	/// Gets the short-form version of the formatted version number (Major.Minor.HotfixNumber)
	/// </summary>
	private static string Version
	{
		get
		{
			var fullVersion = System.Windows.Forms.Application.ProductVersion;
			// Keeps the text before the first '+', so "1.2.3+abc" gives "1.2.3"; a version with no
			// '+' comes back whole.
			var shortVersion = fullVersion.Split('+')[0];
			return string.Format(shortVersion);
		}
	}

	#endregion

	#region Assembly Attribute Accessors

	private static string AssemblyDescription
	{
		get
		{
			var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyDescriptionAttribute), false);
			return attributes.Length == 0 ? string.Empty : ((System.Reflection.AssemblyDescriptionAttribute) attributes[0]).Description;
		}
	}

	private static string AssemblyProduct
	{
		get
		{
			var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyProductAttribute), false);
			return attributes.Length == 0 ? string.Empty : ((System.Reflection.AssemblyProductAttribute) attributes[0]).Product;
		}
	}

	private static string AssemblyCopyright
	{
		get
		{
			var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyCopyrightAttribute), false);
			return attributes.Length == 0 ? string.Empty : ((System.Reflection.AssemblyCopyrightAttribute) attributes[0]).Copyright;
		}
	}
	#endregion

	protected override bool IsInputKey(Keys keyData)
	{
		// Treats a bare Alt press as input for the form; any other key falls through to the
		// default handling.
		if(keyData == Keys.Alt)
			return true;
		return base.IsInputKey(keyData);
	}


	#region Initialisation methods

	/// <summary>
	/// Shows the licence agreement when the user clicks on it!
	/// </summary>
	private void OnLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		MelnoZaHelp.ShowHelp(this, HelpNavigator.Topic, @"licenceagreement.htm");
	}


	/// <summary>
	/// Sets all the text and the caption
	/// </summary>
	private void SetTextAndCaptions()
	{
        // Takes the name from the application resources and, only when that gives null, from the
        // feature lookup.
        string overrideApplicationName = AppResources.GetString("ApplicationName", true, false) ??
                                         MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("ApplicationName");

        // set the form text
        Text = string.Format("{0} {1}", MelnoZa.Properties.Resources.Caption_About, overrideApplicationName);

        var descriptionText = new StringBuilder();

        descriptionText.AppendLine(string.Format("{0} - {1}", AssemblyProduct, AssemblyDescription));
        descriptionText.AppendLine(AssemblyCopyright);
        descriptionText.AppendLine(string.Format("{0}: {1}", MelnoZa.Properties.Resources.Caption_Version,Version));

        descriptionText.AppendLine();
        descriptionText.Append(string.Format("{0}:", MelnoZa.Properties.Resources.Caption_Driver));
        descriptionText.AppendLine();

        // Each driver gets its own try block, so if reading one driver's filename or version
        // throws, only that driver's line is missing and the rest still appear.
        try
        {
            descriptionText.AppendLine(string.Format(" {0} ({1})", Velbebex.Devices.PS3000.DriverFilename, Velbebex.Drivers.PS3000.Version));
        }
        catch
        {

        }
        try
        {
            descriptionText.AppendLine(string.Format(" {0} ({1})", Velbebex.Devices.PS4000.DriverFilename, Velbebex.Drivers.PS4000.Version));
        }
        catch
        {

        }
        try
        {
            descriptionText.AppendLine(string.Format(" {0} ({1})", Velbebex.Devices.PS4000A.DriverFilename, Velbebex.Drivers.PS4000A.Version));
        }
        catch
        {
        }

        textBoxDescription.Text = descriptionText.ToString();
	}
	#endregion
	
}
