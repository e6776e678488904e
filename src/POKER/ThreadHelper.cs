/*
 * Runs queued WorkItem objects one at a time on a single background thread. AddWorkItem enqueues
 * under a lock on the queue, pulses that monitor and starts the thread if it has not started yet.
 * Run loops, waiting on the same monitor while the queue is empty, then dequeues and runs each
 * item outside the lock. Stop either aborts the thread at once or sets a flag so the loop exits
 * the next time it finds the queue empty.
 */
using System.Collections;
using System.Threading;

public class ThreadHelper
{
    private Thread _thread;
    private Queue _workQueue;

    /// <summary>
    /// Set only by Stop(false); once true, the worker stops waiting and leaves as soon as it sees
    /// an empty queue.
    /// </summary>
    private bool _canStopAfterFinishQueue = false;

    public ThreadHelper()
    {
        _thread = new Thread(Run);
        _workQueue = new Queue();
    }


    void Run()
    {
        while (true)
        {
            if (_workQueue.Count == 0)
            {
                if (!_canStopAfterFinishQueue)
                {
                    // waits for AddWorkItem's pulse
                    lock (_workQueue) { if (_workQueue.Count == 0 && !_canStopAfterFinishQueue) Monitor.Wait(_workQueue); }
                }
                else
                {
                    _thread.Abort();
                    return;
                }
            }

            if (_workQueue.Count > 0)
            {
                WorkItem item;
                // Only the Dequeue is locked; item.Run() happens outside, so producers can keep
                // enqueuing while an item runs.
                lock (_workQueue) item = (WorkItem)_workQueue.Dequeue();
                item.Run();
            }
        }
    }

    public void Start()
    {
        // The state check under the lock keeps repeated calls, such as one from every AddWorkItem,
        // from calling Thread.Start a second time, which would throw.
        lock (_workQueue) { if (_thread.ThreadState == ThreadState.Unstarted) _thread.Start(); }
    }

    public void Stop(bool forceStopImmdiately = false)
    {
        if (forceStopImmdiately)
        {
            _thread.Abort();
        }
        else
        {
            // the worker ends once the queue is empty, after the item it may be running
            lock (_workQueue) { _canStopAfterFinishQueue = true; Monitor.Pulse(_workQueue); }
        }
    }

    public void AddWorkItem(WorkItem workItem)
    {
        // Items are refused with an error log once the thread has stopped, is stopping or was
        // aborted.
        if ((_thread.ThreadState & (ThreadState.Stopped | ThreadState.StopRequested | ThreadState.Aborted | ThreadState.AbortRequested)) != 0)
        {
            Log.Error("Thread should be Stoped, You can not add more WorkItem");
            return;
        }

        lock (_workQueue) { _workQueue.Enqueue(workItem); Monitor.Pulse(_workQueue); }

        Start();
    }
}
