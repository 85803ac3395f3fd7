using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleControls
{
	/// <summary>
	/// Simple image control.
	/// </summary>
	public class SimpleImage:SimpleControl
	{
		/// <summary>
		///	Determines how the image is laid out.
		/// </summary>
		public enum ImageLayouts
		{
			/// <summary>
			/// Image is laid at left upper corner.
			/// </summary>
			None,
			Tile,
			Center,
			/// <summary>
			/// Image is stretched or shrinked to size of control.
			/// </summary>
			Stretch
		}

		#region	Protected Members
			///<summary>
			/// Determines the background image of all client area.
			///</summary>
			protected Image image;
			///<summary>
			/// Determines how the image is laid out.
			///</summary>
			protected ImageLayouts imageLayout;
			///<summary>
			/// Determines at how much image will be scaled.
			///</summary>
			protected float scale =1;
		#endregion

		#region Properties

			/// <summary>
			/// Property - Image
			/// </summary>
			/// <value>Image to be rendered into control's client area.</value>
			public Image Image
			{
				get{return image;}
				set{image=value;}
			}
			/// <summary>
			/// Property - ImageLayout
			/// </summary>
			/// <value><see cref="ImageLayouts"/></value>
			public ImageLayouts ImageLayout
			{
				get{return imageLayout;}
				set{imageLayout=value;}
			}
			/// <summary>
			/// Property - Scale
			/// </summary>
			/// <value>Determines at how much image will be scaled.</value>
			public float Scale
			{
				get{return scale;}
				set{scale=value;}
			}
		#endregion

		#region Length Properties
			/// <summary>
			/// Property - PreferredClientWidth
			/// </summary>
			/// <value><see cref="SimpleControl.PreferredClientWidth"/></value>
			/// <remarks>
			/// Calculates width of client rectangle depending on scale and <see cref="Image"/> witdth.
			/// </remarks>
			protected override int PreferredClientWidth
			{
				get{
					// With no image the preferred size is 1 pixel rather than 0, so layout never
					// gets an empty client area.
					if(image==null)return 1;
					// Scale multiplies the image width and rounds to the nearest pixel, e.g. a 100
					// pixel wide image at scale 1.5 asks for 150.
					return (int)Math.Round(image.Width*scale);
				}
			}
			/// <summary>
			/// Property - PreferredClientHeight
			/// </summary>
			/// <value><see cref="SimpleControl.PreferredClientHeight"/></value>
			/// <remarks>
			/// Calculates height of client rectangle depending on scale and <see cref="Image"/> height.
			/// </remarks>
			protected override int PreferredClientHeight
			{
				get{
					if(image==null)return 1;
					// Same rounding as the width, e.g. a 40 pixel high image at scale 0.25 asks
					// for 10.
					return (int)Math.Round(image.Height*scale);
				}
			}
		#endregion

		#region Constructors
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="filename">Name of file to take an image from.</param>
			public SimpleImage(string filename)
			{
				// Loads the file at construction, so a missing or unreadable file fails here
				// rather than at paint time.
				this.image=Image.FromFile(filename);
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="image">Image to be rendered.</param>
			public SimpleImage(Image image)
			{
				this.image=image;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="filename">File name to get data from.</param>
			public SimpleImage(ISimpleContainer parent,string filename)
				:base(parent)
			{
				this.image=Image.FromFile(filename);
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="image">Bitmap to display.</param>
			public SimpleImage(ISimpleContainer parent,Image image)
				:base(parent)
			{
				this.image=image;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="rectangle">Rectangle coordinates and size for this control.</param>
			/// <param name="filename">File name to take bitmap from.</param>
			public SimpleImage(ISimpleContainer parent,Rectangle rectangle,string filename)
				:base(parent,rectangle)
			{
				this.image=Image.FromFile(filename);
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleImage" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="rectangle">Rectangle coordinates and size for this control.</param>
			/// <param name="image">Image to be rendered.</param>
			public SimpleImage(ISimpleContainer parent,Rectangle rectangle,Image image)
				:base(parent,rectangle)
			{
				this.image=image;
			}
		#endregion

		/// <summary>
		/// override - OnPaint
		/// </summary>
		/// <remarks>
		/// Paints the image depending on image layout and <see cref="SimpleControl"/>'s ClientRectangle
		/// </remarks>
		protected override void OnPaint(PaintEventArgs args)
		{
			// A null image paints nothing, and the background is left as drawn by the base
			// control.
			if(image!=null)
			switch(imageLayout)
			{
				case ImageLayouts.None:
					// Draws from the client origin at the scaled size and does not clip to the
					// client rectangle, so a scale above the fit can paint past it.
					args.Graphics.DrawImage(image,ClientRectangle.X,ClientRectangle.Y,image.Width*scale,image.Height*scale);
					break;
				case ImageLayouts.Stretch:
					// Stretch ignores scale and fits the image to the client rectangle, changing
					// its aspect ratio if the shapes differ.
					args.Graphics.DrawImage(image,ClientRectangle);
					break;
				// Tile and Center fall through here and are not painted.
				default:
					break;
			}
		}
	}
}
