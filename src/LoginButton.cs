/*
 * Shows or hides a login button in Start depending on whether its configured login type appears in
 * the LoginManager's supported list. On click it forwards that type to the assigned LoginManager,
 * then plays an optional clip before the base UIButton handling.
 */
using UnityEngine;

public class LoginButton : UIButton
{
	
	public LoginManager.LoginType loginType = LoginManager.LoginType.LOGIN_UNDEFINE;
	public LoginManager target;
	public AnimationClip onClickAnim = null;
	// Use this for initialization
	void Start ()
	{
		LoginManager.LoginType[] supported = LoginManager.GetSupportedLoginType ();
		if (this.loginType == LoginManager.LoginType.LOGIN_UNDEFINE) {
			Log.Debug ("You should specific login types first.");
			return;
		}
		// An undefined type returns early above without touching the active state, while a type
		// absent from the list deactivates the object.
		foreach (LoginManager.LoginType lType in supported) {
			if (lType == this.loginType) {
				this.gameObject.SetActive (true);
				return;
			}
		}
		Log.Debug ("Not support this login type:" + this.loginType);
		this.gameObject.SetActive (false);
		
	}

	void OnClick ()
	{
		if (this.loginType == LoginManager.LoginType.LOGIN_UNDEFINE) {
			Log.Error ("Undefine LoginType, Login Error.");
			return;
		}
		if (this.target == null) {
			Log.Error ("Not specific login manager.");
			return;
		}
		this.target.Login (this.loginType);
		
		if (this.onClickAnim != null) {
			Animation anim = this.GetComponent<Animation> ();
			if (anim == null && Application.isPlaying) {
				// The Animation component is added only in play mode and only when none exists,
				// and the clip is registered under its own name so Play can find it.
				anim = this.gameObject.AddComponent<Animation> ();
				anim.AddClip (this.onClickAnim, this.onClickAnim.name);
				anim.clip = this.onClickAnim;
			}
			anim.Play (this.onClickAnim.name);
		}
		base.OnClick ();
	}
}
