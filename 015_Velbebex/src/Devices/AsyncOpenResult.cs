/*
 * Tracks an asynchronous open of a converter device by calling OpenUnitAsync once from the
 * constructor and then polling OpenUnitProgress on a 100 ms timer until it reports completion or
 * failure. Derived classes supply the two driver calls. The base maps their results onto States
 * and Progress, and raises ProgressChanged when the percentage changes and again when polling ends
 * in Success or Failed. Callers see completion through IsCompleted or the event, since the
 * IAsyncResult wait handle is null.
 */
using System;
using System.Timers;
using Velbebex.Common;
using System.Diagnostics;

namespace Velbebex.Devices
{
  /// <summary>
  /// Base class to convert devices.
  /// </summary>
  /// <remarks>
  /// Provides base class and functionality to convert a device to speciality device.
  /// The device must expose IDriverDevice and the speciality device needs to implement IConvertor.
  /// </remarks>
  public abstract class AsyncOpenResult<T> : IAsyncOpenResult, System.IAsyncResult, IDisposable
    where T : IConverter
  {
	  /// <summary>
	  /// One-shot timer (AutoReset is false) that Timer_Elapsed re-arms itself at its end, so ticks
	  /// never overlap and polling stops simply by not restarting it.
	  /// </summary>
	  Timer m_timer;
    States m_state = States.Idle;
    T m_device;
    int m_progress;

    /// <summary>
    /// The state of the object.
    /// </summary>
    public enum States
    {
      /// <summary>
      /// No opperation is taking place and the class is not open.
      /// </summary>
      Idle,

      /// <summary>
      /// Opening the device.
      /// </summary>
      Opening,

      /// <summary>
      /// Alias for Opening
      /// </summary>
      Connecting = Opening,

      /// <summary>
      /// Opening the device has failed.
      /// </summary>
      Failed,

      /// <summary>
      /// The conversion was successful.
      /// </summary>
      Success,

      /// <summary>
      /// The driver failed on the conversion driver call.
      /// </summary>
      DriverError,

      /// <summary>
      /// The conversion is complete.
      /// </summary>
      Disposed
    }

    public event EventHandler ProgressChanged;

    private AsyncOpenResult()
    {
      m_timer = new Timer(100);
      m_timer.AutoReset = false;

      m_timer.Elapsed += Timer_Elapsed;
    }

    /// <summary>
    /// Starts the open at once, so a derived override of OpenUnitAsync runs before the derived
    /// constructor body and cannot rely on fields that body sets.
    /// </summary>
    internal AsyncOpenResult(T device)
      : this()
    {
      m_device = device;
      Start();
    }

    ~AsyncOpenResult()
    {
      // Guards the call because Dispose throws on a second call.
      if (m_state != States.Disposed)
        Dispose();
    }

    public virtual void Dispose()
    {
      if (m_state == States.Disposed)
        throw new InvalidOperationException("object is already disposed");

      m_timer.Stop();
      m_timer.Dispose();
      m_timer = null;

      m_state = States.Disposed;
    }

    protected void OnProgressChanged(object sender, EventArgs args)
    {
      if (ProgressChanged != null)
      {
        ProgressChanged(sender, args);
      }
    }
    
    protected enum OpenResult
    {
      Success,
			DeviceNotFound,
      DriverError
    }

    protected abstract OpenResult OpenUnitAsync();

    protected enum ProgressResult
    {
	    Complete,
			Pending,
			Failed,
    }

    protected abstract ProgressResult OpenUnitProgress(out short progress);

    private void Start()
    {
      var result = OpenUnitAsync();

      // Both error results jump Progress to 100, which raises ProgressChanged, and end without
      // arming the timer; only Success starts polling.
      switch (result)
      {
        case OpenResult.DriverError:
          Progress = 100;
          m_state = States.DriverError;
          break;
				case OpenResult.DeviceNotFound:
					Progress = 100;
					m_state = States.Failed;
					break;
        case OpenResult.Success:
          m_state = States.Opening;
          m_timer.Start();
          break;
      }
    }

    private void Timer_Elapsed(object sender, EventArgs e)
    {
      // Returning here without re-arming ends polling.
      if (m_state == States.DriverError)
        return;

      try
      {
        // A null device, or one no longer Open after Success, becomes Failed; Failed skips the
        // poll below but still falls through to re-arm the timer.
        if (m_device != null)
        {
          if (m_device.State != DeviceStates.Open && m_state == States.Success)
            m_state = States.Failed;
        }
        else
          m_state = States.Failed;

        if (m_state == States.Opening)
        {
          short progress = -1;
          try
          {
            switch (OpenUnitProgress(out progress))
            {
              case ProgressResult.Failed:
                m_state = States.Failed;
                return;
              // Failed and Complete return out of the method, so the timer is not re-armed;
              // Pending falls through and re-arms it.
              case ProgressResult.Complete:
                m_state = States.Success;
                return;
            }
          }
          finally
          {
            // Example: the driver reports 40, then 40, then Complete with 100. The first 40 raises
            // the event and the repeat does not. The 100 raises it once for the change and once
            // more below for the end state.
            Progress = progress;
            if (m_state == States.Success || m_state == States.Failed)
              OnProgressChanged(this, null);
          }
        }
      }
      catch (Exception ex)
      {
				// Exceptions are logged and swallowed, and the timer is re-armed, so polling
				// retries on the next tick.
				Tracer.WriteLine(TraceLevel.Info, string.Format("Error:Exception while opening converter."), true);
				Tracer.WriteLine(TraceLevel.Info, string.Format("Error:" + ex.ToString()), true);
      }

      m_timer.Start();
    }

	    public T Device
    {
        get { return m_device; }
    }

    public int Progress
    {
      get { return m_progress; }
      private set
      {
        if (m_progress != value)
        {
          m_progress = value;
          OnProgressChanged(this, null);
        }
      }
    }
    public bool IsCompleted
    {
      get
      {
        switch (m_state)
        {
          case States.Failed:
          case States.Success:
          case States.DriverError:
          case States.Disposed:
            return true;

          default:
            return false;
        }
      }
		}
		object IAsyncResult.AsyncState
		{
			get { return null; }
		}

		internal States State
		{
			get { return this.m_state; }
		}

		System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
		{
			get { return null; }
		}

		bool IAsyncResult.CompletedSynchronously
		{
			get { return true; }
		}
	}



}
