namespace NoiseVibrationHarshness
{
    /// <summary>
    /// The peak value read on one NVH box.
    /// </summary>
    internal readonly struct BoxNoMaxPair<TBoxNo, TMaxValue>
    {
        public BoxNoMaxPair(TBoxNo boxNo, TMaxValue maxValue)
        {
            BoxNo = boxNo;
            MaxValue = maxValue;
        }

        public TBoxNo BoxNo { get; }

        public TMaxValue MaxValue { get; }
    }
}
