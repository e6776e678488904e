// Replacement for NGUI 3.6: UISlider, a progress bar the player can drag. There is no dragging here:
// the host sets 'value'.

public class UISlider : UIProgressBar { }
