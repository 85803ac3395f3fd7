/*
 * A plot control for compression results with three layouts, chosen by CurrentView before Update
 * is called. Normal shows the compression signal with an optional pressure trace on a right-hand
 * axis, and RawSignal shows the two input channels. LpSignal shows the filtered signal with
 * turning-point crosses and the slow battery-drop curve. Both diagnostic layouts shade the regions
 * outside the cranking range and outside the valid-events range, and LpSignal also draws a
 * vertical line at each entry of Times. Update clears the previous signals, markers and axes each
 * time, so it can be called again with new results.
 */
using System;
using System.Linq;

using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Controls;
using BrivaVik.Signals;

using CylinderCompression.Analyser;

namespace CylinderCompression.Controls
{
    public class CompressionSignalView : SignalView
    {
        /// <summary>
        /// Selects which layout Update draws. Changing it has no visible effect until Update runs
        /// again.
        /// </summary>
        private SignalViews _currentView;

        /// <summary>
        /// The starting layout has three channels on two axes; Update replaces the axes and channel
        /// count when a result is drawn.
        /// </summary>
        public CompressionSignalView()
        {
            this.Title.Text = Properties.Resources.CaptionCompression;

            this.LabelY.Visible = false; // y-axis labels are shown individually
            this.LabelX.Text = Properties.Resources.CaptionTime;
            this.MouseZooming = System.Windows.Forms.ScrollBars.Horizontal;

            // Axis assignment by channel should be done before clearing and adding the
            // signal. Otherwise the signals are concatenated for the wrong axes.
            this.XRangeOffset = 0.5;
            this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Left, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Black, System.Drawing.ContentAlignment.MiddleRight);
            this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Right, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Black, System.Drawing.ContentAlignment.MiddleLeft);
            this.ChannelCount = 3;
            this.Channel[0].Pen = System.Drawing.Pens.Black;
            this.Channel[0].AxisYIndex = 0;
            this.Channel[1].Pen = System.Drawing.Pens.DarkGray;
            this.Channel[1].AxisYIndex = 1;
            this.Channel[2].Pen = System.Drawing.Pens.DarkGray;
            this.Channel[2].AxisYIndex = 0;

            this.Refresh();

            this.Invalidate();
        }

        public SignalViews CurrentView
        {
            get
            {
                return _currentView;
            }
            set
            {
                _currentView = value;
            }
        }

        /// <summary>
        /// Declared without override, so it runs only when called through a CompressionSignalView
        /// reference. After the base clear it restores automatic scaling on both axes.
        /// </summary>
        public void Clear()
        {
            base.Clear();

            this.AutoScaleX = true;
            this.AutoScaleY = true;
        }

        /// <summary>
        /// A null result leaves the view empty after clearing.
        /// </summary>
        public void Update(CompressionTestResult result)
        {
            this.Clear();

            this.AutoScale = true;
            this.MouseMode = BrivaVik.Controls.MouseModes.Zooming;
            this.MouseZooming = System.Windows.Forms.ScrollBars.Horizontal;
            // View-level and per-channel markers are both cleared so bands and crosses from an
            // earlier draw do not carry over.
            this.Marker.Clear();
            for (int i = 0; i < this.Channel.Count; i++)
            {
                this.Channel[i].Marker.Clear();
            }

            if (result != null)
            {
                if (CurrentView == SignalViews.Normal)
                {
                    this.Title.Text = Properties.Resources.CaptionChannelBCompression;
                    this.LabelX.Text = Properties.Resources.CaptionTime;
                    this.AxesY.Clear();
                    this.AxesY.Add(false, System.Windows.Forms.LeftRightAlignment.Left, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Black, System.Drawing.ContentAlignment.MiddleRight);
                    // Only with a pressure sensor does the right axis get the dark gray setup that
                    // matches the pressure pen.
                    if (result.Arguments.UsePressureSensor)
                    {
                        this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Right, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.DarkGray, System.Drawing.ContentAlignment.MiddleLeft);
                    }
                    else
                    {
                        this.AxesY.Add(false, System.Windows.Forms.LeftRightAlignment.Right, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Black, System.Drawing.ContentAlignment.MiddleLeft);
                    }
                    this.ChannelCount = 2;
                    this.Channel[0].AxisYIndex = 0;
                    this.Channel[0].Pen = System.Drawing.Pens.Black;
                    this.Channel[0].Signal = result.CompressionSignal;
                    // With no compression signal the second channel is emptied and the X range is
                    // left as autoscaling sets it.
                    if (result.CompressionSignal != null)
                    {
                        RangeD range = this.Channel[0].Signal.RangeX;
                        if (result.Arguments.UsePressureSensor)
                        {
                            this.Channel[1].AxisYIndex = 1;
                            this.Channel[1].Pen = System.Drawing.Pens.DarkGray;
                            if (result.Arguments.UsePressureSensor)
                            {
                                this.Channel[1].Signal = result.PressureSignal;
                            }
                            else
                            {
                                this.Channel[1].Signal = result.Arguments.ChannelB;
                            }
                            
                            // Each side is padded by 0.3: a range of 0.5 to 1.2 becomes 0.2 to
                            // 1.5.
                            if (this.Channel[1].RangeY.Length < 2.0)
                            {
                                // Ensure that the pressure axis shows at least 2V
                                this.Channel[1].RangeY = new RangeD(Channel[1].RangeY.Low - 0.3, Channel[1].RangeY.High + 0.3);
                            }

                            if (this.Channel[1] != null && this.Channel[1].Signal != null)
                            {
                                RangeD rangeP = this.Channel[1].Signal.RangeX;
                                // The X range becomes the union of both signals' time spans, so
                                // neither trace is cut off.
                                range = new RangeD(Math.Min(rangeP.Low, range.Low), Math.Max(rangeP.High, range.High));
                            }
                        }

                        // XRangeOffset, 0.5 as set in the constructor, is added to the start only:
                        // a span of 0 to 8 is shown from 0.5 to 8.
                        this.RangeX.Set(range.Low + this.XRangeOffset, range.High);
                    }
                    else
                    {
                        this.Channel[1].Signal = null;
                    }

                    return;
                }
                else if (CurrentView == SignalViews.RawSignal)
                {
                    this.Title.Text = Properties.Resources.CaptionRawVoltage;
                    this.LabelX.Text = Properties.Resources.CaptionTime;
                    this.AxesY.Clear();
                    this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Left, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Blue, System.Drawing.ContentAlignment.MiddleRight);
                    this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Right, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Red, System.Drawing.ContentAlignment.MiddleLeft);
                    this.ChannelCount = 2;
                    this.Channel[0].AxisYIndex = 0;
                    this.Channel[0].Pen = System.Drawing.Pens.Blue;

                    this.Channel[0].Signal = result.Arguments.ChannelA;
                    // Channel B goes on the right axis only when a pressure sensor is used.
                    if (result.Arguments.UsePressureSensor)
                    {
                        this.Channel[1].AxisYIndex = 1;
                        this.Channel[1].Pen = System.Drawing.Pens.Red;
                        this.Channel[1].Signal = result.Arguments.ChannelB;
                    }
                    this.Marker.Clear();
                    // Four open-ended bands cover everything before and after the cranking range
                    // and before and after the valid-events range. Only the stretch inside both
                    // ranges stays unshaded.
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(double.NegativeInfinity, result.CrankingRange.Low)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(result.CrankingRange.High, double.PositiveInfinity)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(double.NegativeInfinity, result.ValidEventsRange.Low)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(result.ValidEventsRange.High, double.PositiveInfinity)));

                    // Mostly just to update the axis ranges in case errors occurred
                    this.AutoScale = true;

                    // Battery channel should always be at least 200mV
                    if (this.Channel[1].Signal != null)
                    {
                        // Union with -0.01 to 0.2 widens small ranges: a signal from 0.05 to 0.1
                        // is shown from -0.01 to 0.2.
                        this.Channel[1].RangeY = this.Channel[1].Signal.RangeY.Union(new RangeD(-0.01, 0.2));
                    }
                }
                else if (CurrentView == SignalViews.LpSignal)
                {
                    this.Title.Text = Properties.Resources.CaptionFilteredVoltage;
                    this.LabelX.Text = Properties.Resources.CaptionTime;
                    this.AxesY.Clear();
                    this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Left, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Blue, System.Drawing.ContentAlignment.MiddleRight);
                    this.AxesY.Add(true, System.Windows.Forms.LeftRightAlignment.Right, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Color.Red, System.Drawing.ContentAlignment.MiddleLeft);
                    // Four channels are allocated, but only the first two are given signals here.
                    this.ChannelCount = 4;
                    this.Channel[0].AxisYIndex = 0;
                    this.Channel[0].Pen = System.Drawing.Pens.DarkBlue;
                    this.Channel[0].Signal = result.FilteredSignal;
                    if (result.TurningPoints != null)
                    {
                        for (int i = 0; i < result.TurningPoints.Length; i++)
                        {
                            var turningPoint = result.TurningPoints[i];
                            // Each turning point gets a small cross centred on it: a horizontal
                            // tick 0.0002 wide in X and a vertical tick 0.06 tall in Y.
                            this.Channel[0].Marker.Add(new BrivaVik.Controls.HorizontalLine( turningPoint.Y, new BrivaVik.Ranges.RangeD(turningPoint.X - 0.0001, turningPoint.X + 0.0001)));
                            this.Channel[0].Marker.Add(new BrivaVik.Controls.VerticalLine(   turningPoint.X, new BrivaVik.Ranges.RangeD(turningPoint.Y - 0.03, turningPoint.Y + 0.03)));
                        }
                    }
                    // The battery-drop curve shares the left axis with the filtered signal so both
                    // are read on one scale.
                    this.Channel[1].AxisYIndex = 0;
                    this.Channel[1].Pen = System.Drawing.Pens.Blue;
                    this.Channel[1].Signal = result.SlowBatteryDrop;
                    this.Marker.Clear();
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(double.NegativeInfinity, result.CrankingRange.Low)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(result.CrankingRange.High, double.PositiveInfinity)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(double.NegativeInfinity, result.ValidEventsRange.Low)));
                    this.Marker.Add(new VerticalBand(new BrivaVik.Ranges.RangeD(result.ValidEventsRange.High, double.PositiveInfinity)));
                    if (result.Times != null)
                    {
                        for (int i = 0; i < result.Times.Length; i++)
                        {
                            // Adds one vertical line per entry in Times, with no range limit
                            // given.
                            this.Marker.Add(new VerticalLine(result.Times[i]));
                        }
                    }

                    // Rescales after all signals and markers are set so the axes fit the new data.
                    this.AutoScale = true;
                }
            }
        }
    }
}
