/*
 * Exposes four of a SimpleLabel's properties as one object, with every get and set passed straight
 * to that label; the attribute makes designers display it through SimpleLabelConfigConverter.
 */
using System.ComponentModel;
using System.Drawing;

namespace SimpleControls
{
    [TypeConverter(typeof(Converters.SimpleLabelConfigConverter))]
	public class SimpleLabelConfig
	{
		#region Members
            /// <summary>
            /// Never checked for null, so a config built around null throws on its first property
            /// access.
            /// </summary>
            private SimpleLabel _owner;
		#endregion

		#region Properties
			public bool Visible{
				get {return _owner.Visible;}
				set {_owner.Visible=value;}
			}

			public string Text {
				get{return _owner.Text;}
				set{_owner.Text = value;}
			}
			public Font Font {
				get {return _owner.Font;}
				set {_owner.Font = value;}
			}
			 public ContentAlignment TextAlign {
				get {return _owner.TextAlign;}
				set {_owner.TextAlign = value;} 
			}
		#endregion

		#region Constructors
			public SimpleLabelConfig(SimpleLabel l)
			{
				_owner=l;
			}
		#endregion
	}
}
