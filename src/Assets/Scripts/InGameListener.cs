/*
 * Routes a click on a UI object to one in-game action picked by the public action field, such as
 * opening the emoji or message chooser, muting music or sound effects from a toggle, or opening
 * the store, settings, competition, jackpot or speaker-chat panels. It can also show the poker
 * intro, switch tables or replay the last round's cards. OnClick first takes a lock that a delayed
 * callback clears after 0.5 seconds, so extra clicks in that window are dropped. The emoji,
 * expression and message lists are filled into their containers on the first open only, tracked by
 * per-instance flags. Later clicks toggle those choosers open or closed.
 */
using System;
using UnityEngine;

public class InGameListener : MonoBehaviour {
	private void OnClick () {
		if (clickLocked) {
			return;
		}
		
		// The lock is set before the unlock is scheduled, so any click during the delay hits the
		// early return above.
		clickLocked = true;
		
		//Lock the click event in case user click too fast.
		FrameDelayCall.AddTime (
			() => {
			clickLocked = false;
		}, 0.5f, null, false, false);
		
		switch (action) {
		case Action.SEND_EMOJI:
			ShowExpressionChooser();
			break;
		case Action.SEND_MESSAGE:
			ShowMessageChooser();
			break;
		case Action.MUTE_MUSIC:
			DoMute();
			break;
		case Action.MUTE_AUDIO_EFFECT:
			MuteAudioEffect();
			break;
		case Action.SHOW_STORE:
			ShowStore();
			break;
		case Action.SHOW_SETTING:
			ShowSetting();
			break;
		case Action.SHOW_SPEAKER_CHAT:
			ShowSpeakerChat();
			break;
		case Action.SHOW_POKER_INTRO:
			pokerIntro.Show ();
			break;
		case Action.SWITCH_TABLE:
			SwitchTable ();
			break;
		case Action.SHOW_LAST_ROUND_POKER:
			ShowLastRoundPokers();
			break;
		case Action.SHOW_COMPETION_PANEL:
			ShowCompetionPanel();
			break;
		case Action.SHOW_JACKPOT_INTRODUCTION_PANEEL:
			ShowJackPotPanel();
			break;
		}
	}
	
	private void ShowExpressionChooser () {
		if (expressionChosser == null) {
			Log.Error ("Can not Get Expression Chooser.");
			return;
		}
		
		// Both the emoji and the expression lists are built under this one flag, so they are
		// filled together on the first open only.
		if (!hasBuildEmoji) {
			Messager.SetupExpressionList(emojiContainer, ExpressionItem.Category.Emoji);
			Messager.SetupExpressionList(expressionContainer, ExpressionItem.Category.Expression);

			hasBuildEmoji = true;
		}
		
		// The chooser object's active flag decides the toggle: inactive means show it through
		// Messager, active means close it.
		if (!expressionChosser.active) {
			Messager.ShowExpressionPanel(expressionChosser);
		} else {
			Messager.CloseExpressPanel();
		}
	}
	
	private void ShowMessageChooser () {
		if (messagesChooser == null) {
			Log.Error ("Can not Get message Chooser.");
			return;
		}
		
		if (!hasBuildMessages) {
			Messager.SetupMessageList (messagesLayout);
			hasBuildMessages = true;
		}
		
		if (!messagesChooser.active) {
			Messager.ShowChatMsgPanel(messagesChooser);
		} else {
			Messager.CloseChatMsgPanel();
		}
	}
	
	private void DoMute () {
		// A checked toggle writes volume 0 and an unchecked one writes 1. Without a UIToggle on
		// this object the click only takes the lock.
		UIToggle button = GetComponent <UIToggle> ();
		if (button != null)
			GameConfigs.GameSetting.MusicVolumn = (button.value ? 0 : 1);
	}
	
	private void MuteAudioEffect () {
		UIToggle button = GetComponent <UIToggle> ();
		if (button != null)
			GameConfigs.GameSetting.AudioEffectVolumn = (button.value ? 0 : 1);
	}
	
	private void ShowStore () {
		StoreFrame.ShowFrame (GameUtils.GetRootPanel ().transform);
	}
	
	private void ShowSetting () {
		UIFrame.ShowFrame (Res.Prefabs.SETTING_PANEL, 
		                   GameUtils.GetRootPanel().transform,
		                   UIFrame.ShowStyle.STYLE_FADE_IN_OUT);
	}
	
	private void ShowCompetionPanel () {
		UIFrame.ShowFrame (Res.Prefabs.COMPETIONE_FRAM, 
		                   GameUtils.GetRootPanel().transform,
		                   UIFrame.ShowStyle.STYLE_FADE_IN_OUT);
	}
	
	
	
	private void ShowJackPotPanel () {
		UIFrame.ShowFrame (Res.Prefabs.JACKPOT_FRAM, 
		                   GameUtils.GetRootPanel().transform,
		                   UIFrame.ShowStyle.STYLE_FADE_IN_OUT);
	}
	
	private void ShowSpeakerChat () {
		// This only sets the panel active; nothing in this class deactivates it again.
		speakerChatPanel.SetActive (true);
	}
	
	private void SwitchTable () {
		GameApplication.sInGameScreen.ChangeTable ();
	}
	
	/// <summary>
	/// Public, unlike the other handlers, so it can be called directly as well as through
	/// SHOW_LAST_ROUND_POKER.
	/// </summary>
	public void ShowLastRoundPokers () {
		pokerRec.Show ();
	}
	
	public enum Action {
		SEND_EMOJI, 
		SEND_MESSAGE,
		MUTE_MUSIC,
		MUTE_AUDIO_EFFECT,
		SHOW_STORE,
		SHOW_SETTING,
		SHOW_SPEAKER_CHAT,
		SHOW_POKER_INTRO,
		SWITCH_TABLE,
		SHOW_LAST_ROUND_POKER,
		SHOW_COMPETION_PANEL,
		SHOW_JACKPOT_INTRODUCTION_PANEEL,
	}
	
	/// <summary>
	/// Set per instance in the Unity inspector; it decides which branch OnClick takes.
	/// </summary>
	public Action action;
	
	/// <summary>
	/// Hidden in the inspector; ShowExpressionChooser logs an error and returns while this is null.
	/// </summary>
	[HideInInspector]
	public GameObject expressionChosser;
	[HideInInspector]
	public SelectorWidget selectorWidget;
	[HideInInspector]
	public GameObject emojiContainer;
	[HideInInspector]
	public GameObject expressionContainer;
	
	/// <summary>
	/// Set once the lists are built and never reset here, so the lists are built at most once per
	/// component.
	/// </summary>
	private bool hasBuildEmoji;
	
	[HideInInspector]
	public GameObject messagesChooser;
	[HideInInspector]
	public UITable messagesLayout;
	
	private bool hasBuildMessages;

	/// <summary>
	/// True for 0.5 seconds after each accepted click.
	/// </summary>
	private bool clickLocked;
	
	public GameObject speakerChatPanel;
	
	public PokerIntro pokerIntro;
	
	/// <summary>
	/// Used by ShowLastRoundPokers without a null check, as pokerIntro is in OnClick.
	/// </summary>
	[HideInInspector]
	public PokerRecorder pokerRec;
}
