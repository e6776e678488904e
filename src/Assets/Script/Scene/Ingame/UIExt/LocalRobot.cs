/*
 * Plays the user's seat automatically in the local game. TellRobotAction receives turn data and,
 * when the turn belongs to the user's seat, schedules PlaceRobotAction three seconds later.
 * NotifyPlaceAction and KillRobot cancel that pending call. The robot calls, or sometimes checks,
 * for a random number of rounds; after that it either tries a compare against a random opponent or
 * folds, and restarts its round count.
 */
using System.Collections;
using System;
using System.Timers;


public class LocalRobot
{

    static LocalRobot sLocalRobot;
    int mCallRound;

    private LocalRobot() {
        // Range with int arguments excludes the maximum, so the robot starts with 5 to 9 calling
        // rounds.
        mCallRound = UnityEngine.Random.Range(5, 10);
    }

    public static void CreateRobot()
    {
        sLocalRobot = new LocalRobot();
    }

    public static void TellRobotAction(System.Collections.Hashtable data)
    {
        if (sLocalRobot != null)
        {
            sLocalRobot.OnRobotAction(data);
        }
    }

    public static void KillRobot()
    {
        if (sLocalRobot != null)
        {
            sLocalRobot.Clean();
            sLocalRobot = null;
        }
    }

    private FrameDelayCall.CallTimeObj actionDelayCall;
    public static void NotifyPlaceAction()
    {
        if(sLocalRobot != null)
        {
            sLocalRobot.OnPlaceAction();
        }
    }

    private void OnRobotAction(Hashtable data)
    {
        // A new turn cancels any action still waiting from an earlier turn.
        if (actionDelayCall != null)
        {
            FrameDelayCall.removeTime(actionDelayCall);
        }

        int turnSeat = GameUtils.GetJsonIntSafely(data,"turn", 0);
        Log.Error("Turn Sean:" + turnSeat + "| Me Seat:" + GameApplication.sInGameNotifier.UserMeSeat);
        if(turnSeat != GameApplication.sInGameNotifier.UserMeSeat)
        {
            return;
        }

        actionDelayCall = FrameDelayCall.AddTime(delegate() {
            PlaceRobotAction(data);
        }, 3.0f,null,false,false);
    }

    private void PlaceRobotAction(Hashtable data)
    {
        // actions is a bit mask of the allowed buttons, tested against the OptButton.Action
        // values.
        int actions = GameUtils.GetJsonIntSafely(data,"actions", 0);

        if (mCallRound > 0)
        {
            bool canCall = (actions & (int)OptButton.Action.ACT_CALL) > 0;

            if (canCall == true && !GameApplication.sInGameScreen.HasAllIn)
            {
                // A check is possible only while player widget 0 has not HasCheckedCard, and then
                // only with a 30% chance (0 to 299 out of 0 to 999). Otherwise the robot calls and
                // uses up one round.
                bool canCheck = !GameApplication.sInGameScreen.playerWidgets[0].HasCheckedCard;

                canCheck = canCheck && UnityEngine.Random.Range(0, 1000) < 300;

                if (canCheck)
                {
                    GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_CHECK);
                }
                else
                {
                    GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_CALL);
                    mCallRound--;
                }
            }
            else
            {
                // Folds when a call is not allowed or when someone has gone all in.
                GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_FOLD);
            }
        }
        else
        {
            //try compare
            bool canCompare = (actions & (int)OptButton.Action.ACT_COMPARE) > 0;
            if (canCompare == true)
            {

                //about 50% to use Compare
                bool use = UnityEngine.Random.Range(0, 2) > 0 ? true : false;
                if (use)
                {
                    // Selects compare, then picks the opponent after 1.5 seconds. That delayed
                    // call is not stored in actionDelayCall, so OnPlaceAction and KillRobot do not
                    // cancel it.
                    GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_COMPARE);

                    //call selectPlayer 
                    FrameDelayCall.AddTime(delegate()
                    {
                        //总剩余的玩家
                        int totalLeftPlayers = GameApplication.sInGameScreen.GetAlivePlayerCount();
                        //随机出一个值作为座位选取
                        int randomSeat = UnityEngine.Random.Range(1, totalLeftPlayers);

                        //获取玩家控件
                        InGamePlayerWidget[] playerWidgets = GameApplication.sInGameScreen.playerWidgets;
                        // randomSeat runs from 1 to totalLeftPlayers minus 1, and the loop picks
                        // the randomSeat-th alive widget counting from index 1. For example,
                        // totalLeftPlayers 3 gives 1 or 2, which selects the first or second alive
                        // widget after index 0.
                        int index = 1, visibleIndex = 0;
                        for (; index < GameConfigs.MAX_PLAYER_COUNT; index++)
                        {
                            InGamePlayerWidget player = playerWidgets[index];
                            if(player == null)
                            {
                                continue;
                            }

                            if (player.IsAlive)
                            {
                                visibleIndex++;
                                if (visibleIndex == randomSeat)
                                {
                                    player.compIndicator.ChooseThis(player.gameObject);
                                    break;
                                }

                            }
                        }

                    }, 1.5f, null, false, false);
                }
                else
                {
                    GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_FOLD);
                }
            }
            else
            {
                GameApplication.sInGameScreen.PlaceTableAction(OptButton.Action.ACT_FOLD);
            }
            // Once the compare-or-fold turn is over, the round count restarts at 7 to 9.
            mCallRound = UnityEngine.Random.Range(7, 10);
        }
    }

    private void OnPlaceAction()
    {
        // Cancels the scheduled robot action once an action has been placed.
        if (actionDelayCall != null)
        {
            FrameDelayCall.removeTime(actionDelayCall);
        }
    }

    private void Clean()
    {
        if (actionDelayCall != null)
        {
            FrameDelayCall.removeTime(actionDelayCall);
        }
    }
}
