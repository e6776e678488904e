using UnityEngine;

public class Toast : MonoBehaviour
{

    /// <summary> Show the toast for a long period of time </summary>
    public const float TOAST_LONG = 5;

    /// <summary> Show the toast for a short period of time </summary>
    public const float TOAST_SHORT = 3;

    public UILabel contentLabel;

    /// <summary>
    /// Build this instance.
    /// </summary>
    public static Toast Build()
    {
		GameObject panel = Res.LoadGameObject(Res.Prefabs.TOAST, true);
        GameUtils.InitTransform(panel.transform, UICamera.mainCamera.transform);
        panel.layer = GameUtils.GetRootPanel().gameObject.layer;
        panel.SetActive(false);
        return panel.GetComponent<Toast>();
    }

    /// <summary>
    /// Sets the content.
    /// </summary>
    /// <returns>The content.</returns>
    /// <param name="content">Content.</param>
    public Toast SetContent(string content)
    {
        this.contentLabel.text = content;
        return this;
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
    public void Show(float duration = TOAST_SHORT)
    {
        contentLabel.alpha = 1;
        gameObject.SetActive(true);

		FrameDelayCall.AddTime(()=>{
			TweenFunc.Begin(gameObject, duration, delegate(float factor, bool isFinished) {
				contentLabel.alpha = Mathf.Lerp(1, 0, factor);
                if (isFinished)
                {
                    Dismiss();
                }
			});
		}, Mathf.Max(0, duration - 1));
    }

    /// <summary>
    /// Dismiss this instance.
    /// </summary>
    public void Dismiss()
    {
        gameObject.SetActive(false);
		Res.Dump(Res.Prefabs.TOAST, gameObject);
    }
}
