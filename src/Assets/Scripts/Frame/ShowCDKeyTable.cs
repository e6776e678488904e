/*
 * On Awake, shows the CD-key tab, key panel and selector only when Show_CDKey is 1, and shows the
 * gift bag panel in every other case.
 */
using UnityEngine;

public class ShowCDKeyTable : MonoBehaviour
{
    public GameObject Tab2;
    public GameObject CDkey;
    public SelectorWidget selWid;
    public GameObject GiftBag;

    void Awake()
    {
        ShowCDKey();
    }

    void ShowCDKey()
    {
        Tab2.SetActive(PlayerManager.PlayerInfo.Show_CDKey == 1);
        CDkey.SetActive(PlayerManager.PlayerInfo.Show_CDKey == 1);
        selWid.enabled = (PlayerManager.PlayerInfo.Show_CDKey == 1);
        GiftBag.SetActive(PlayerManager.PlayerInfo.Show_CDKey != 1);
    }
}
