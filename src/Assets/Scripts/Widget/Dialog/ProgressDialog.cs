using UnityEngine;

public abstract class ProgressDialog : MonoBehaviour
{

    protected bool _isShowing = false;
    public VoidDelegate onCancel;

    /// <summary>
    /// Sets the progress.
    /// </summary>
    /// <param name="rate">Rate.</param>
    public abstract void SetProgress(float rate);

    /// <summary>
    /// Gets the degree.
    /// </summary>
    /// <returns>The degree.</returns>
    public abstract float GetDegree();

    /// <summary>
    /// Awake this instance.
    /// </summary>
	void Awake()
    {
        this.gameObject.SetActive(false);
        _isShowing = false;
    }

    /// <summary>
    /// Steps to.
    /// </summary>
    /// <param name="step">Step.</param>
    public void StepTo(float step)
    {
        this.SetProgress(step);
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
	public void Show()
    {
        this.gameObject.SetActive(true);
        _isShowing = true;
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        Dismiss();
    }

    /// <summary>
    /// Dismiss the specified destroyImmediately.
    /// </summary>
    /// <param name="destroyImmediately">If set to <c>true</c> destroy immediately.</param>
    public void Dismiss(bool destroyImmediately = true)
    {
        this.gameObject.SetActive(false);
        _isShowing = false;
        MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
		
        if (onCancel != null)
        {
            onCancel();
        }

		if (destroyImmediately)
            GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// The back key cancels it.
    /// </summary>
    public bool OnBackKey()
    {
        Close();
        return false;
    }

    /// <summary>
    /// Determines whether this instance is showing.
    /// </summary>
    /// <returns><c>true</c> if this instance is showing; otherwise, <c>false</c>.</returns>
    public bool IsShowing()
    {
        return _isShowing;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy() {
        DepthManager.DEL_FLOAT(gameObject);
    }

    /// <summary>
    /// Sets the on cancel listener.
    /// </summary>
    /// <param name="callback">Callback.</param>
	public void SetOnCancelListener(VoidDelegate callback) {
        onCancel = callback;
    }
}
