// Replacement for NGUI 3.6: UIWidgetContainer, the empty base of NGUI's containers and controls.

using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }
