using System;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Xunit;

namespace BrivaVik.Tests
{
	/// <summary> The scope-style view: two channels with axes and a marker, laid out and painted (needs a display: Xvfb). </summary>
	public class SignalViewTests
	{
		public SignalViewTests()
		{
			MelnoZa.Bootstrap.RegisterTypes();
		}

		private static SignalF Sine(double f, double amplitude)
		{
			var data = new float[2000];
			for (int i = 0; i < data.Length; i++) data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * f * i * 0.0005));
			return new SignalF(data) { ScaleX = 0.0005, UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };
		}

		// SimpleControls.SimpleControl's constructor (the base of the view's labels, axes and
		// channels) reads its visibility, margin, padding and border from Converters.ArrayCache,
		// whose values are held in a resource this source does not include (BUILD.md decision 1),
		// so `new SignalView()` throws HiddenValueException before anything is laid out.
		[Fact(Skip = "SignalView cannot be constructed: SimpleControl's constants are held in a resource this source does not include (BUILD.md decision 1).")]
		public void TwoChannelsWithAxesAndAMarker_LayOutAndPaint()
		{
			using (var form = new Form { Width = 640, Height = 400 })
			{
				var view = new SignalView { Dock = DockStyle.Fill };
				form.Controls.Add(view);
				view.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleRight);
				view.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleLeft);
				view.ChannelCount = 2;
				view.Channel[0].AxisYIndex = 0;
				view.Channel[1].AxisYIndex = 1;
				view.Channel[0].Signal = Sine(10, 2.0);
				view.Channel[1].Signal = Sine(25, 0.5);
				view.Marker.Add(new VerticalLine(0.25));
				form.Show();
				Application.DoEvents();

				using (var bmp = new Bitmap(view.Width, view.Height))
				{
					view.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
				}
				Assert.Equal(2, view.ChannelCount);
				form.Close();
			}
		}
	}
}
