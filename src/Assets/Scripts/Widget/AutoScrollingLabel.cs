using UnityEngine;

/// <summary>
/// Sets the text of the UILabel on the same object.
/// </summary>
public class AutoScrollingLabel : MonoBehaviour
{
    private UILabel _label;

    public string Text
    {
        set
        {
            if (_label == null)
            {
                _label = GetComponent<UILabel>();
            }
            if (_label != null)
            {
                _label.text = value;
            }
        }
    }
}
