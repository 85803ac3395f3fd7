/*
 * Keeps, per cylinder, a running history of balance results and a snapshot of one cycle's
 * readings, and saves and loads this in a binary stream. Update takes each analysis result and
 * refreshes the trigger, rpm, score and warning. When cylinder data is kept, it also appends each
 * cylinder to its channel history and rebuilds the snapshots. BuildSnapshots can also be called on
 * its own to step the cycle index forward. Update, BuildSnapshots, Write and the Snapshots getter
 * share one lock, so the snapshot array is never swapped during an update or write.
 */
using Velbebex.Automotive;
using Velbebex.Common;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.IO;

internal class CylinderDataSet
{
    /// <summary>
    /// Update marks the set as not normal only when both limits trip: misfire factor at or below
    /// MisfireFactorMinimumValue and average below AverageMinimumValue. A misfire factor of 0.2
    /// with an average of 0.5 leaves it normal.
    /// </summary>
    private const double MisfireFactorMinimumValue = 0.3;
    private const double AverageMinimumValue = 0.3;

    /// <summary>
    /// One history per cylinder, indexed by cylinder; channel 0's length is used as the cycle count
    /// for all of them.
    /// </summary>
    private readonly CylinderChannelHistory[] channelData;

    private readonly object _errorLock = new object();

    /// <summary>
    /// Starts at -1 because BuildSnapshots increments before use, so its first call reads cycle 0.
    /// </summary>
    private int _cycleIndex = -1;

    private Velbebex.Automotive.TriggerTypes triggerType;

    /// <summary>
    /// Starts true and Update only ever sets it false, so once any cylinder trips the limits it
    /// stays false for this instance.
    /// </summary>
    private bool _balanced = true;

    private int _cylinderMaxMisfireIndex;

    private int rpm;

    /// <summary>
    /// Update stores the CylinderMetrics.CalculateScore result here, which is at most 1; streams
    /// older than version 3.1 load it as 1.0.
    /// </summary>
    private double engineSpeed;

    internal CylinderDataSet(int count)
    {
        this.channelData = new CylinderChannelHistory[count];
        int i = 0;
        while (i < count)
        {
            this.channelData[i] = new CylinderChannelHistory();
            i++;
        }
    }

    private CylinderDataSet(CylinderChannelHistory[] channels, bool isNormal, Velbebex.Automotive.TriggerTypes trigger, int rpmValue, double engineSpeedValue, int maxMisfireIndex)
    {
        this.channelData = channels;
        this.IsNormal = isNormal;
        this.TriggerType = trigger;
        this.rpm = rpmValue;
        this.engineSpeed = engineSpeedValue;
        this._cylinderMaxMisfireIndex = maxMisfireIndex;
        // Sets CycleIndex one before the last entry so the increment in BuildSnapshots lands on
        // it: with 5 entries the index is set to 3 and the snapshots show cycle 4. With no
        // entries, snapshots stay null.
        if (this.channelData[0].Count > 0)
        {
            this.CycleIndex = this.channelData[0].Count - 2;
            this.BuildSnapshots();
        }
    }

    public int CycleIndex
    {
        get
        {
            return this._cycleIndex;
        }
        set
        {
            this._cycleIndex = value;
        }
    }

    public bool IsNormal
    { 
        get { return _balanced; }  
        private set { _balanced = value; } 
    }

    /// <summary>
    /// Returns the array reference under the lock; BuildSnapshots replaces the whole array rather
    /// than editing it, so a reader holds one consistent set.
    /// </summary>
    public CylinderReading[] Snapshots
    {
        get
        {
            CylinderReading[] result;
            lock (this._errorLock)
            {
                result = this._snapshots;
            }
            return result;
        }
    }

    private CylinderReading[] _snapshots;

    /// <summary>
    /// How the bar graph labels the cylinders: numbered from 1, or lettered from 'A'.
    /// </summary>
    public CylinderBalance.FiringOrderStyles FiringOrderStyle { get; set; }

    public Velbebex.Automotive.TriggerTypes TriggerType
    {
        get
        {
            return this.triggerType;
        }
        private set
        {
            this.triggerType = value;
        }
    }

    public string StatusMessage
    {
        get
        {
            // A warning from the last result wins; otherwise a zero rpm or a score below 0.1
            // reports no signal, and null means nothing to report.
            if (!string.IsNullOrEmpty(this._warning))
            {
                return this._warning;
            }
            if (this.rpm == 0 || this.engineSpeed < 0.1)
            {
                return "No Signal detected on chA";
            }
            return null;
        }
    }

    private string _warning;

    internal int Rpm
    {
        get
        {
            return this.rpm;
        }
        set
        {
            this.rpm = value;
        }
    }

    internal double EngineSpeed
    {
        get
        {
            return this.engineSpeed;
        }
        set
        {
            this.engineSpeed = value;
        }
    }

    public bool BuildSnapshots()
    {
        bool result;
        lock (this._errorLock)
        {
            // Past the last cycle the index is still incremented and false is returned, leaving
            // the previous snapshots in place.
            if (++this.CycleIndex >= this.channelData[0].Count)
            {
                result = false;
            }
            else
            {
                List<CylinderReading> list = new List<CylinderReading>(this.channelData.Length);
                for (int i = 0; i < this.channelData.Length; i++)
                {
                    try
                    {
                        // An IndexOutOfRangeException while reading a channel at CycleIndex is
                        // rethrown as InvalidOperationException naming the channel count.
                        list.Add(new CylinderReading(this.channelData[i], this.CycleIndex));
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        throw new InvalidOperationException(string.Format("Cylinder Channel Count >= {0}", this.channelData.Length), ex);
                    }
                }
                this._snapshots = list.ToArray();
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Trigger, rpm, score, warning and misfire index are refreshed on every call, even when the
    /// cylinder data is then dropped. StatusMessage is read after these fields are set, so it
    /// reflects this result. History is appended only when Cylinder is present and either force is
    /// set or there is no status message. A null result (no analysis ran) clears rpm, score and
    /// warning.
    /// </summary>
    public void Update(CylinderBalance.CylinderBalanceAnalyzeResult e, bool force)
    {
        lock (this._errorLock)
        {
            if (e == null)
            {
                // No analysis ran: the summary is built from nothing, so it reports no signal.
                this.rpm = 0;
                this.engineSpeed = 0;
                this._warning = null;
                return;
            }
            this.triggerType = e.TriggerType;
            this.rpm = (int)e.Rpm;
            this.engineSpeed = CylinderMetrics.CalculateScore(e);
            this._warning = e.Warning;
            this._cylinderMaxMisfireIndex = e.CylinderMaxMisfireIndex;
            if (e.Cylinder == null || (!force && !string.IsNullOrEmpty(this.StatusMessage)))
            {
                return;
            }
            // Iterates e.CylinderCount, not the channel count, so a result with more cylinders
            // than channels ends in the InvalidOperationException below.
            for (int i = 0; i < e.CylinderCount; i++)
            {
                try
                {
                    CylinderBalance.Cylinder cylinder = e.Cylinder[i];

                    CylinderChannelHistory history = this.channelData[i];
                    if (cylinder.MisfireFactor <= MisfireFactorMinimumValue && cylinder.Average < AverageMinimumValue)
                    {
                        this.IsNormal = false;
                    }
                    // The entry is added whether or not the limits tripped, so flagged cylinders
                    // still appear in the history.
                    history.Add(e.CycleCount, cylinder);
                }
                catch (IndexOutOfRangeException ex)
                {
                    throw new InvalidOperationException(string.Format("Cylinder Channel Count >= {0}",this.channelData.Length),ex);
                }
            }
            // Rebuilding right after the append advances CycleIndex by one, so when it was at the
            // previous last entry the snapshots show the newest cycle.
            this.BuildSnapshots();
        }
    }

    /// <summary>
    /// Field order must match Write: flag, trigger, rpm, score, misfire index, channel count, then
    /// each channel. Write always emits the score, so current streams need a version of at least
    /// 3.1. An older version skips that double and loads the score as 1.0, so StatusMessage reports
    /// no signal only when rpm is 0.
    /// </summary>
    internal static CylinderDataSet Read(BinaryReader reader, Version ver)
    {
        bool isNormal = reader.ReadBoolean();
        Velbebex.Automotive.TriggerTypes trigger = (Velbebex.Automotive.TriggerTypes)reader.ReadInt32();
        int savedRpm = reader.ReadInt32();
        double savedEngineSpeed = ver >= new Version(3, 1) ? reader.ReadDouble() : 1.0;
        int maxMisfireIndex = reader.ReadInt32();
        int channelCount = reader.ReadInt32();
        CylinderChannelHistory[] channels = new CylinderChannelHistory[channelCount];
        
        for (int i = 0; i < channelCount; i++)
        {
            channels[i] = CylinderChannelHistory.Read(reader);
        }
        return new CylinderDataSet(channels, isNormal, trigger, savedRpm, savedEngineSpeed, maxMisfireIndex);
    }

    internal void Write(BinaryWriter writer)
    {
        lock (this._errorLock)
        {
            writer.Write(this.IsNormal);
            writer.Write((int)this.TriggerType);
            writer.Write(this.rpm);
            writer.Write(this.engineSpeed);
            writer.Write(_cylinderMaxMisfireIndex);
            writer.Write(this.channelData.Length);
            for (int i = 0; i < this.channelData.Length; i++)
            {
                CylinderChannelHistory history = this.channelData[i];
                history.Write(writer);
            }
        }
    }

    /// <summary>
    /// Three parallel lists of equal length, one entry per appended result: running cycle total,
    /// running misfire total and the cylinder result itself.
    /// </summary>
    internal class CylinderChannelHistory
    {
        private readonly List<int> times;

        private readonly List<int> misfires;

        private readonly List<CylinderBalance.Cylinder> cylinders;

        public CylinderChannelHistory()
        {
            this.times = new List<int>();
            this.misfires = new List<int>();
            this.cylinders = new List<CylinderBalance.Cylinder>();
        }

        private CylinderChannelHistory(List<int> times, List<int> misfires, List<CylinderBalance.Cylinder> cylinders)
        {
            this.times = times;
            this.misfires = misfires;
            this.cylinders = cylinders;
        }

        public int Count
        {
            get
            {
                return this.Times.Count;
            }
        }

        internal List<int> Times
        {
            get
            {
                return this.times;
            }
        }

        internal List<int> Misfires
        {
            get
            {
                return this.misfires;
            }
        }

        internal List<CylinderBalance.Cylinder> Cylinders
        {
            get
            {
                return this.cylinders;
            }
        }

        /// <summary>
        /// The stream holds the count followed by three whole blocks, all times, then all misfires,
        /// then all cylinders, matching Write rather than interleaved records.
        /// </summary>
        internal static CylinderChannelHistory Read(BinaryReader reader)
        {
            var timeList = new List<int>();
            var misfireList = new List<int>();
            var cylinderList = new List<CylinderBalance.Cylinder>();
            var count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                timeList.Add(reader.ReadInt32());
            }
            for (int i = 0; i < count; i++)
            {
                misfireList.Add(reader.ReadInt32());
            }
            for (int i = 0; i < count; i++)
            {
                cylinderList.Add(CylinderBalance.Cylinder.ReadFrom(reader));
            }
            return new CylinderChannelHistory(timeList, misfireList, cylinderList);
        }

        internal void Add(int totalCycles, CylinderBalance.Cylinder cyl)
        {
            // Misfires must be appended before Times because Count reads Times.Count; in the
            // reverse order, Count - 1 would point past the end of Misfires. Both lists are
            // running totals: adding 10 cycles with 2 misfires, then 12 cycles with 1, gives Times
            // 10, 22 and Misfires 2, 3.
            this.Misfires.Add(((this.Count == 0) ? 0 : this.Misfires[this.Count - 1]) + cyl.MisfireCount);
            this.Times.Add(((this.Count == 0) ? 0 : this.Times[this.Count - 1]) + totalCycles);
            this.Cylinders.Add(cyl);
        }

        internal float GetAverage(int at)
        {
            return this.Cylinders[at].Average;
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(this.Count);
            foreach (int time in this.Times)
            {
                writer.Write(time);
            }
            foreach (int misfire in this.Misfires)
            {
                writer.Write(misfire);
            }
            foreach (CylinderBalance.Cylinder cylinder in this.Cylinders)
            {
                cylinder.WriteTo(writer);
            }
        }
    }
}
