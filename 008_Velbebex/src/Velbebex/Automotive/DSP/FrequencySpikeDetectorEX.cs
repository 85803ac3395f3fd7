/*
 * Scans a spectrum from startIndex for runs of samples above threshold. It reports each peak as a
 * spike with its bin index, its frequency (index times ScaleX) and its magnitude.
 */
using System.Collections.Generic;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP
{
	public class FrequencySpikeDetectorEX
	{

		public static List<FrequencySpikeEx> FindFrequencies(SignalF signal,
			int startIndex,
			float threshold,
			float spikeMax)
		{
			var spikeList = new List<FrequencySpikeEx>();
			var data = signal.Data;
			var scaleX = (float) signal.ScaleX;
			bool spikeFound = false;
			int spikeIndex = 0;
			for (var i = startIndex; i < data.Length - 1; i++)
			{
				if (spikeFound)
				{
					if (data[i] > threshold)
					{
						if (data[i] > spikeMax)
						{
							spikeMax = data[i];
							spikeIndex = i;
						}
						else
						{
							// Once past the running maximum, a rise in the next sample ends the
							// current spike, so two peaks inside one above-threshold run are
							// reported separately.
							if (data[i + 1] > data[i])
							{
								spikeFound = false;
							    spikeList.Add(new FrequencySpikeEx(spikeIndex, spikeIndex * scaleX, spikeMax));
							}
						}
					}
					else
					{
						spikeFound = false;
					    spikeList.Add(new FrequencySpikeEx(spikeIndex, spikeIndex * scaleX, spikeMax));
					}
				}
				else
				{
					if (data[i] > threshold)
					{
						spikeFound = true;
						spikeMax = data[i];
						spikeIndex = i;
					}
				}
			}

			// Dangling case
			if (spikeFound)
			{
			    // The loop stops one sample short of the end, so a spike still open there is added
			    // here.
			    spikeList.Add(new FrequencySpikeEx(spikeIndex, spikeIndex * scaleX, spikeMax));
            }

			return spikeList;
		}
	}
}
