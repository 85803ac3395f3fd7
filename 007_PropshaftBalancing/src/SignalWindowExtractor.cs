/*
 * Copies a fixed-length slice of a signal, starting at a set sample, resamples it with the given
 * rate and records its peak-to-peak value. The last window and its peak-to-peak are kept between
 * calls.
 */
using System;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.Resample;
using BrivaVik.Signals;


internal class SignalWindowExtractor
{
    private readonly int _start;
    private float[] _currentTrigCapture;
    private float _currentPeakToPeak;
    private readonly int _numberOfSamples;

    public SignalWindowExtractor(int startOfTrigSample, int numberOfSamples)
    {
        _start = startOfTrigSample;
        _numberOfSamples = numberOfSamples;
    }

    public float PeakToPeak
    {
        get { return _currentPeakToPeak; }
        private set { _currentPeakToPeak = value; }
    }

    public int WindowLength
    {
        get { return _numberOfSamples; }
    }

    public float[] ExtractWindow(SignalF input, int sampleRate)
    {
        // The start plus the length must be strictly below the data length. A window ending on the
        // last sample therefore returns null and leaves the previous window and PeakToPeak
        // unchanged.
        if ((_start + WindowLength) < input.Data.Length)
        {
            _currentTrigCapture = new float[WindowLength];
            Array.Copy(input.Data, _start, _currentTrigCapture, 0, WindowLength);
            _currentTrigCapture = LinearResample.Resample(_currentTrigCapture,sampleRate);

            PeakToPeak = ProcessingFunctions.PeakToPeak(_currentTrigCapture);
            return _currentTrigCapture;
        }

        return null;
    } 

    public float[] LastWindow()
    {
        return _currentTrigCapture;
    }

}
