/*
 * Toggles a clickable chooser and a VS sprite animation for one comparison target. Clicking the
 * chooser hides it and raises onChoose. Awake hides both the chooser and the indicator at start.
 */
using UnityEngine;

public class CompIndicator : MonoBehaviour {

    public Transform compChooser;
    public UISpriteAnimation vsIndicator;

    public VoidDelegate onChoose;

    void Awake()
    {
        UIEventListener compChooserEvent = compChooser.GetComponent<UIEventListener>();
        if (compChooserEvent != null)
        {
            // The click handler is wired only if the chooser has a UIEventListener.
            compChooserEvent.onClick = ChooseThis;
        }

        CloseCompChooser();
        CloseVsIndicator();
    }

    public void ChooseThis(GameObject gObj)
    {
        CloseCompChooser();
        if (onChoose != null)
            onChoose();
    }

    public void ShowCompChooser()
    {
        compChooser.gameObject.SetActive(true);
        Log.RichDebug("CompShooser:" + compChooser.gameObject.active);
    }

    public void CloseCompChooser()
    {
        compChooser.gameObject.SetActive(false);
    }

    public void ShowVsIndicator()
    {
        // Resets the sprite animation before showing it so it plays from the start.
        vsIndicator.Reset();
        vsIndicator.gameObject.SetActive(true);
    }

    public void CloseVsIndicator()
    {
        // The null check lets Awake run when no indicator is assigned.
        if (vsIndicator == null)
            return;

        vsIndicator.gameObject.SetActive(false);
    }


}
