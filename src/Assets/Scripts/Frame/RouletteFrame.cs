/*
 * Drives the lucky-wheel frame, where the player spins a sixteen-sector wheel either for free,
 * when the daily bonus config reports turn_plate 0, or by paying a chosen number of stars.
 * OnClickStart checks the stars and calls StartRoulette, which starts a decelerating spin tween
 * and sends QueryForRouletteResult straight away. When the server response sets hasQueryEnd and
 * mEndAngle, the running tween hands over to a second tween that brakes the wheel onto that angle,
 * then credits the gold, re-enables the button and turns a free spin back into the paid layout. If
 * the first tween ends with no usable response, an error dialog is shown instead.
 */
using UnityEngine;
using System;
using System.Collections;

public class RouletteFrame : UIFrame
{

    private const int MIN_STARS_FOR_PLAYING = 3;

    public Transform starList;
    public Transform roulette;
    public Transform rouletteTable;
    public UILabel myStars;
    public Transform chooseMask;
    public BoxCollider startBtn;
    public ParticleSystem popStars;

    /// <summary>
    /// Wheel angle in radians, carried from one spin to the next.
    /// </summary>
    private float mStartAngle;
    private float mEndAngle;
    private float mDelta;
    /// <summary>
    /// Radians added to the angle on each tween update at the start of a spin.
    /// </summary>
    private float mStartSpeed = 0.2f;
    private float mRotationTime = 10;
    /// <summary>
    /// Set by the response handler and read by the spin tween to decide when to start braking.
    /// </summary>
    private bool hasQueryEnd = false;

    private bool isFreeRouttle = false;
    private long bonusGolds;

    /// <summary>
    /// Column 1 of row num gives the sector index used for mEndAngle.
    /// </summary>
    private int[,] bonusMap = new int[,] { { 0, 0 }, { 1, 14 }, { 2, 6 }, { 3, 10 }, { 4, 7 }, { 5, 5 }, { 6, 15 }, { 7, 2 }, { 8, 13 }, { 9, 4 }, { 10, 8 }, { 11, 11 }, { 12, 9 }, { 13, 3 }, { 14, 12 }, { 15, 1 } };

    private int mPayStar = MIN_STARS_FOR_PLAYING;


    private void Start()
    {
        base.Start();
        mStartAngle = UnityEngine.Random.Range(0, Mathf.PI * 2);   
           
        rouletteTable.localRotation = GameUtils.QuatFromAngleAxis(mStartAngle, Vector3.forward);
        myStars.text = PlayerManager.PlayerInfo.Stars.ToString();
    }

    public override void Init(Transform parent)
    {
        base.Init(parent);

        // When the config is not loaded yet, AnalysisConfig runs as the load callback; otherwise
        // it runs at once.
        if (PlayerManager.sDailyBonusConfig == null)
            PlayerManager.LoadDailyBonusConfig(AnalysisConfig);
        else {
           AnalysisConfig();
        }
    }
    
    void AnalysisConfig()
    {
        if (PlayerManager.sDailyBonusConfig == null)
            return;
        int isFree = GameUtils.GetJsonIntSafely(PlayerManager.sDailyBonusConfig, "turn_plate", 0);
        if (isFree == 0)
        {
            ShowFreeRoulette();            
        }
    }

    void ShowFreeRoulette()
    {
        isFreeRouttle = true;
        starList .gameObject.SetActive(false);        
        roulette.localPosition = Vector3.zero;
    }

    void ShowPayRoulette()
    {
        starList.gameObject.SetActive(true);
    }

    public void OnClickStart()
    {
        // The button stays disabled until the spin finishes, fails, or stars run short, so spins
        // cannot overlap.
        startBtn.enabled = false;
        if (!isFreeRouttle)
        {
            // Only a local check; stars are deducted after the server reports success.
            if (PlayerManager.PlayerInfo.Stars < mPayStar)
            {
                AlertDialogBuilder.Builde(transform).SetNegativeButton(false).SetPositiveButton(true, delegate(GameObject go) {
                }).SetContent(Localization.Get("lack_for_star")).Show();
                startBtn.enabled = true;

                return;
            }
            popStars.Play(true);            
            StartRoulette();
        }else{
            StartRoulette();          
        }
    }

    public void StartRoulette()
    {
        Vector3 axis = new Vector3(0, 0, 1);
        float angle = mStartAngle;
        float speed = mStartSpeed;
        UITweener tween = null;
        // Reset so a response from an earlier spin cannot start braking this one.
        hasQueryEnd = false;
       
       tween = TweenFunc.Begin(rouletteTable.gameObject,mRotationTime, delegate (float factor,bool isFinished) {
               
			// Speed falls linearly from mStartSpeed to 0 over mRotationTime seconds.
			speed = Mathf.Lerp(mStartSpeed,0,factor);

            rouletteTable.localRotation = GameUtils.QuatFromAngleAxis(angle, axis);

            if (hasQueryEnd)
            {                        
				float currFrame  = MonoApplication.currFrameRate;
                // Distance still to travel if deceleration continues: speed times remaining frames
                // over two; at speed 0.1, factor 0.5 and 60 fps that is 0.1 × 300 / 2 = 15
                // radians, so handover waits until under one turn.
                float remainTime = speed * (0 + (1 - factor) * mRotationTime * currFrame)/2;                
                if (remainTime < (Mathf.PI*2))
                {                           
                    // Moving the target a turn ahead keeps the wheel turning forward.
                    if (mEndAngle < angle)
                    { //如果对应角度没有超过起始角度
                        mEndAngle += Mathf.PI*2;
                    }
                    // Stops the first tween so its callback no longer advances the angle.
                    tween.enabled = false;
					
					// Seconds needed to cover the gap while braking linearly to 0; a 3 radian gap
					// at speed 0.1 and 60 fps gives 3 × 2 / 0.1 / 60 = 1 second.
					float delta = Mathf.Abs(mEndAngle - angle) * 2 / speed / currFrame;
                    tween = TweenFunc.Begin(rouletteTable.gameObject, delta, delegate(float f, bool finished)
                    {                                                
                        rouletteTable.localRotation = GameUtils.QuatFromAngleAxis(angle, axis);
                        angle = (angle + Mathf.Lerp(speed, 0, f)) % (Mathf.PI*2);
                        
                        if (finished)
                        {
							Log.RichDebug("Final Roulette Angle:"+angle);
                            // The next spin starts from the resting angle.
                            mStartAngle = angle;
                            GameApplication.sHallManager.ShowObtainGoldAnim(bonusGolds);
                            PlayerManager.PlayerInfo.Golds += bonusGolds;                            
                            PlayerManager.AsyncUserInfoIfNeed(null);
                            startBtn.enabled = true;
                            // A free spin is used up, so the config is reloaded and the paid
                            // layout shown.
                            if (isFreeRouttle)
                            {
                                PlayerManager.LoadDailyBonusConfig(null);
                                isFreeRouttle = false;
                                ShowPayRoulette();
                            }
                            TaskFrame.ShouldAsyncTask = true;
                        }
                    });
					
                }              
            }                    
            // The full tween ran without a successful response.
            if (isFinished && !hasQueryEnd)
            {                
                AlertDialogBuilder.Builde(transform).SetNegativeButton(true).SetPositiveButton(false).SetContent("Network Error!").Show();                
                startBtn.enabled = true;
                mStartAngle = angle;
            }
            angle = (angle + speed) % (Mathf.PI * 2);
        });
        tween.method = UITweener.Method.Linear;  
       GameApplication.AudioController.PlayAudioEffect("Roulette_audio", 1);    
        QueryForRouletteResult();                  
    }

    public void QueryForRouletteResult()
    {
        string url = null;
        if (isFreeRouttle)
        {
            url = GameConfigs.sgServerDailyUrl + "?sk=" + PlayerManager.cachedSession + "&ac=turnplate";
        }
        else
        {
            url = GameConfigs.sgServerRequestUrl + "?sk=" + PlayerManager.cachedSession + "&ac=turnPlate&stones=" + mPayStar;
        }
        
        GameUtils.ExecQuery(
                    url, 
                    delegate(object data)
                    {
                        Assertor.Assert(data != null);
                       
                        Hashtable ht = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
                        
						Log.Info("Get Routtle angle:"+data.ToString ());
                        // An unparsable response leaves hasQueryEnd false, so the first tween ends
                        // in the error dialog.
                        if (ht == null)
                            return;
                        int ret = GameUtils.GetJsonIntSafely(ht, "ret", 0);
                        // Any ret other than 0 is likewise left to end in the error dialog.
                        if (ret == 0)
                        {
                            bonusGolds = GameUtils.GetJsonLongSafely(ht,"golds", 0);
                            int num = GameUtils.GetJsonIntSafely(ht,"num", 0);
                            // 22.5 degrees is one sixteenth of a turn; a sector index of 2 gives 2
                            // × 22.5 + 11.25 = 56.25 degrees, in radians.
                            float minAngle = 22.5f * Mathf.Deg2Rad;

                            //加上半个区域角度使结束位置停在中线上
                            mEndAngle = bonusMap[num, 1] * minAngle  +  minAngle / 2;

                            hasQueryEnd = true;
                            if (!isFreeRouttle)
                            {
                                // Stars are deducted only on a successful paid spin.
                                PlayerManager.PlayerInfo.Stars -= mPayStar;
                                myStars.text = PlayerManager.PlayerInfo.Stars.ToString();
                            }
                        }
                    },
                    BGHttpRequest.RequestType.TEXT, false
          );
    }

    public void OnChooseLuckyItem(GameObject gObj, string starNum)
    {        
        if (gObj == null)
            return;
        chooseMask.position = gObj.transform.position;
        try
        {
            // Unparsable text falls back to the minimum stake of 3 stars.
            mPayStar = int.Parse(starNum);            
        }catch(Exception)
        {
            mPayStar = MIN_STARS_FOR_PLAYING;
        }
    }

    public void ToPurchaseStars()
    {
        CloseFrame(false);
    }
}
