/*
 * Configures channel 0 of the converter for one of three captures: AC block or rapid capture sized
 * to a duration, or a fixed DC block capture. Each disables the other channels and sets a
 * NoTrigger source. A converter must be assigned through Converter first, because each configure
 * method throws ConverterNotFoundException otherwise.
 */
using Velbebex;
using Velbebex.Devices;
using BrivaVik.Ranges;
using System;

internal class CaptureConfigurator
{
	private IConverter converter;

	private static readonly RangeD InputRange = new RangeD(-1.0, 1.0);

	public IConverter Converter
	{
		// Throws while no converter is set, so a configure method fails before it changes any
		// device state. IsConnected reads the field directly, so it can be polled without
		// throwing.
		private get
		{
			if (this.converter == null)
			{
				throw new ConverterNotFoundException();
			}
			return this.converter;
		}
		set
		{
			this.converter = value;
		}
	}

	public bool IsConnected
	{
		get
		{
			return this.converter != null;
		}
	}

	public void ConfigureBlockCapture(double duration)
	{
		IConverter converter = this.Converter;
		converter.Stop();
		converter.DisableAllChannels();
		IProbeSource probeSource = converter.Channel[0] as IProbeSource;
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		converter.Channel[0].Set(CaptureConfigurator.InputRange, ChannelCouplings.AC);
		converter.Channel[0].Enable();
		converter.CaptureMode = CaptureModes.Block;
		converter.TimeBase.Rate = 156250.0;
		// The sample count is rate times duration, rounded up: 0.5 s at 156250 Hz gives 78125
		// samples. If that exceeds the converter's count limit, the count is capped at the limit
		// and the rate is lowered so the capture still spans the duration.
		if (Math.Ceiling(converter.TimeBase.Rate * duration) <= converter.TimeBase.CountLimits.High)
		{
			converter.TimeBase.Count = (long)Math.Ceiling(converter.TimeBase.Rate * duration);
		}
		else
		{
			converter.TimeBase.Count = converter.TimeBase.CountLimits.High;
			converter.TimeBase.Rate = (double)converter.TimeBase.Count / duration;
		}
		converter.Trigger.Source = new NoTrigger();
	}

	/// <summary>
	/// Sizes the capture the same way as block capture, but in rapid mode and without stopping the
	/// converter first.
	/// </summary>
	public void ConfigureRapidCapture(double duration)
	{
		IConverter converter = this.Converter;
		converter.DisableAllChannels();
		IProbeSource probeSource = converter.Channel[0] as IProbeSource;
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		converter.Channel[0].Set(CaptureConfigurator.InputRange, ChannelCouplings.AC);
		converter.Channel[0].Enable();
		converter.CaptureMode = CaptureModes.Rapid;
		converter.TimeBase.Rate = 156250.0;
		if (Math.Ceiling(converter.TimeBase.Rate * duration) <= converter.TimeBase.CountLimits.High)
		{
			converter.TimeBase.Count = (long)Math.Ceiling(converter.TimeBase.Rate * duration);
		}
		else
		{
			converter.TimeBase.Count = converter.TimeBase.CountLimits.High;
			converter.TimeBase.Rate = (double)converter.TimeBase.Count / duration;
		}
		converter.Trigger.Source = new NoTrigger();
	}

	public void ConfigureDcCapture()
	{
		IConverter converter = this.Converter;
		converter.DisableAllChannels();
		IProbeSource probeSource = converter.Channel[0] as IProbeSource;
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		converter.Channel[0].Set(new RangeD(-50.0, 50.0), ChannelCouplings.DC);
		converter.Channel[0].Enable();
		converter.CaptureMode = CaptureModes.Block;
		// Fixed capture of 100001 samples at 1 MHz, which spans 100000 one-microsecond intervals
		// (0.1 s) whatever duration the other modes use.
		converter.TimeBase.Rate = 1000000.0;
		converter.TimeBase.Count = 100001L;
		converter.Trigger.Source = new NoTrigger();
	}
}
