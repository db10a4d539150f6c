/*
 * Shows or hides the name label, talk label and background together, and exposes the most recently
 * awakened instance through the static Instance property.
 */
using UnityEngine;

public class TalkController : UIControllerBase
{

    public GameObject Label_N;
    public GameObject Label_Talk;
    public GameObject Sprite_Background;

    public void SetActive(bool b)
    {
        Label_N.SetActive(b);
        Label_Talk.SetActive(b);
        Sprite_Background.SetActive(b);
    }


    protected static TalkController sInstance;

    private void Awake()
    {
        sInstance = this;
    }
    public static TalkController Instance
    {
        get { return sInstance; }
    }
}
