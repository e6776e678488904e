/*
 * Drives a radial turn timer that empties over a set duration. It switches from green to yellow
 * and then red as time runs out, and calls a callback on timeout. StartTicker arms it, Update
 * advances _factor from 0 toward 1, RefreshTime resynchronises _factor with an outside remaining
 * time, and Reset stops it.
 */
using UnityEngine;

public class GameTicker : MonoBehaviour
{
    const string TICKET_SPRITE_NORMAL = "bg_ticket_green";
    const string TICKET_SPRITE_YELLOW = "bg_ticket_yellow";
    const string TICKET_SPRITE_RED = "bg_ticket_red";

    public UISprite ticketSprite;

    float _duration;
    bool _startTicking;
    float _factor;
    VoidDelegate timeOutDelegate;

    public float LeftTime
    {
        get
        {
            // For example, a duration of 10 with _factor 0.3 leaves 7 seconds.
            return (1- Mathf.Clamp01(_factor)) * _duration;
        }
    }

    public void StartTicker(float duration, VoidDelegate onTimeOut)
    {
        if(ticketSprite.type != UIBasicSprite.Type.Filled)
        {
            ticketSprite.type = UIBasicSprite.Type.Filled;
            ticketSprite.fillDirection = UIBasicSprite.FillDirection.Radial360;
        }
        ticketSprite.spriteName = TICKET_SPRITE_NORMAL;
        _duration = duration;
        timeOutDelegate = onTimeOut;
        _factor = 0;
        _startTicking = true;
	}

    void Update()
    {
        if(_startTicking)
        {
            // A zero duration makes the step infinite, which clamps to 1, so the timer times out
            // on the first frame.
            _factor += Mathf.Clamp01(RealTime.deltaTime / _duration);
            ticketSprite.fillAmount = Mathf.Lerp(1.0f, 0f, _factor);
            if (_factor >= 0.7f)
                ticketSprite.spriteName = TICKET_SPRITE_RED;
            else if (_factor >= 0.4f)
                ticketSprite.spriteName = TICKET_SPRITE_YELLOW;
            if (_factor >= 1)
            {
                // Reset runs after the callback, so a StartTicker call made inside the callback is
                // stopped again right away.
                if(timeOutDelegate != null)
                    timeOutDelegate();
                Reset();
            }
        }
    }
    
    public void RefreshTime(float leftTime)
    {
        // For example, a duration of 10 with leftTime 4 gives 0.6. A leftTime above the duration
        // gives 0.
        _factor = Mathf.Max(_duration - leftTime, 0) / _duration;
    }

    public void Reset()
    {
        _startTicking = false;
        _factor = 0;
        // The sprite colour is not restored here; only StartTicker sets it back to green.
        ticketSprite.fillAmount = 1;
    }
}
