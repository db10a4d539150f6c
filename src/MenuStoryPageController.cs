/*
 * Browses story chapters. index picks a chapter between min and max, where max comes from the
 * chapter list, and the left and right arrows step through them. StaticIndex keeps the chosen
 * chapter across reloads of the page. GenStory rebuilds the story buttons by cloning StoryBase
 * after a 0.2 s delay. Unlocked stories request their dialogue data and switch to the conversation
 * page when the data is not empty.
 */
using UnityEngine;

public class MenuStoryPageController : UIControllerBase
{
    /// <summary>
    /// Set to true just before switching to the conversation page, and false when the dialogue list
    /// is empty.
    /// </summary>
    public static bool IsShowingMenuStorySerif = false; // クエストシーンからメニューシーンに戻らない対策

	public GameObject Left;	
	public GameObject Right;
	public Color DisableColor;
	public UILabel Title;	
	public GameObject StoryGrid;	
	public GameObject StoryBase;
	public UIScrollBar scrollBar;
	private ChapterListModel StoryList;
	/// <summary>
	/// Acts as a generation counter, so only the most recent GenStory call builds buttons.
	/// </summary>
	private int genStoryCount = 0;

	public int index = 0;
	public int min = 0;
	public int max = 10;
	public static int StaticIndex;	

	void Awake(){		
		if (Left != null)
		{
			RegistUIButton(Left, "GoPrevious");
		}

		if (Right != null)
		{
			RegistUIButton(Right, "GoNext");
		}
	}	

	void Start(){
		// Start runs after OnEnable, so max is already set when CheckOnOff runs. Chapter 0 is
		// titled 序章.
		index = StaticIndex;
		Title.text = index == 0 ? "序章" : string.Format("第{0}章", index);
		CheckOnOff();
		GenStory();
	}
	
	protected void OnEnable()
	{
		SetAtlasTexture();
		StoryList = DataBase.Instance.GetModel<ChapterListModel>();
		// For example, 5 chapters give max 4, so index runs from 0 to 4.
		max = StoryList.chapterHierarchyList.Length - 1;

		// Removes the previous page from the history. Home BGM is replayed only when returning
		// from the conversation page.
		var prevPage = PageRoot.PopHistory();
		if (prevPage == "conversation_page")
		{
			PlayBGM("bgm_home");
		}
	}

	private void PlayBGM(string bgm)
	{
		if (!string.IsNullOrEmpty(bgm))
		{
			AudioClip bgmAudio = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgm);
			if (bgmAudio != null)
			{
				Singleton<SoundManager>.Instance.PlayBGM(bgmAudio, true, true);
			}
		}
	}

	public void GoNext(){		
		index = Mathf.Clamp(index + 1, min, max);
		StaticIndex = index;
		Title.text = string.Format("第{0}章", index);
		CheckOnOff();
		GenStory();
	}	
	
	public void GoPrevious(){
		index = Mathf.Clamp(index - 1, min, max);	
		StaticIndex = index;
		Title.text = index == 0 ? "序章" : string.Format("第{0}章", index);
		CheckOnOff();
		GenStory();
	}	
	
	/// <summary>
	/// Disabling the collider as well as greying the arrow stops clicks past either end.
	/// </summary>
	public void CheckOnOff(){		
		if(index >= max){
			Right.GetComponent<UISprite>().color = DisableColor;
			Right.collider.enabled = false;
		} else {
			Right.GetComponent<UISprite>().color = Color.white;
			Right.collider.enabled = true;
		}

		if(index <= min){
			Left.GetComponent<UISprite>().color = DisableColor;
			Left.collider.enabled = false;			
		} else {
			Left.GetComponent<UISprite>().color = Color.white;
			Left.collider.enabled = true;		
		}		
	}	

	public void GenStory(){		
		// Destroys the previous chapter's clones but keeps the StoryBase template, which is then
		// hidden.
		foreach(Transform child in StoryGrid.transform){			
			if(child.gameObject != StoryBase){				
				Destroy(child.gameObject);							
			}		
		}	
		StoryBase.SetActive(false);

		//ストーリーリスト生成
		int genStoryId = ++genStoryCount;
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.2f, () =>
		{
			if (genStoryId != genStoryCount)
				return;
			// An index past the end of the chapter list builds no buttons.
			if (StoryList.chapterHierarchyList.Length >= index + 1)
			{
				for (var j = 0; j < StoryList.chapterHierarchyList[index].stories.Length; j++)
				{
					GameObject newStoryButton = NGUITools.AddChild(StoryGrid, StoryBase);
					newStoryButton.SetActive(true);
					UILabel storyTitleRef = newStoryButton.GetComponentInChildren<UILabel>();
					storyTitleRef.text = StoryList.chapterHierarchyList[index].stories[j].subtitle + "　" + StoryList.chapterHierarchyList[index].stories[j].questName;
					// The questId is stored in the object name and read back in
					// OnQuestButtonClicked.
					newStoryButton.name = StoryList.chapterHierarchyList[index].stories[j].questId.ToString(); //quest_id is used with server request.

					// Only stories with questStatus 3 get a click handler. Other stories are
					// greyed out, and their scale and colour effects are disabled.
					if (StoryList.chapterHierarchyList[index].stories[j].questStatus != 3)
					{
						newStoryButton.GetComponentInChildren<UISprite>().color = Color.gray;
						newStoryButton.GetComponentInChildren<UILabel>().color = Color.gray;
						newStoryButton.GetComponentInChildren<UIButtonScaleCurve>().enabled = false;
						newStoryButton.GetComponentInChildren<UIButtonColorCurve>().enabled = false;
					} else {
						//Button
						RegistUIButton(newStoryButton, "OnQuestButtonClicked");
					}
				}
			}

			// The grid repositions its new children, and the scroll bar is reset to its start.
			StoryGrid.GetComponent<UIGrid>().repositionNow = true;
			if (scrollBar != null)
				scrollBar.value = 0.0f;
		}
		);

	}	

	#region UIButtonEventListener
	public void OnQuestButtonClicked(GameObject Sender)
	{
		//選んだクエストの取得
		string questId = Sender.name;
		string url = "/quest/getQuestSerif?quest_id=" + questId;

		//会話データ取得
		var request = MsgPackDataAPI.CreateConnection<SerifListRes>(url, OnReceiveSerifList);
		APIManager.Instance.StartConnection(request);
	}

	#endregion

	#region 会話リスト取得の通信

	/// <summary>
	/// 会話リスト取得RES
	/// </summary>
	/// <param name="res">会話データ</param>
	private void OnReceiveSerifList(SerifListRes res)
	{
		// The model is stored in DataBase even when it is empty. The page only switches when there
		// is at least one line.
		DataBase.Instance.SetModel(res.serifList);

		if (res.serifList.serifList.Length > 0)
		{
            IsShowingMenuStorySerif = true; // クエストシーンからメニューシーンに戻らない対策
            PageSwitchManager.Instance.SwitchPage(
                 "conversation_page",
                 PageSwitchManager.Effect.Fade,
                 PageSwitchManager.LoadType.Clean,
                 new ConversationPagePretask()
                 );
			// Hides this page after the switch to the conversation page has started.
			PageLoader.Instance.SetPageActive("menu_story_page", false);
		}
        else
        {
            IsShowingMenuStorySerif = false; // クエストシーンからメニューシーンに戻らない対策
        }

	}
	#endregion
}
