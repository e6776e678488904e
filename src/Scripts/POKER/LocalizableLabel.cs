/*
 * Shows only the labels whose language matches the current localization language and hides the
 * others, once at Start.
 */
using UnityEngine;

public class LocalizableLabel : MonoBehaviour
{
    [System.Serializable]
    public class LabelExt
    {
        public Common.Language language;
        public UILabel label;
    }

    public LabelExt[] labels;

	void Start ()
    {
        if (labels != null)
        {
            foreach (LabelExt label in labels)
            {
                if(label!=null)
                {
                    // Each entry's language is normalized before it is compared. Null entries are
                    // skipped, and every label sharing the matching language stays visible.
                    if(Localization.language.Equals( Common.Normalize(label.language)))
                    {
                        label.label.gameObject.SetActive(true);
                    }
                    else
                    {
                        label.label.gameObject.SetActive(false);
                    }
                }
            }
        }
	}
}
