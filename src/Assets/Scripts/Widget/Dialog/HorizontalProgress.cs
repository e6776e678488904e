/*
 * Shows ProgressDialog progress on a UISlider: _rate wraps slider.value, Start zeroes it, and
 * SetProgress caps rates above 1.
 */
using UnityEngine;

public class HorizontalProgress : ProgressDialog
{
    public UISlider slider;

    private float _rate
    {
        get
        {
            return slider.value;
        }
        set
        {
            if (slider != null) { slider.value = value; }
        }
    }


    void Start()
    {
        _rate = 0;
    }

    public override void SetProgress(float rate)
    {
        // Only the top is capped; negative rates pass through.
        if (rate > 1)
            rate = 1;
        if (slider == null) return;
        _rate = rate;
    }

    public override float GetDegree()
    {
        return _rate;
    }

}
