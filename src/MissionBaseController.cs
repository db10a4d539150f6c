/*
 * Shows one mission row from a MissionDataModel and reports taps through two events. Init stores
 * the model, builds the reward icon, then activates the labels and icons matching the condition
 * status. Status 0 shows the arrow and next reward, 1 adds the clear icon and get button, 2 shows
 * the cleared reward, and any other status hides the row. A mission whose level is above
 * CurrentLevel is also covered by BlackOut, so CurrentLevel must be set before Init. Init only
 * switches objects on for statuses 0 to 2, so the prefab's inactive defaults decide what stays
 * hidden.
 */
using UnityEngine;

public class MissionBaseController : UIControllerBase
{

    public UnityEngine.GameObject MissionBase; 
    public UnityEngine.GameObject BlackOut; 
    public UnityEngine.GameObject GetButton;
	public UnityEngine.GameObject NextReward;
	public UnityEngine.GameObject ArrowIcon;
	public UnityEngine.GameObject ClearIcon;
	public UnityEngine.GameObject ClearReward;
    public UnityEngine.GameObject ItemBasePrefab;
    public UnityEngine.GameObject NextRewardImgBox;
    public UnityEngine.GameObject ClaerRewardImgBox;

    /// <summary>
    /// Compared with the mission's level in Init; missions above it get BlackOut and a message
    /// naming CurrentLevel.
    /// </summary>
    public int CurrentLevel; 

    public UILabel DifficultyLabel;
    public UILabel NextRewardNumLabel; 
    public UILabel TitleLabel;
    public UILabel NextDifficultyLabel;

    public delegate void OnGetButtonEventClicked (UnityEngine.GameObject sender);
	public event OnGetButtonEventClicked onGetButtonClicked;
    
    public delegate void OnMissionBaseDetailClicked (UnityEngine.GameObject sender);
	public event OnMissionBaseDetailClicked onMissionBaseClicked; 

    // ミッション情報
	public MissionDataModel Model { get; private set; }

	void Awake()
	{
        if (MissionBase != null)
		{
			RegistUIButton(MissionBase, "OnMissionBaseClicked");	
        }

        if (GetButton != null)
        {
            RegistUIButton(GetButton, "OnGetButtonClicked");	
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
    
    public void Init( MissionDataModel model )
    {
        // A null model is ignored and leaves the row unchanged.
        if (model != null)
        {
            Model = model;

            CreateRewardItemContents();

            switch (Model.condition.status)
            {
            case 0:
                DifficultyLabel.text = string.Format("難易度：[ffd11b]{0}[-]", Model.missionMst.missionLevel);
                TitleLabel.text =  Model.missionMst.missionName;
                DifficultyLabel.gameObject.SetActive(true);
		        TitleLabel.gameObject.SetActive(true);
                ArrowIcon.SetActive(true);
                NextReward.SetActive(true);
                break;
            case 1:
                DifficultyLabel.text = string.Format("難易度：[ffd11b]{0}[-]", Model.missionMst.missionLevel);
                TitleLabel.text =  Model.missionMst.missionName;
                DifficultyLabel.gameObject.SetActive(true);
		        TitleLabel.gameObject.SetActive(true);
                ClearIcon.SetActive(true);
                NextReward.SetActive(true);
                GetButton.SetActive(true);
                break;
            case 2:
                DifficultyLabel.text = string.Format("難易度：[ffd11b]{0}[-]", Model.missionMst.missionLevel);
                TitleLabel.text =  Model.missionMst.missionName;
                DifficultyLabel.gameObject.SetActive(true);
		        TitleLabel.gameObject.SetActive(true);
                ClearReward.SetActive(true);
                break;
            default:
                MissionBase.SetActive(false); 
                break;
            }

            // Example: CurrentLevel 2 and missionLevel 3 darken the row, and the message names
            // level 2. This runs after the switch, so it also applies to statuses 1 and 2.
            if (CurrentLevel < Model.missionMst.missionLevel)
            {
                DifficultyLabel.text = string.Format("難易度：[ffd11b]{0}[-]", Model.missionMst.missionLevel);
                NextDifficultyLabel.text = string.Format("難易度{0}を全てクリアで解放！", CurrentLevel);
                TitleLabel.text =  Model.missionMst.missionName;
                DifficultyLabel.gameObject.SetActive(true);
		        TitleLabel.gameObject.SetActive(true);
                BlackOut.SetActive(true);
            }
        }
    }

    public void OnGetButtonClicked()
    {
        // The event passes this row's GameObject; with no subscribers, the tap does nothing.
        if (onGetButtonClicked != null)
        {
			onGetButtonClicked(gameObject);
        }
    }

    public void OnMissionBaseClicked()
    {
        if (onMissionBaseClicked != null)
        {
			onMissionBaseClicked(gameObject);
        }
    }

    /// <summary>
	/// 報酬アイテムの中身を作る
	/// </summary>
    private void CreateRewardItemContents()
    {
        // An empty reward list leaves both image boxes and the count label untouched.
        if (Model.rewardList.Length == 0)
        {
            return;
        }

        // Only the first reward in the list is shown.
        var rewardItem = Model.rewardList[0]; 
        var status = Model.condition.status;

        // 報酬アイコンの作成
        GameObject itemBase = null;
        // Cleared or completed missions put the icon in the clear-reward box and all others in the
        // next-reward box. Either way, the count goes to NextRewardNumLabel, e.g. num 5 shows " ×
        // 5".
        if (status == (int)MissionCondition.CLEAR || status == (int)MissionCondition.COMPLETE)
        {
			itemBase = NGUITools.AddChild(ClaerRewardImgBox, ItemBasePrefab);
        }
        else
        {
            itemBase = NGUITools.AddChild(NextRewardImgBox, ItemBasePrefab);
        }
        if (itemBase != null)
        {
            ItemIconController ctrl = itemBase.GetComponent<ItemIconController>();
            ctrl.CategoryId = rewardItem.rewardType;
            ctrl.ObjectId = rewardItem.dataId;
            ctrl.CardImg = rewardItem.img;
            ctrl.Init();
        }
        
		// 数
		NextRewardNumLabel.text = string.Format(" × {0}", rewardItem.num);
    }
}
