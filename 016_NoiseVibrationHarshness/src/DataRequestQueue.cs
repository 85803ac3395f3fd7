/*
 * Runs queued delegates in FIFO order on four dedicated worker threads that share one queue and
 * one lock object. Enqueue wraps a delegate with its request and wakes the workers. CancelPending
 * marks the requests of still-queued items as cancelled but leaves them in the queue, so they
 * still run and must check cancellation themselves. Dispose cancels pending work, then pushes a
 * null sentinel that makes every worker return.
 */
using static NoiseVibrationHarshness.VibrationAnalyser;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

class DataRequestQueue : IDisposable
{
    /// <summary>
    /// Pairs a delegate with the request it serves; equality rests only on a unique sequence
    /// number.
    /// </summary>
    private class DataRequest
    {
        // ReSharper disable once InconsistentNaming
        private static  long currentID;
        private readonly MethodInvoker method;
        private readonly Request request;
        /// <summary>
        /// Taken from the shared static counter, so two items wrapping the same delegate and
        /// request still compare unequal.
        /// </summary>
        private readonly long _id;
        public DataRequest(MethodInvoker m, Request r)
        {
            method = m;
            request = r;
            //Atomically increment from a thread safe perspective
            //Note that this is using atomic memory access so the mem locking cost is only applied to this operation
            _id = Interlocked.Increment(ref currentID);
        }
        public void Run()
        {
            method();
        }
        public void Cancel()
        {
            request.Cancel();
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (!(obj is DataRequest other)) return false;
            // The static object.Equals boxes both longs and compares their values, so ids 5 and 5
            // are equal.
            return Equals(this._id, other._id);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
    }

    readonly Queue<DataRequest> _workQueue = new Queue<DataRequest>();
    readonly object _workQueueLock = new object();
    readonly List<Thread> threads;
    bool disposed;

    public DataRequestQueue()
    {
        threads = new List<Thread>();
        for (int i = 0; i < 4; i++)
        {
            var t = new Thread(Thread_Loop) { Name = "DataRequestQueueThread"};
            t.Start();
            threads.Add(t);
        }
    }

    public void CancelPending()
    {
        lock (_workQueueLock)
        {
            // Reaches only items still waiting; delegates already running are not affected.
            foreach (var qi in _workQueue)
            {
                qi?.Cancel();
            }
        }            
    }
    public void Enqueue(MethodInvoker method, Request r)
    {
        var q = new DataRequest(method, r);
        lock (_workQueueLock)
        {
            _workQueue.Enqueue(q);
            // Wakes every worker blocked in Monitor.Wait inside Thread_Loop.
            Monitor.PulseAll(_workQueueLock);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    protected virtual void Dispose(bool disposing)
    {
        if (disposed) return;
        // When called with disposing false nothing is released.
        if (!disposing) return;
        lock(_workQueueLock)
        {
            CancelPending();
            // Workers peek at this null and never dequeue it, so the single sentinel stays at the
            // front and stops all four threads; items ahead of it still run, already cancelled.
            _workQueue.Enqueue(null);
            Monitor.PulseAll(_workQueueLock);
            disposed = true;
        }
    }


    void Thread_Loop()
    {
        lock (_workQueueLock)
        {
            while (true)
            {
                // Wait releases the lock while sleeping and reacquires it before the count is
                // checked again.
                while (_workQueue.Count == 0)
                {
                    Monitor.Wait(_workQueueLock);
                }
                while (_workQueue.Count > 0)
                {
                    var qt = _workQueue.Peek();
                    if (qt == null)
                    {
                        // Shutting down thread
                        return;
                    }
                    qt = _workQueue.Dequeue();
                    // The lock is released while the delegate runs, so other workers can dequeue
                    // and Enqueue is not blocked; the finally reacquires it because the loop
                    // condition and the enclosing lock statement both expect it to be held.
                    Monitor.Exit(_workQueueLock);
                    try
                    {
                        qt.Run();
                    }
                    finally
                    {
                        Monitor.Enter(_workQueueLock);
                    }
                }
            }
        }
    }
}
