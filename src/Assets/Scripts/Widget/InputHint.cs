/*
 * Shows the hint label only while input is empty, checking on start and when focus leaves.
 * Clicking hides the hint, and disabling the object clears the input and shows the hint again.
 */
using UnityEngine;

public class InputHint : MonoBehaviour
{
    public UILabel hint;

    public UIInput input;

    void Start()
    {
        if (string.IsNullOrEmpty(input.value))
        {
            hint.gameObject.SetActive(true);
        }
        else
        {
            hint.gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        hint.gameObject.SetActive(false);
    }

    void OnSelect(bool selected)
    {
        if (!selected)
        {
            if (string.IsNullOrEmpty(input.value))
            {
                hint.gameObject.SetActive(true);
            }
            else {
                hint.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        // The typed value is discarded on disable, so the field is empty each time it is
        // re-enabled.
        input.value = string.Empty;
        hint.gameObject.SetActive(true);

    }
}
