using System;
using System.Diagnostics.CodeAnalysis;

using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

using Velbebex.Common;

using BrivaVik.Ranges;

using SignalHistoryData = NoiseVibrationHarshness.SignalHistory.SignalHistory;

using static NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.NvhBoxMode;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// The class keeps references it does not own and only disposes the signal history, so this
    /// analyser rule is suppressed on purpose.
    /// </summary>
    [SuppressMessage( "Minor Code Smell", "S2930:\"IDisposables\" should be disposed", Justification = "By design" )]
    public class InterfaceManager : IDisposable, IInterfaceManager
    {
        private readonly ChannelOptions channelOptions;

        private readonly FrequencyTrackerUserInterface signalView;
        private readonly SignalHistoryPlayback playback;
        private readonly IVibrationSettings vibrationSettings;
        private ISignalHistory signalHistory;
        private bool capturing;

        /// <summary>
        /// This chains to the settings-only constructor first, so the playback object exists before
        /// the SignalHistory setter below hands the new history to it.
        /// </summary>
        internal InterfaceManager( ChannelOptions aChannelOptions, FrequencyTrackerUserInterface aSignalView,
            IVibrationSettings aVibrationSettings ) : this( aVibrationSettings )
        {
            channelOptions = aChannelOptions;
            // This takes the base unit of the user's road speed option, so the history records
            // road speed in that unit system.
            var unitSystem = ((BrivaVik.Units.Unit)Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>()
                .Option( "unit.roadspeed" ).Value).Base;

            // The setter is used rather than the field so capture state and playback are wired to
            // the new history at the same time.
            SignalHistory = new SignalHistoryData( vibrationSettings, channelOptions.TachSelector.TachController, unitSystem,
                vibrationSettings?.SampleRate, 50 );
            signalView = aSignalView;
            // This subscribes only when a view is supplied; the settings-only constructor leaves
            // signalView null and never raises playback updates to a view.
            playback.SignalHistoryPlaybackUpdateEvent += OnPlaybackUpdate;
        }

        /// <summary>
        /// This builds the playback object with no view or history. Members that touch signalView
        /// or SignalHistory need the full constructor.
        /// </summary>
        internal InterfaceManager( IVibrationSettings aVibrationSettings )
        {
            vibrationSettings = aVibrationSettings;
            playback = new SignalHistoryPlayback( vibrationSettings );
        }

        /// <summary>
        ///     Event for sending the playhead time that we just played back to the UI.
        /// </summary>
        public event EventHandler<SignalHistoryPlaybackEventArgs> SignalHistoryPlaybackEvent;

        /// <summary>
        ///     Returns if we're recording to the signal history or not.
        /// </summary>
        public bool Capturing
        {
            get => capturing;
            private set => capturing = value;
        }

        /// <summary>
        ///     Returns the Playing status of the InterfaceManager
        /// </summary>
        public bool Playing => playback.Playing;

        /// <summary>
        ///     The signal history that is recorded and played back
        /// </summary>
        public ISignalHistory SignalHistory
        {
            get => signalHistory;
            // This assumes a non-null SignalHistoryData: the value is dereferenced and cast
            // without a check.
            set
            {
                signalHistory = value;
                // This passes the method group, not the current value, so the history asks for the
                // capture state live each time.
                signalHistory.SetIsCapturing( IsCapturing );
                playback.SetSignalHistory(
                    (SignalHistoryData)value,
                    vibrationSettings.AdvancedOptions );
            }
        }

        /// <summary>
        ///     The last sample we played back from the current signal history
        /// </summary>
        public SignalHistoryPlaybackEventArgs CurrentSelection => playback.CurrentSelection;

        /// <summary>
        /// Gets the Channel Count which is the number of Sensor/boxes
        /// </summary>
        public int ChannelCount => vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count;

        /// <summary>
        ///     Starts the capture of the signal history
        /// </summary>
        public void Start()
        {
            // The flag is set before playback stops, so anything reacting to the stop already sees
            // capture as active.
            Capturing = true;

            //automatically stop whatever is currently playing
            playback.StopPlayback();

            //force the UI to update itself
            signalView.Refresh();
        }

        /// <summary>
        ///     Stops the capture of the signal history
        /// </summary>
        /// <param name="snapSelectedRegion">Select snap to last data.</param>
        public void Stop( bool snapSelectedRegion = false )
        {
            Capturing = false;

            playback.StopPlayback();

            // This is a non-short-circuit AND. Both operands are cheap and side-effect free, so
            // the result matches &&.
            if( SignalHistory.SignalActive & snapSelectedRegion )
            {
                // This snaps the view to the last ScanTime seconds. Example: ScanTime 10, High 25
                // gives start 15 and range 10. With High 4, start clamps to 0 and range stays 10.
                var scrollStart = Math.Max( 0, SignalHistory.Range.High - vibrationSettings.AdvancedOptions.ScanTime );
                var scrollrange = Math.Max( vibrationSettings.AdvancedOptions.ScanTime, SignalHistory.Range.High ) - scrollStart;

                ScrollData( scrollStart, scrollrange );
            }

            //force the UI to update itself
            signalView.Refresh();
        }

        /// <summary>
        ///     Now if we're recording the signal history.. we simply record a marker at whatever time we're at.
        ///     If we're watching back on a previous recording, we record a marker at the current selection time.
        /// </summary>
        public void PlaceSignalMark()
        {
            // Marks are only placed once the history has finished being created; until then this
            // does nothing.
            var aSnew = (SignalHistoryData)SignalHistory;
            if( aSnew.SignalCreateComplete )
            {
                SignalMark mark = null;
                var hasRange = aSnew.Range != null;
                // While replaying a finished recording, the mark goes at the played-back time.
                // While capturing, or with no range yet, it goes at the current record time.
                if( !Capturing && hasRange )
                {
                    var times = CurrentSelection;
                    // With no current selection while replaying, no mark is placed.
                    if( times != null )
                    {
                        var test = times.Time;
                        mark = aSnew.RecordMarker( test );
                    }
                }
                else
                    mark = aSnew.RecordMarker();

                // RecordMarker may return null, for example when no mark was made; the view is
                // only told about real marks.
                if( mark != null )
                {
                    signalView.TimeSignal.AddMarker( mark );
                }
            }
        }

        /// <summary>
        ///     Places a signal mark at the given time in the signal history.
        /// </summary>
        /// <param name="time">The time in the SignalHistory that the Marker needs to be placed at.</param>
        public void PlaceSignalMark( double time )
        {
            var sample = signalHistory.RecordMarker( time );
            if( sample != null )
            {
                signalView.TimeSignal.AddMarker( sample );
            }
        }

        /// <summary>
        /// This removes the marker at the given time. The view is updated only if the history
        /// actually found and removed one.
        /// </summary>
        public void RemoveSignalMark( double time )
        {
            var removedMarker = signalHistory.RemoveMarker( time );
            if( removedMarker != null )
            {
                signalView.TimeSignal.RemoveMarker( removedMarker );
            }
        }

        /// <summary>
        /// Removes the given signal marker from the Signal History and updates the SignalContainer accordingly
        /// </summary>
        public void RemoveSignalMarker( SignalMark signalMarker )
        {
            // Unlike the time-based overload, the view is told to remove the mark even if the
            // history did not hold it.
            signalHistory.RemoveMarker( signalMarker );
            signalView.TimeSignal.RemoveMarker( signalMarker );
        }

        /// <summary>
        ///     Called internally to scroll the centre y axis to the left slightly
        /// </summary>
        public void ScrollMarkersLeft()
        {
            // Scrolling past either end throws ArgumentOutOfRangeException; this is treated as
            // "nothing further to scroll".
            try
            {
                signalView.ScrollToBackMarker();
            }
            catch( ArgumentOutOfRangeException )
            {
            }
        }

        /// <summary>
        ///     Called internally to scroll the center y axis to the right slightly
        /// </summary>
        public void ScrollMarkersRight()
        {
            try
            {
                signalView.ScrollToNextMarker();
            }
            catch( ArgumentOutOfRangeException )
            {
            }
        }

        /// <summary>
        ///     Called routinely from our tick to play the signalhistory back
        /// </summary>
        public void IfPlayingForwardsThenStopAndImmediatelyPlayAgain()
        {
            playback.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();
        }

        /// <summary>
        ///     Starts the interface manager to play forwards in a new thread
        /// </summary>
        public void ThreadedPlayForward()
        {
            playback.ThreadedPlayForward();
        }

        /// <summary>
        ///     Starts the interface manager to play backwards in a new thread
        /// </summary>
        public void ThreadedPlayBackwards()
        {
            playback.ThreadedPlayBackwards();
        }

        /// <summary>
        ///     Rewinds the playback of the signal history
        /// </summary>
        public void RewindPlayback()
        {
            playback.Rewind();
        }

        /// <summary>
        ///     fast forwards the playback of the signal history
        /// </summary>
        public void FastForward()
        {
            playback.FastForwardToEnd();
        }

        /// <summary>
        /// Scrolls the data to the specified time.  Ignores any selection.
        /// </summary>
        /// <param name="time">Time in seconds to scroll to.</param>
        /// <param name="duration">Time window in seconds values.</param>
        public void ScrollData( double time, double duration )
        {
            // The window is never narrower than ScanTime. Example: ScanTime 10 and duration 3
            // scroll a 10 second window.
            playback.ScrollData( time, Math.Max( vibrationSettings.AdvancedOptions.ScanTime, duration ) );
        }

        /// <summary>
        /// Scrolls the data to the specified time,  preserving any selection.
        /// </summary>
        /// <param name="time">Time in seconds to scroll to.</param>
        public void ScrollData( double time )
        {
            playback.ScrollData( time );
        }

        /// <summary>
        /// Seeks the data, preserving selectedRegion.
        /// </summary>
        /// <param name="value">The new time to playback signal history data from.</param>
        public void SeekData( double value )
        {
            // Capture and playback are stopped first, so seeking never moves the playhead under a
            // running recording or playback thread.
            Stop();
            playback.Seek( value );
        }

        /// <summary>
        /// Implemented for IDisposable pattern
        /// </summary>
        public void Dispose()
        {
            Dispose( disposing: true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Edits the RPM samples.
        /// </summary>
        /// <param name="rpm">The value to edit the RPM to.</param>
        /// <param name="selectedRegion">The region which is selected.</param>
        public void EditSelectedRpm( double rpm, RangeD selectedRegion )
        {
            var snew = (SignalHistoryData)SignalHistory;
            snew.EditRpmSamples( rpm, selectedRegion );
        }

        /// <summary>
        /// Edits the road speed samples.
        /// </summary>
        /// <param name="roadSpeed">The value to edit the road speed to.</param>
        /// <param name="selectedRegion">The region which is selected.</param>
        public void EditSelectedRoadSpeed( double roadSpeed, RangeD selectedRegion )
        {
            var snew = (SignalHistoryData)SignalHistory;
            snew.EditRoadSpeedSamples( roadSpeed, selectedRegion );
        }

        /// <summary>
        /// Set the Current Selection to Null
        /// </summary>
        public void ClearCurrentSelection()
        {
            playback.ClearCurrentSelection();
        }

        /// <summary>
        /// Gets a channel summary
        /// </summary>
        /// <param name="index">index</param>
        public ChannelSummary GetChannelSummary( int index )
        {
            var summary = new ChannelSummary();
            var nvhBoxResources = new System.ComponentModel.ComponentResourceManager( typeof( NVHBox ) );
            var hardwareConfiguration = vibrationSettings.NvhHardwareConfiguration;

            // This looks up the channel letter index from the first character of the 1-based box
            // number, for example index 0 gives '1'.
            var channelLetterIndex = vibrationSettings.ChannelConfig.GetChannelIndex( ( index + 1 ).ToString()[ 0 ] );
            // There are at most four channel letters; channelLetterIndex and axis positions index into this array.
            var channelLetters = new[] { "A", "B", "C", "D" };

            var boxConfiguration = hardwareConfiguration.NvhBoxConfigurations[ index ];
            // A three-axis box before this one takes up two extra channel letters, so this box's
            // letter is shifted by two.
            if( index > 0 )
            {
                if( hardwareConfiguration.NvhBoxConfigurations[ index - 1 ].NvhBoxMode == ThreeAxis )
                {
                    channelLetterIndex += 2;
                }
            }

            var sensorInterface = boxConfiguration.Interface;
            var sensor = boxConfiguration.Sensor;

            var isThreeAxis = boxConfiguration.NvhBoxMode == ThreeAxis;
            // Orientation is only shown for single-axis boxes that are not microphones.
            summary.DisplayOrientation = !isThreeAxis && !sensor.IsMicrophone;

            // A three-axis box lists the letters of its enabled axes, for example "A, C". Other
            // boxes show their single letter.
            var channelInfo = AppResources.GetString( "Channel_String", false, false ) + ( isThreeAxis ? CreateAxesList( sensorInterface.Axes, channelLetters ) : channelLetters[ channelLetterIndex ] ) + ": " +
                     boxConfiguration.Sensor.Name;
            summary.ChannelInfo = channelInfo;

            var orientationItem = SensorOrientationItem.CreateItem( boxConfiguration.Sensor.SensorOrientation );
            summary.Orientation = string.Format( global::MelnoZa.Common.Properties.Resources.NVHBox_UpdateOrientation_Orientation___0_, orientationItem.Text );
            summary.Location = nvhBoxResources.GetString( "lblLocation.Text" ) + ": " + boxConfiguration.VoltageRange.Text;
            summary.Notes = nvhBoxResources.GetString( "lblNotes.Text" ) + " " + boxConfiguration.Sensor.Notes;

            return summary;
        }

        /// <summary>
        /// Removes the gear samples within the given range.
        /// </summary>
        /// <param name="range">The range of Seconds to remove.</param>
        internal void RemoveGearSamples( RangeD range )
        {
            var current = (SignalHistoryData)SignalHistory;
            current.RemoveGearSamples( range );
        }

        /// <summary>
        /// Unmanaged Dispose Method Pattern
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( disposing )
            {
                SignalHistory.Dispose();
            }
        }

        /// <summary>
        /// This joins the channel letters of the true entries in axes, comma separated. It assumes
        /// thechannels is at least as long as axes.
        /// </summary>
        private static string CreateAxesList( bool[] axes, string[] thechannels )
        {
            var result = string.Empty;

            for( var i = 0; i < axes.Length; i++ )
            {
                if( axes[ i ] )
                {
                    result += string.IsNullOrWhiteSpace( result ) ? thechannels[ i ] : ", " + thechannels[ i ];
                }
            }

            return result;
        }

        /// <summary>
        /// The view selection is updated before external listeners run, so they see the view
        /// already at the new time span.
        /// </summary>
        private void OnPlaybackUpdate( object sender, SignalHistoryPlaybackEventArgs e )
        {
            signalView.TimeSignal.SetSelection( e.Time, e.Time + e.Duration );

            SignalHistoryPlaybackEvent?.Invoke( sender, e );
        }

        /// <summary>
        /// This is handed to the signal history as a callback so it can read the live capture flag.
        /// </summary>
        private bool IsCapturing()
        {
            return Capturing;
        }
    }
}
