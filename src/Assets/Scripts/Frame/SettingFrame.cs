/*
 * Runs a settings panel that shows the player's id and name and mirrors four gesture flags and two
 * volume levels from GameConfigs.GameSetting into toggles and sliders. Init must run first: it
 * loads the current values into the widgets and then attaches handlers that write each toggle's
 * state straight back to the settings. Slider callbacks and the two mute buttons also write to the
 * settings, and Update re-picks the icon sprites every frame so they follow the values whichever
 * path changed them.
 */
using UnityEngine;

public class SettingFrame : UIFrame
{
    public UILabel userId;
    public UILabel userName;

    public ToggleButton gestureCall;
    public ToggleButton gestureShow;
    public ToggleButton gestureFold;
    public ToggleButton gestureComp;

    public UISlider sliderVolumn;
    public UISlider sliderMusic;

    public UISprite spriteVolumn;
    public UISprite spriteMusic;
    // Use this for initialization
    public override void Init(Transform parent)
    {
        base.Init(parent);
        userId.text = PlayerManager.PlayerInfo.Uid.ToString();
        // When is_ver is 1, a name saved under the PlayerPrefs key "verName" takes precedence over
        // HallManager.GetVerName(); otherwise the player's nickname is shown.
        if(GameConfigs.is_ver != 1)
        {
            userName.text = PlayerManager.PlayerInfo.nickname;
        }
        else
        {
            if(PlayerPrefs.HasKey("verName"))
            {
                userName.text = PlayerPrefs.GetString("verName");
            }
            else
            {
                userName.text = HallManager.GetVerName();   
            }   
        }
        // Initial states are set before the onToggled handlers below are assigned, so loading them
        // does not go through these handlers.
        SetToggle(gestureCall, GameConfigs.GameSetting.GestureCall);
        SetToggle(gestureShow, GameConfigs.GameSetting.GestureCheck);
        SetToggle(gestureFold, GameConfigs.GameSetting.GestureFold);
        SetToggle(gestureComp, GameConfigs.GameSetting.GestureComp);

		// Plain assignment replaces any earlier handler, so a second Init does not stack duplicate
		// handlers.
		gestureCall.onToggled = delegate {
			GameConfigs.GameSetting.GestureCall = gestureCall.state == ToggleButton.State.ON;
		};
		gestureShow.onToggled = delegate {
			GameConfigs.GameSetting.GestureCheck = gestureShow.state == ToggleButton.State.ON;
		};
		gestureFold.onToggled = delegate {
			GameConfigs.GameSetting.GestureFold = gestureFold.state == ToggleButton.State.ON;
		};
		gestureComp.onToggled = delegate {
			GameConfigs.GameSetting.GestureComp = gestureComp.state == ToggleButton.State.ON;
		};

        sliderVolumn.value = GameConfigs.GameSetting.AudioEffectVolumn;
        sliderMusic.value = GameConfigs.GameSetting.MusicVolumn;

        // Only an exact 0 counts as muted; any nonzero level, such as 0.01, shows the normal icon.
        if (GameConfigs.GameSetting.AudioEffectVolumn == 0)
        {
            spriteVolumn.spriteName = "btn_volumn_disable";
        }
        else
        {
            spriteVolumn.spriteName = "btn_volumn";
        }

        if (GameConfigs.GameSetting.MusicVolumn == 0)
        {
            spriteMusic.spriteName = "btn_music_disable";
        }
        else
        {
            spriteMusic.spriteName = "btn_music";
        }
	}

    /// <summary>
    /// Re-evaluated each frame so the icons match the settings even when a slider or mute button
    /// changed them.
    /// </summary>
    void Update()
    {
        if (GameConfigs.GameSetting.AudioEffectVolumn == 0)
        {
            spriteVolumn.spriteName = "btn_volumn_disable";
        }
        else
        {
            spriteVolumn.spriteName = "btn_volumn";
        }

        if (GameConfigs.GameSetting.MusicVolumn == 0)
        {
            spriteMusic.spriteName = "btn_music_disable";
        }
        else
        {
            spriteMusic.spriteName = "btn_music";
        }
    }

    public void Logout()
    {
        // The frame closes first; if the player is neither in game nor in hall, closing is all
        // that happens.
        CloseImmediately();
        if (GameApplication.IsInGame)
        {
            GameApplication.sInGameScreen.LeaveGame(false);
        }
        else if (GameApplication.IsInHall)
        {
            GameApplication.LogOut();
        }
    }

    void SetToggle(ToggleButton btn, bool toggled)
    {
        btn.state = toggled ? ToggleButton.State.ON : ToggleButton.State.OFF;
    }

    void BindToggle(ToggleButton toggler, UIEventListener.VoidDelegate observer)
    {
        // Uses +=, so binding the same observer twice makes it fire twice per click.
        toggler.GetComponent<UIEventListener>().onClick += observer;
    }

    public void OnAudioVolumnChanged(UISlider slider)
    {
        GameConfigs.GameSetting.AudioEffectVolumn = slider.value;
    }

    public void OnMusicVolumnChanged(UISlider slider)
    {
        GameConfigs.GameSetting.MusicVolumn = slider.value;
    }

    public void SetVolumnBtn()
    {
        // Flips between 0 and 1 and pushes the value to the slider. A level such as 0.4 becomes 0,
        // and 0 becomes 1, not the earlier level.
        if (GameConfigs.GameSetting.AudioEffectVolumn == 0)
        {
            GameConfigs.GameSetting.AudioEffectVolumn = 1;
            sliderVolumn.value = GameConfigs.GameSetting.AudioEffectVolumn;
        }
        else
        {
            GameConfigs.GameSetting.AudioEffectVolumn = 0;
            sliderVolumn.value = GameConfigs.GameSetting.AudioEffectVolumn;
        }
    }

    public void SetMusicBtn()
    {
        // Same flip as SetVolumnBtn, applied to the music level and its slider.
        if (GameConfigs.GameSetting.MusicVolumn == 0)
        {
            GameConfigs.GameSetting.MusicVolumn = 1;
            sliderMusic.value = GameConfigs.GameSetting.MusicVolumn;
        }
        else
        {
            GameConfigs.GameSetting.MusicVolumn = 0;
            sliderMusic.value = GameConfigs.GameSetting.MusicVolumn;
        }
    }
}
