internal partial struct CylinderSample
{
	public SignalSnapshot State => state;
	public int Index => index;
	public int Phase => phase;
	public float Level => level;
	/// <summary>
	/// Builds the sample at one position of a misfire channel. For an empty channel every field is
	/// zero or default and currentIndex is ignored. Otherwise currentIndex must be valid for
	/// Phases, Indices, the levels and Snapshots.
	/// </summary>
	internal CylinderSample(ChannelSet.MisfireChannel channelMissfire, int currentIndex)
	{
		int num;
		if (channelMissfire.Count == 0)
		{
			num = 0;
		}
		else
		{
			int[] array = channelMissfire.Phases;
			num = array[currentIndex];
		}
		phase = num;
		int currentSensor;
		if (channelMissfire.Count == 0)
		{
			currentSensor = 0;
		}
		else
		{
			int[] array = channelMissfire.Indices;
			currentSensor = array[currentIndex];
		}
		index = currentSensor;
		float num2;
		if (channelMissfire.Count != 0)
		{
			num2 = channelMissfire.GetLevel(currentIndex);
		}
		else
		{
			num2 = 0f;
		}
		level = num2;
		state = (channelMissfire.Count != 0) ? channelMissfire.Snapshots[currentIndex] : default(SignalSnapshot);
	}
}
