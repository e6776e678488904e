using System;
using UnityEngine;

public class AlertDialogBuilder
{
    private GameObject _alertPanel;
    private Transform _parent;
    private GameObject _dialog;
    private GameObject _title;
    private GameObject _content;
    private GameObject _positiveBtn;
    private GameObject _negativeBtn;
    private Transform _transform;

    //异常情况下 alert 提示框需要隐藏时 可以关掉 默认为true 可以隐藏
    private bool _cancelWhenTouchOutside = true;

    /// <summary>
    /// Builds this instance.
    /// </summary>
    /// <returns>The builder.</returns>
    public static AlertDialogBuilder Builde(Transform parent)
    {
        AlertDialogBuilder builder = new AlertDialogBuilder();
        GameObject alertPanel = Resources.Load("prefabs/AlertDialog") as GameObject;
        GameObject instansPanel = GameObject.Instantiate(alertPanel) as GameObject;
        instansPanel.SetActive(false);
        builder._alertPanel = instansPanel;
        builder._transform = instansPanel.transform;
        builder._dialog = builder._transform.FindChild("Dialog").gameObject;
        builder._parent = parent;
        builder._title = null;
        builder._content = BGTools.FindChild(instansPanel, "label_msg");
        builder._positiveBtn = BGTools.FindChild(instansPanel, "btn_positive");
        builder._positiveBtn.GetComponent<UIEventListener>().onClick = builder.OnPositiveClick;
        builder._negativeBtn = BGTools.FindChild(instansPanel, "btn_negative");
        builder._negativeBtn.GetComponent<UIEventListener>().onClick = builder.OnNegativeClick;

        ClickOutSideMonitor monitor = builder._dialog.GetComponent<ClickOutSideMonitor>();
        if (monitor != null)
        {
            monitor.onTouchOutside = new EventDelegate(builder.OnTouchOutside);
        }

        return builder;
    }

    /// <summary>
    /// Sets the title.
    /// </summary>
    /// <returns>The title.</returns>
    public AlertDialogBuilder SetTitle()
    {
        return this;
    }

    /// <summary>
    /// Sets the content.
    /// </summary>
    /// <returns>The content.</returns>
    /// <param name="msg">Message.</param>
    public AlertDialogBuilder SetContent(string msg)
    {
        UILabel label = _content.GetComponent<UILabel>();
        if (label != null)
        {
            label.text = msg;
        }
        return this;
    }

    /// <summary>
    /// Sets the positive button.
    /// </summary>
    /// <returns>The positive button.</returns>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="callback">Callback.</param>
    public AlertDialogBuilder SetPositiveButton(bool enable, UIEventListener.VoidDelegate callback = null)
    {
        return SetPositiveButton(enable, null, callback);
    }

    /// <summary>
    /// Sets the positive button.
    /// </summary>
    /// <returns>The positive button.</returns>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="text">Text.</param>
    /// <param name="callback">Callback.</param>
    public AlertDialogBuilder SetPositiveButton(bool enable, string text, UIEventListener.VoidDelegate callback = null)
    {
        if (enable)
        {
            _positiveBtn.SetActive(true);
            if (string.IsNullOrEmpty(text))
            {
                text = Localization.Get("btn_ok");
            }

            BGTools.FindChild(_positiveBtn, "btn_text").GetComponent<UILabel>().text = text;
            _positiveBtn.GetComponent<UIEventListener>().onClick += callback;
        }
        else
        {
            _positiveBtn.SetActive(false);
        }
        return this;
    }

    /// <summary>
    /// Sets the negative button.
    /// </summary>
    /// <returns>The negative button.</returns>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="callback">Callback.</param>
    public AlertDialogBuilder SetNegativeButton(bool enable, UIEventListener.VoidDelegate callback = null)
    {
        return SetNegativeButton(enable, null, callback);
    }

    /// <summary>
    /// Sets the negative button.
    /// </summary>
    /// <returns>The negative button.</returns>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="text">Text.</param>
    /// <param name="callback">Callback.</param>
    public AlertDialogBuilder SetNegativeButton(bool enable, string text, UIEventListener.VoidDelegate callback = null)
    {
        if (enable)
        {
            _negativeBtn.SetActive(true);
            if (string.IsNullOrEmpty(text))
            {
                text = Localization.Get("btn_cancel");
            }

            BGTools.FindChild(_negativeBtn, "btn_text").GetComponent<UILabel>().text = text;
            _negativeBtn.GetComponent<UIEventListener>().onClick += callback;
        }
        else
        {
            _negativeBtn.SetActive(false);
        }
        return this;
    }

    public void EnableCancelWhenTouchOutSide(bool enable = true)
    {
        this._cancelWhenTouchOutside = enable;
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
    public void Show()
    {
        GameUtils.InitTransform(_transform, _parent);
        UIAnchor anchor = _transform.GetComponent<UIAnchor>();
        if (anchor != null)
        {
            anchor.container = GameUtils.GetRootPanel().gameObject;
            anchor.side = UIAnchor.Side.Center;
        }

        MonoApplication.RegisteOnBackKeyListener(OnBackKey);
        _alertPanel.SetActive(true);
        _dialog.transform.localScale = Vector3.zero;
        UITweener tw = TweenScale.Begin(_dialog, 0.5f, Vector3.one);
        tw.method = UITweener.Method.EaseInOut;
        tw.SetOnFinished(() => {
            _negativeBtn.transform.localScale = Vector3.one;
            _positiveBtn.transform.localScale = Vector3.one;
        });
    }

   
    /// <summary>
    /// Ons the positive click.
    /// </summary>
    /// <param name="obj">Object.</param>
    private void OnPositiveClick(GameObject obj)
    {
        Dismiss();
    }

    /// <summary>
    /// Ons the negative click.
    /// </summary>
    /// <param name="obj">Object.</param>
    private void OnNegativeClick(GameObject obj)
    {
        Dismiss();
    }

    /// <summary>
    /// Dismiss the specified go.
    /// </summary>
    /// <param name="go">Go.</param>
    private void Dismiss(GameObject go = null)
    {
        if (_alertPanel != null)
        {
            _alertPanel.SetActive(false);
            GameObject.Destroy(_alertPanel);
        }
        MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
    }

    private bool OnBackKey()
    {
        Cancel();
        return false;
    }

    private void OnTouchOutside()
    {
        if (_cancelWhenTouchOutside)
        {
            Cancel();
        }
    }

    /// <summary>
    /// 弹出提示框，为了防止因为一些异常不能弹出提示框 可能导致的备受游戏  这样点击空白地方就可以隐藏提示框
    /// </summary>
    private void Cancel()
    {
        Dismiss();

        // 手机或者电脑返回按钮  触发 cencelButton 的点击事件
        UIEventListener.VoidDelegate listener = _negativeBtn.GetComponent<UIEventListener>().onClick;
        if (listener != null)
        {
            listener(null);
        }
    }
}
