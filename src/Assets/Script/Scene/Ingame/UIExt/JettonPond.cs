/*
 * Tracks the chips placed into each pot transform and, when PourToWinnerExt runs, flies them all
 * to the winner and destroys them. BetJetton records chips per pot, PourToWinnerExt schedules one
 * delayed move per chip, and StopPouringIfNeed and ClearJettons cancel the scheduled moves. All
 * state is static and shared by every caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class JettonPond
{
    /// <summary>
    /// Maps each pot transform to its chips in bet order; a pot's list is created when its first
    /// chip arrives.
    /// </summary>
    static Dictionary<Transform, List<Transform>> _sJettonPool = new Dictionary<Transform, List<Transform>>();
    static BetterList<FrameDelayCall.CallObj> _pouringCall = new BetterList<FrameDelayCall.CallObj>();

    public static void BetJetton(Transform jettonPool, Transform jetton)
    {
        List<Transform> pool = null;

        if (_sJettonPool.ContainsKey(jettonPool))
        {
            pool = _sJettonPool[jettonPool];
        }
        else
        {
            pool = new List<Transform>();
            _sJettonPool.Add(jettonPool, pool);
        }

        pool.Add(jetton);
    }

    static bool mCanPouring = false;
    public static void PourToWinnerExt(Transform winner)
    {
        mCanPouring = true;
        InGameAudioHelper.PlayGetMoneyAudio();
        foreach (Transform pool in _sJettonPool.Keys)
        {
            List<Transform> subPool = _sJettonPool[pool];

            // Each chip gets a call that passes its list position as the delay argument to
            // FrameDelayCall.Add, which staggers the pour.
            int postCount = subPool.Count;

            for (int i = 0; i < postCount; i++)
            {
                DelayPourJettonToWinner(subPool, winner, i);
            }

        }
    }

    static void DelayPourJettonToWinner(List<Transform> pool, Transform winner, int index)
    {
        FrameDelayCall.CallObj pouringCall = null;
        // pouringCall is assigned before the callback can run, so the lambda removes the right
        // entry from _pouringCall.
        pouringCall = FrameDelayCall.Add(delegate() {
            _pouringCall.Remove(pouringCall);
            // Callbacks that fire after StopPouringIfNeed exit here.
            if (!mCanPouring)
            {
                return;
            }

            // Unity's == reports destroyed objects as null, so chips that are already gone are
            // skipped.
            if (pool == null || pool.Count <= index || pool[index] == null)
            {
                return;
            }
            Transform jetton = pool[index];
            try
            {
                TweenFunc.Begin(jetton.gameObject, 0.5f, delegate(float factor, bool isFinished) {
                    if (isFinished)
                    {
                        try
                        {
                            jetton.gameObject.SetActive(false);
                            GameObject.Destroy(jetton.gameObject);
                            return;
                        }
                        catch (System.Exception e)
                        {
                            Log.Exception(e);
                        }
                    }
                    // Lerps from the chip's current position on each step, so the chip closes in
                    // on the winner; it is destroyed when the 0.5-second tween ends.
                    jetton.position = Vector3.Lerp(jetton.position, winner.position, factor);
                });
            }
            catch (System.Exception e)
            {
                Log.Exception(e);
            }
        }, index,null,false,false);
        if (_pouringCall != null)
        {
            _pouringCall.Add(pouringCall);
        }
    }

    public static void StopPouringIfNeed()
    {
        mCanPouring = false;
        if (_pouringCall != null)
        {
            for (int i = 0; i < _pouringCall.size; i++)
            {
                FrameDelayCall.CallObj callObj = _pouringCall[i];

                if (callObj != null)
                {
                    FrameDelayCall.remove(callObj);
                }

            }

            _pouringCall.Clear();
        }

    }

    public static void ClearJettons()
    {
        // Cancels the pending moves first, then forgets every pot.
        StopPouringIfNeed();
        _sJettonPool.Clear();
    }

}
