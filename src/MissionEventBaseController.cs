/*
 * Shows one event mission entry with its name, the model's display date, and an open or ended icon
 * chosen by isOpen. When the base is tapped, it raises onEventBaseButtonClicked with its
 * GameObject.
 */
using UnityEngine;

public class MissionEventBaseController : UIControllerBase
{ 
    public UnityEngine.GameObject MissionBase; 
    public UnityEngine.GameObject ArrowIcon;
	public UnityEngine.GameObject EventNowIcon;
	public UnityEngine.GameObject EventEndIcon;

    public UILabel TitleLabel;
    public UILabel ReceiptLimitLabel;

    public delegate void OnMissionEventDetailButtonClicked (UnityEngine.GameObject sender);
	public event OnMissionEventDetailButtonClicked onEventBaseButtonClicked;

	public MissionInfoModel Model { get; private set; }

	void Awake()
	{
        if (MissionBase != null)
		{
			RegistUIButton(MissionBase, "OnEventBaseButtonClicked");	
        }
	}

    // Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    void OnDisable()
    {
    }
    
    public void Init(MissionInfoModel model)
    {
        // A null model leaves the labels and icons as they were.
        if (model != null)
        {
            Model = model;

			// イベント名
			TitleLabel.text = model.eventName;

			// 受取期限
			ReceiptLimitLabel.text = Model.dispDate;

			if (Model.isOpen)
			{
				// 開催中アイコン
				EventNowIcon.SetActive(true);
				EventEndIcon.SetActive(false);
			}
			else
			{
				// 終了アイコン
				EventNowIcon.SetActive(false);
				EventEndIcon.SetActive(true);
			}
        }
    }

    public void OnEventBaseButtonClicked()
    {
        // Nothing happens if no listener has subscribed.
        if (onEventBaseButtonClicked != null)
        {
            onEventBaseButtonClicked(gameObject);
        }
    }
}
