/*
 * Shows modal alerts for account-state problems on the root panel, each with localized text and a
 * single confirm button.
 */
using UnityEngine;

public class WrongAccountStateHint
{

    public static void ShowAlreadyInGameHint()
    {
        // Only the negative button is shown and its callback is null, so pressing it runs no
        // follow-up action.
        AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("already_in_game")).SetNegativeButton(true,Localization.Get("btn_ok"),null).SetPositiveButton(false, null, null).Show();
    }

    public static void ShowAccountExceptionHint()
    {
        // Unlike the already-in-game hint, confirming this alert sends the player to the login
        // scene.
        AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("account_exception")).SetNegativeButton(true, Localization.Get("btn_ok"), delegate(GameObject gObject)
        {
            GameApplication.GoToScene("LoginScene");
        }).SetPositiveButton(false, null, null).Show();
    }

    public static void ShowOtherLoginHint()
    {
        AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("account_other_login")).SetNegativeButton(true, Localization.Get("btn_ok"), delegate(GameObject gObject)
        {
            GameApplication.GoToScene("LoginScene");
        }).SetPositiveButton(false, null, null).Show();
    }
	
}
