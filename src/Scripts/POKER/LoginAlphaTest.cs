/*
 * A test login frame that keeps the username and password pairs entered in it in PlayerPrefs as a
 * JSON object. Start loads that map, and PlaceLogin checks that both fields are filled, saves a
 * new username, then closes the frame. When the empty name field gains focus, OnNameInputFocus
 * refills one saved pair.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Support developer to use specified test account to enter game.
/// </summary>
public class LoginAlphaTest : UIFrame
{
    public UIInput username;
    public UIInput password;
    public UILabel LoginHint;
    public UIEventListener loginBtn;

    public LoginManager loginManager;
    private Hashtable session;

    void Start()
    {
        loginBtn.onClick += delegate(GameObject go)
        {
            PlaceLogin();
        };
        // A missing or empty preference starts an empty map; otherwise the saved JSON is decoded,
        // giving null if it is not an object.
        string session_str = PlayerPrefs.GetString("alpha_test_login_session", null);
        if (string.IsNullOrEmpty(session_str))
        {
            session = new Hashtable();
        }
        else
        {
            session = MiniJSON.jsonDecode(session_str) as Hashtable;
        }

        Log.Error("Session: " + (session == null ? 0 : session.Count) + " saved account(s)");
    }

    public void PlaceLogin()
    {
        if (string.IsNullOrEmpty(username.value))
        {
            LoginHint.text = "用户名不能为空";
            LoginHint.gameObject.SetActive(true);
            return;
        }
        if (string.IsNullOrEmpty(password.value))
        {
            LoginHint.text = "您还尚未输入密码";
            LoginHint.gameObject.SetActive(true);
            return;
        }
        // Saved usernames are never overwritten, so a different password entered for a saved name
        // is not stored.
        if (!session.ContainsKey(username.value))
        {
            session.Add(username.value, password.value);
            PlayerPrefs.SetString("alpha_test_login_session", session.toJson());
        }

        Close();
    }

    public void OnNameInputFocus()
    {
        if (string.IsNullOrEmpty(username.value)
            && session.Count > 0)
        {
            ArrayList users = new ArrayList(session.Keys);
            // Takes the last key in the table's enumeration order and fills in its saved password;
            // this happens only when the name field is empty.
            username.value = users[session.Count - 1] as string;
            password.value = session[username.value] as string;
        }
    }


}
