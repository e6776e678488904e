using System;
using UnityEngine;

/// <summary>
/// Shows which part of the jackpot the winner takes, as a percentage.
/// </summary>
public class JackpotPercentAnimation : MonoBehaviour
{
    public static JackpotPercentAnimation onlyOne;

    public UILabel percentLabel;

    /// <summary>
    /// false while the jackpot is being won (the percentage is hidden), true to show it.
    /// </summary>
    public bool result
    {
        set
        {
            if (percentLabel != null)
            {
                percentLabel.enabled = value;
            }
        }
    }

    void Awake()
    {
        onlyOne = this;
    }

    void OnDestroy()
    {
        if (onlyOne == this)
        {
            onlyOne = null;
        }
    }

    /// <summary>
    /// Sets the percentage shown; percent is the part of the jackpot, from 0 to 1.
    /// </summary>
    public void setupPercent(double percent)
    {
        if (double.IsNaN(percent))
        {
            percent = 0;
        }
        percent = Math.Max(0, Math.Min(1, percent));

        if (percentLabel != null)
        {
            percentLabel.text = (percent * 100).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
        }
    }
}
