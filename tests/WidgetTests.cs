using UnityEngine;
using Xunit;

public class WidgetTests
{
    [Fact]
    public void AToastShowsForItsTimeThenGoes()
    {
        Stage.Open();
        Toast toast = Toast.Build().SetContent("Saved");
        toast.Show(3f);
        Assert.True(toast.gameObject.activeInHierarchy);
        Assert.Equal("Saved", toast.contentLabel.text);

        // Four seconds is past the three-second show time, so the toast should still be present
        // but fading out rather than gone.
        Host.RunSeconds(4f);
        Assert.True(toast.gameObject.activeInHierarchy);
        Assert.True(toast.contentLabel.alpha < 1f);

        Host.RunSeconds(2f);
        // Unity's overloaded equality makes a destroyed object compare equal to null even though
        // this reference is still held.
        Assert.True(toast == null);
    }

    [Fact]
    public void AnAlertDialogRunsItsButtonsAndATouchOutsideCancelsIt()
    {
        Transform parent = Stage.Open();
        string answer = null;
        AlertDialogBuilder.Builde(parent).SetContent("Leave the table?")
            .SetPositiveButton(true, go => answer = "yes")
            .SetNegativeButton(true, go => answer = "no")
            .Show();
        Host.RunSeconds(1f);
        Transform dialog = parent.FindChild("AlertDialog(Clone)");
        Assert.Equal("Leave the table?", dialog.FindChild("Dialog/label_msg").GetComponent<UILabel>().text);

        Host.Touch(dialog.FindChild("Dialog/btn_positive").gameObject);
        Host.Frames(3);
        Assert.Equal("yes", answer);
        Assert.True(dialog == null);

        answer = null;
        AlertDialogBuilder.Builde(parent).SetPositiveButton(true, go => answer = "yes").SetNegativeButton(true, go => answer = "no").Show();
        Host.RunSeconds(1f);
        dialog = parent.FindChild("AlertDialog(Clone)");
        Host.Touch(dialog.FindChild("Dialog/btn_negative").gameObject);
        Host.Frames(3);
        Assert.Equal("no", answer);

        answer = null;
        AlertDialogBuilder.Builde(parent).SetPositiveButton(true, go => answer = "yes").SetNegativeButton(true, go => answer = "no").Show();
        Host.RunSeconds(1f);
        dialog = parent.FindChild("AlertDialog(Clone)");
        // A touch on no object stands for a tap outside the dialog, which the test expects to run
        // the negative callback.
        Host.Touch(null);
        Host.Frames(3);
        Assert.Equal("no", answer);
        Assert.True(dialog == null);
    }

    [Fact]
    public void TweenFuncDrivesAValueToItsEndThenCallsBack()
    {
        Stage.Open();
        GameObject target = new GameObject("tweened");
        float value = 0f;
        int finishes = 0;
        bool callback = false;
        TweenFunc tween = TweenFunc.Begin(target, 1f, (factor, isFinished) =>
        {
            value = Mathf.Lerp(10f, 20f, factor);
            if (isFinished) finishes++;
        });
        tween.SetOnFinished(() => callback = true);

        Host.RunSeconds(0.5f);
        // The range is loose because time advances in whole frames, so the exact midpoint value is
        // not guaranteed.
        Assert.InRange(value, 12f, 18f);
        Assert.Equal(0, finishes);
        Assert.False(callback);

        // Running past the one-second duration checks that the last step lands exactly on 20,
        // reports finished once, and disables the tween.
        Host.RunSeconds(1f);
        Assert.Equal(20f, value);
        Assert.Equal(1, finishes);
        Assert.True(callback);
        Assert.False(tween.enabled);
    }

    [Fact]
    public void ASelectorWidgetSwitchesTabsAndReportsTheSelectedOne()
    {
        Transform parent = Stage.Open();
        RankingFrame frame = (RankingFrame)UIFrame.ShowFrame(Res.Prefabs.RANKING_FRAME, parent, UIFrame.ShowStyle.STYLE_NONE);
        SelectorWidget tabs = frame.tabSelector;
        int switches = 0;
        tabs.onTabSwitched.Add(new EventDelegate(() => switches++));
        Host.Frames(2);
        Assert.Equal(0, tabs.selectedItem.index);

        Host.Touch(tabs.transform.FindChild("tab_charm").gameObject);
        Assert.True(Stage.Until(() => tabs.selectedItem.index == 2));
        Assert.Equal(1, switches);
        Assert.True(frame.charmRanking.gameObject.activeSelf);
        Assert.False(frame.goldsRanking.gameObject.activeSelf);

        // Touching the tab that is already selected must not count as another switch.
        Host.Touch(tabs.transform.FindChild("tab_charm").gameObject);
        Host.RunSeconds(1f);
        Assert.Equal(1, switches);
        frame.CloseImmediately();
    }

    [Fact]
    public void SettingToggleButtonsReportTheirStateAndTheSettingSurvivesARestart()
    {
        Transform parent = Stage.Open();
        // The setting persists between runs, so it is forced off to give a known starting state.
        GameConfigs.GameSetting.GestureCall = false;
        SettingFrame frame = (SettingFrame)UIFrame.ShowFrame(Res.Prefabs.SETTING_PANEL, parent, UIFrame.ShowStyle.STYLE_NONE);
        Host.Frames(2);
        Assert.Equal(ToggleButton.State.OFF, frame.gestureCall.state);

        Host.Touch(frame.gestureCall.gameObject);
        Host.Frames(3);
        Assert.Equal(ToggleButton.State.ON, frame.gestureCall.state);
        Assert.True(GameConfigs.GameSetting.GestureCall);
        frame.CloseImmediately();

        // Reloading stored prefs checks that the value was saved, not only held in memory.
        PlayerPrefs.Reload();
        Assert.True(GameConfigs.GameSetting.GestureCall);
        frame = (SettingFrame)UIFrame.ShowFrame(Res.Prefabs.SETTING_PANEL, parent, UIFrame.ShowStyle.STYLE_NONE);
        Host.Frames(2);
        Assert.Equal(ToggleButton.State.ON, frame.gestureCall.state);
        frame.CloseImmediately();
    }
}
