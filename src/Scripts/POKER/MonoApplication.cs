/*
 * A single persistent MonoBehaviour serves as the app's main-thread hub. CreateMono finds or
 * creates it, optionally with a touch effect. Update sends the Escape key to registered back-key
 * listeners, newest first, and measures frame rate. FixedUpdate drains a synchronized queue, so
 * work posted from other threads through RunOnMonoThread runs on the Unity thread.
 * RunOnNoneMonoThread instead hands work to a lazily created ThreadHelper. OnConfigurationChanged
 * calls the registered configuration listeners.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class MonoApplication : MonoBehaviour
{
    public static bool IsApplicationRunning;

    private static MonoApplication _mono;

    public delegate bool OnBackKey();

    private static float _fpsUpdateInterval = 1.0F;

    private static Queue _workQueue;
    private static List<OnBackKey> _backkeyRegistrantList;
    private static List<VoidDelegate> _confChangedRegistrantList;

    /// <summary>
    /// Returns the cached instance, else one found in the scene, else, only while playing, a new
    /// object kept across scene loads; outside play mode with none in the scene it returns null.
    /// </summary>
    public static MonoApplication CreateMono()
    {
        if (_mono == null)
        {
            _mono = FindObjectOfType(typeof(MonoApplication)) as MonoApplication;

            if (_mono == null && Application.isPlaying)
            {
                GameObject obj = new GameObject("_MonoApplication");

                GameObject.DontDestroyOnLoad(obj);

                _mono = obj.AddComponent<MonoApplication>();

                SimpleTouchDetector simpleTouchDtector = _mono.gameObject.AddComponent<SimpleTouchDetector>();

                // The touch effect prefab is placed under this object, and its particle system is
                // handed to the touch detector.
                if (GameConfigs.GameSetting.EnableTouchEffect)
                {

                    GameObject effect = Instantiate(Resources.Load("Prefabs/TouchEffect")) as GameObject;
                    GameUtils.InitTransform(effect.transform, _mono.transform);
                    if (simpleTouchDtector == null)
                        _mono.gameObject.AddComponent<SimpleTouchDetector>();
                    simpleTouchDtector.touchParticle = effect.particleSystem;
                }
            }
        }

        return _mono;
    }

    private static ThreadHelper _thread;

    void Awake()
    {
        IsApplicationRunning = true;
        Application.targetFrameRate = 75;
    }

    #region  FrameRate

    public static float currFrameRate;
    private static float _delta = 0.0F;
    private static int _frames = 0;

    #endregion

    void Update()
    {
        // -1 when no list exists, so the size > 0 test also covers a missing list.
        int size = _backkeyRegistrantList == null ? -1 : _backkeyRegistrantList.Count;

        if (size > 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            // Walking from the end lets listeners registered last get the key first, and
            // RemoveAt(i) of a dead entry leaves the indices still to visit unchanged.
            for (int i = size - 1; i >= 0; i--)
            {
                OnBackKey backkey = _backkeyRegistrantList[i];
                // Entries with a null Target are dropped; this also removes callbacks bound to
                // static methods, whose Target is null.
                if (backkey == null || backkey.Target == null)
                {
                    _backkeyRegistrantList.RemoveAt(i);
                    continue;

                }

                //if one of the listener eats the click event, then break loop and return.
                if (!backkey.Invoke())
                    break;
            }
        }

        #region FrameRate

        _delta += RealTime.deltaTime;
        ++_frames;
        // currFrameRate counts frames per window rather than dividing by the elapsed time.
        // Example: 75 frames over 1.02 s gives 75, and the extra 0.02 s carries into the next
        // window.
        if (_delta >= _fpsUpdateInterval)
        {
            currFrameRate = _frames / _fpsUpdateInterval;
            _frames = 0;
            _delta -= _fpsUpdateInterval;
        }
        #endregion
    }

    void FixedUpdate()
    {
        if (_workQueue != null)
        {
            // Drains everything queued, including items added while draining, in FIFO order; an
            // item that throws ends this drain, and the rest stay queued for the next step.
            while (_workQueue.Count > 0)
            {
                ((WorkItem)_workQueue.Dequeue()).Run();
            }
        }
    }

    void OnApplicationQuit()
    {
        Log.Error("Application Quit.");
        IsApplicationRunning = false;
        if (LocalGameServer.IsRunning)
        {
            LocalGameServer.ShutDownServer();
        }
        GameApplication.Clean();
    }

    public void OnConfigurationChanged(string data)
    {
        Log.Error("Unity => OnCOnfigurationChanged() : " + data);
        // 0 when no list exists.
        int size = _confChangedRegistrantList == null ? 0 : _confChangedRegistrantList.Count;

        if (size == 0)
        {
            return;
        }

        // The try wraps the whole loop, so a throwing callback is logged and the older callbacks
        // after it are skipped for this change.
        try
        {
            for (int i = size - 1; i >= 0; i--)
            {
                VoidDelegate callback = _confChangedRegistrantList[i];
                // Same dead-entry rule as the back-key list, static-method callbacks included.
                if (callback == null || callback.Target == null)
                {
                    _confChangedRegistrantList.RemoveAt(i);
                    continue;
                }

                callback();
            }
        }
        catch (System.Exception e)
        {
            Log.Exception(e);
        }
    }

    public static void RegisterOnConfChangedListener(VoidDelegate callback)
    {
        if (callback != null)
        {
            if (_confChangedRegistrantList == null)
                _confChangedRegistrantList = new List<VoidDelegate>();

            // Duplicates are ignored; delegate equality compares target and method, so the same
            // method on the same object registers once.
            if (_confChangedRegistrantList.Contains(callback) == false)
                _confChangedRegistrantList.Add(callback);
        }
    }

    public static void UnRegisterOnConfChangedListener(VoidDelegate callback)
    {
        if (callback == null)
            return;

        if (_confChangedRegistrantList == null)
            return;

        if (_confChangedRegistrantList.Contains(callback))
            _confChangedRegistrantList.Remove(callback);
    }

    public static void AddRunnable(WorkItem runnable)
    {
        // Locking on the type means only one caller creates the queue when several threads post
        // their first items together; Enqueue then goes through the synchronized wrapper.
        lock (typeof(MonoApplication))
        {
            if (_workQueue == null)
                _workQueue = Queue.Synchronized(new Queue());   // socket and pipe reader threads add to it
        }

        _workQueue.Enqueue(runnable);
    }


    public static void RunOnMonoThread(WorkRunnable runnable, object[] args = null)
    {
        AddRunnable(new WorkItem(runnable, args));
    }

    public static void RunOnNoneMonoThread(WorkRunnable runnable, object[] args = null)
    {
        // The helper is created on first use and reused; its AddWorkItem starts the thread.
        if (_thread == null)
        {
            _thread = new ThreadHelper();
        }

        _thread.AddWorkItem(new WorkItem(runnable, args));
    }

    public static void RegisteOnBackKeyListener(OnBackKey callback)
    {
        if (callback != null)
        {
            if (_backkeyRegistrantList == null)
                _backkeyRegistrantList = new List<OnBackKey>();

            // As with configuration listeners, registering the same delegate twice adds it once.
            if (_backkeyRegistrantList.Contains(callback) == false)
                _backkeyRegistrantList.Add(callback);
        }
    }

    public static void UnregisteOnBackKeyListener(OnBackKey callback)
    {
        if (callback == null)
            return;

        if (_backkeyRegistrantList == null)
            return;

        if (_backkeyRegistrantList.Contains(callback))
            _backkeyRegistrantList.Remove(callback);
    }
}
