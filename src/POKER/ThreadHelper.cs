using System.Collections;
using System.Threading;

public class ThreadHelper
{
    private Thread _thread;
    private Queue _workQueue;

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
                    _thread.Suspend();
                }
                else
                {
                    _thread.Abort();
                    return;
                }
            }

            if (_workQueue.Count > 0)
            {
                WorkItem item = (WorkItem)_workQueue.Dequeue();
                item.Run();
            }
        }
    }

    public void Start()
    {
        _thread.Start();
    }

    public void Stop(bool forceStopImmdiately = false)
    {
        if (forceStopImmdiately)
        {
            _thread.Abort();
        }
        else
        {
            if (_workQueue.Count <= 0)
            {
                _thread.Abort();
            }
            else
            {
                _canStopAfterFinishQueue = true;
            }
        }
    }

    public void AddWorkItem(WorkItem workItem)
    {
        if (_thread.ThreadState == ThreadState.Stopped || _thread.ThreadState == ThreadState.StopRequested)
        {
            Log.Error("Thread should be Stoped, You can not add more WorkItem");
            return;
        }

        _workQueue.Enqueue(workItem);

        if (_thread.ThreadState == ThreadState.Unstarted)
        {
            _thread.Start();
        }
        else if (_thread.ThreadState == ThreadState.Suspended)
        {
            _thread.Resume();
        }
    }
}
