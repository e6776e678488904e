/*
 * VIP panel whose buy action closes it immediately and opens the store panel under the root panel.
 */
using UnityEngine;

public class VIPFrame : UIFrame {

    private bool goToStoreWhenClose;

	public override void Init (Transform transform)
	{
		base.Init (transform);
	}

    public void DispatchToBuy()
    {
        CloseImmediately();
        UIFrame.ShowFrame(Res.Prefabs.STORE_PANEL, GameUtils.GetRootPanel().transform);
    }

    public override void OnClose()
    {
        base.OnClose();
    }
}
