namespace MelnoZa.Common
{
	/// <summary>
	/// The sender-plus-arguments handler shape used by IMelnoZaPlugin.Message.
	/// </summary>
	public delegate void MessageDelegate(object sender, MessageEventArgs args);
}
