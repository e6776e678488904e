using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class MonoApplicationTests
{
    [Fact]
    public void WorkQueuedFromAnotherThreadRunsOnTheMainThreadAndBackgroundWorkOffIt()
    {
        // Work queued from another thread runs only when the main thread hosts a frame, so the
        // scene must be open first.
        Stage.Open();
        GameApplication.SetCurScene(Res.scenes.LOGIN_SCENE);
        int main = Thread.CurrentThread.ManagedThreadId;
        int ranOn = -1;
        Thread other = new Thread(() => MonoApplication.RunOnMonoThread(args => ranOn = Thread.CurrentThread.ManagedThreadId));
        other.Start();
        other.Join();
        // The other thread has ended, but no frame has passed, so the queued work has not run yet.
        Assert.Equal(-1, ranOn);
        Host.Frame();
        Assert.Equal(main, ranOn);

        // the socket readers queue work at once while the main thread takes it: none is lost
        int ran = 0;
        ThreadStart queue = () => { for (int i = 0; i < 10000; i++) MonoApplication.RunOnMonoThread(args => ran++); };
        Thread[] readers = { new Thread(queue), new Thread(queue), new Thread(queue) };
        foreach (Thread reader in readers) reader.Start();
        while (System.Array.Exists(readers, reader => reader.IsAlive)) Host.Frame();
        // One more frame takes whatever the last reader queued after the loop's final frame.
        Host.Frame();
        // Three readers times 10000 items each gives 30000.
        Assert.Equal(30000, ran);

        ManualResetEvent done = new ManualResetEvent(false);
        int background = -1;
        // This runs on a pool thread without any frame, so the test waits on the event for at most
        // 5 seconds.
        MonoApplication.RunOnNoneMonoThread(args => { background = Thread.CurrentThread.ManagedThreadId; done.Set(); });
        Assert.True(done.WaitOne(5000));
        Assert.NotEqual(main, background);
    }

    [Fact]
    public void AHelperThreadStartsOnceAndAGracefulStopLetsItsRunningItemFinish()
    {
        ThreadHelper helper = new ThreadHelper();
        ManualResetEvent running = new ManualResetEvent(false), release = new ManualResetEvent(false);
        bool finished = false;
        helper.AddWorkItem(new WorkItem(args => { running.Set(); release.WaitOne(); finished = true; }, null));
        helper.Start();   // the item has started it already
        Assert.True(running.WaitOne(5000));
        // Stop comes while the item is blocked on release; the item must still finish after
        // release is set.
        helper.Stop();
        release.Set();
        Assert.True(SpinWait.SpinUntil(() => finished, 5000));
    }

    [Fact]
    public void BackKeyCallsListenersNewestFirstUntilOneReturnsFalse()
    {
        Stage.Open();
        GameApplication.SetCurScene(Res.scenes.LOGIN_SCENE);
        List<string> calls = new List<string>();
        MonoApplication.OnBackKey oldest = () => { calls.Add("oldest"); return true; };
        MonoApplication.OnBackKey eater = () => { calls.Add("eater"); return false; };
        MonoApplication.OnBackKey newest = () => { calls.Add("newest"); return true; };
        MonoApplication.RegisteOnBackKeyListener(oldest);
        MonoApplication.RegisteOnBackKeyListener(eater);
        MonoApplication.RegisteOnBackKeyListener(newest);

        // Escape is the back key. The newest listener is called first, and the eater returns
        // false, so the oldest is never reached.
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(new[] { "newest", "eater" }, calls);

        MonoApplication.UnregisteOnBackKeyListener(eater);
        calls.Clear();
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        // With the eater gone, the call passes from newest to oldest.
        Assert.Equal("newest", calls[0]);
        Assert.Equal("oldest", calls[1]);

        // The listeners are registered through static members, so they are removed here to keep
        // them out of later tests.
        MonoApplication.UnregisteOnBackKeyListener(oldest);
        MonoApplication.UnregisteOnBackKeyListener(newest);
    }
}
