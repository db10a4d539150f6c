/*
 * Renders one quest entry card from its QuestDataModel and keeps its play-limit overlay and
 * counter label current every frame. Init runs lazily from the first Update after the object is
 * enabled. It copies the name, step counts and new-state from the model, lays out the progress
 * pips, picks story or unit artwork and builds a single reward icon. OnDisable clears the init
 * flag so the card is rebuilt when it is shown again, and drags are forwarded to the scene's
 * QuestSelectionPageController.
 */
using UnityEngine;

public class MainStoryBaseController : MonoBehaviour {

	public UILabel StoryNameLabel;
	public UISprite NewSprite;
	public UISprite[] ProgressSprite;
	public UISprite MainStorySprite;
	public UITexture CharaTexture;
	public GameObject Reward;
	public GameObject ItemIcon;

	public string StoryName;
	public string FinishedSpriteName;
	public string UnFinishedSpriteName;
	public int SubQuestSize = 0;
	public int FinishedSubQuest = 0;
	public bool IsNew;
	public UITexture SpriteWorld;
	public bool _init = false;
	
	public QuestDataModel QuestData;
	
	public GameObject PlayLimit;
	public GameObject SpriteCount;
	public UILabel PlayLimitLabel;
	public UILabel CountLabel;

	/// <summary>
	/// Set once the expired-period branch has asked the page controller to rebuild sub-quests, so
	/// that call is made once per instance instead of every frame; nothing shown resets it.
	/// </summary>
	private bool _doLast = false;

	void Update ()
	{
		if (!_init) 
		{
			Init ();
		}

		// floatTime is advanced on the model itself, so every holder of this QuestDataModel sees
		// the accumulated seconds.
		QuestData.floatTime += Time.deltaTime;

		updateCountLabel();
		updatePlayLimit();
	}

	void OnDisable()
	{
		_init = false;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		_init = true;
		var battleSelectModel = BattleSelectedModel.Get();
		string imgName = QuestData.bgName + ".jpg";
		TextureModel model = TextureListModel.GetTextureModel("bg/quest", imgName);
		if(model != null)SpriteWorld.mainTexture = model.Texture;

		if(QuestData != null)
		{
			StoryName = QuestData.questName;
			SubQuestSize = QuestData.totalStep;
			FinishedSubQuest = QuestData.ongoingStep;
			IsNew = (QuestData.eQuestState == EquestState.QUEST_NEW);
		}

		if(IsNew == true)
		{
			NewSprite.enabled = true;
		}
		else
		{
			NewSprite.enabled = false;
		}

		StoryNameLabel.text = StoryName;

		// Pips past SubQuestSize are hidden, and the first FinishedSubQuest visible pips use the
		// finished sprite. Example: 5 sprites, SubQuestSize 3 and FinishedSubQuest 1 give
		// finished, unfinished, unfinished, hidden, hidden.
		for(int i = 0; i < ProgressSprite.Length; i++)
		{
			if(i < SubQuestSize)
			{
				ProgressSprite[i].enabled = true;
				if(i < FinishedSubQuest)
				{
					ProgressSprite[i].spriteName = FinishedSpriteName;
				}
				else
				{
					ProgressSprite[i].spriteName = UnFinishedSpriteName;
				}
			}
			else
			{
				ProgressSprite[i].enabled = false;
			}
		}
		if(QuestData.eQuestType == EquestType.QUEST_STORY || QuestData.eQuestType == EquestType.QUEST_EVENT)
		{
			MainStorySprite.gameObject.SetActive(true);
			CharaTexture.gameObject.SetActive(false);
			if(QuestData.eQuestType == EquestType.QUEST_STORY)
			{
				GetComponent<UISprite>().spriteName = "mainstory_bg";
			}
		}
		else
		{
			MainStorySprite.gameObject.SetActive(false);
			TextureModel tmpModel = TextureListModel.GetTextureModel("unit/quest", QuestData.unitImg + ".png");
			if(tmpModel != null)CharaTexture.mainTexture = tmpModel.Texture;
			CharaTexture.gameObject.SetActive(true);
			GetComponent<UISprite>().spriteName = "unitstory_bg";
		}
		

		GameObjectUtility.ClearChildren(Reward);

		GameObject itemIcon = GameObjectUtility.AddChild(Reward, ItemIcon);
		ItemIconController item = itemIcon.GetComponent<ItemIconController>();
		// Category 90 is used for tutorials and 99 when the completion reward has a zero type or
		// id; only otherwise are the reward's own type, id and image copied.
		if(QuestData.eQuestType == EquestType.QUEST_TUTORIAL)
		{
			item.CategoryId = 90;
		}
		else if(QuestData.clearCompReward.itemType == 0 || QuestData.clearCompReward.itemId == 0)
		{
			item.CategoryId = 99;
		}
		else
		{
			item.CategoryId = QuestData.clearCompReward.itemType;
			item.ObjectId = QuestData.clearCompReward.itemId;
			item.CardImg = QuestData.clearCompReward.unitImg;
		}
		// The icon is flagged as obtained only when every step is done, e.g. ongoingStep 3 of
		// totalStep 3.
		item.isGet = (QuestData.ongoingStep == QuestData.totalStep)? 1: 0;
		item.Init();
	}

	private void updatePlayLimit()
	{
		// カウント用スプライトがない場合処理を抜ける
		if (SpriteCount == null)
		{
			return;
		}

		// 上限がない場合ラベルのみ削除し処理を抜ける
		if (QuestData.eQuestLimitType == EquestLimitType.NONE)
		{
			if (PlayLimit.activeSelf)
			{
				PlayLimit.SetActive(false);
			}

			return;
		}

		// The checks run in this order and the first match returns. An expired last day therefore
		// outranks the count message, and a positive playLimit hides the overlay before the
		// time-limit branch is reached.
		if(QuestData.isLastDay && !QuestData.canPlay)
		{
			if (!PlayLimit.activeSelf)
			{
				PlayLimit.SetActive(true);
			}
			
			PlayLimitLabel.text = "プレイ期間が終了しました";
			if(!_doLast)
			{
				GameObject.Find ("QuestSelectionPageController").GetComponent<QuestSelectionPageController>().CreateSubQuest();
				_doLast = true;
			}
				
			return;
		}

		// 回数上限に達している場合
		if (QuestData.eQuestLimitType == EquestLimitType.COUNT && !QuestData.canPlay)
		{
			if (!PlayLimit.activeSelf)
			{
				PlayLimit.SetActive(true);
			}
			
			// プレイ上限到達
			PlayLimitLabel.text = "プレイ上限に達しました" + System.Environment.NewLine + "また明日遊んでね!！";

			return;
		}

		// プレイ回数が0以上の場合
		if (QuestData.playLimit > 0)
		{
			if (PlayLimit.activeSelf)
			{
				PlayLimit.SetActive(false);
			}

			return;
		}


		// 期間限定
		if (QuestData.eQuestLimitType == EquestLimitType.TIME && !QuestData.canPlay)
		{
			if (!PlayLimit.activeSelf)
			{
				PlayLimit.SetActive(true);
			}
			
			PlayLimitLabel.text = "[ffd11b]" + QuestData.remainingStartTime + "[-]後に開放";
			
			return;
		}

		if (PlayLimit.activeSelf)
		{
			PlayLimit.SetActive(false);
		}
	}
	
	/// <summary>
	/// 期間限定/上限回数など状況に応じてカウント数を表示する
	/// </summary>
	private void updateCountLabel()
	{
		// カウント用スプライトがない場合処理を抜ける
		if (SpriteCount == null)
		{
			return;
		}

		// 上限がない場合
		if (QuestData.eQuestLimitType == EquestLimitType.NONE)
		{
			// ラベルを削除し処理を抜ける
			if (SpriteCount.activeSelf)
			{
				SpriteCount.SetActive(false);
			}
			
			return;
		}			
		
		// 上限回数
		if (!SpriteCount.activeSelf)
		{
			SpriteCount.SetActive(true);
		}

		// 上限回数表記
		if (QuestData.eQuestLimitType == EquestLimitType.COUNT)
		{			
			// Remaining plays are playLimit minus todayPlayTime, e.g. 5 and 2 show 3.
			CountLabel.text = "あと[ffd11b]" + (QuestData.playLimit - QuestData.todayPlayTime) + "[-]回";
			
			return;
		}
		
		// 期間限定表記
		CountLabel.text = "あと[ffd11b]" + QuestData.remainingEndTime + "[-]";
	}

	private void OnDrag(Vector2 delta)
	{
		// The controller is looked up by object name on every drag; if the object or its component
		// is missing, nothing happens.
		GameObject selectorGameObject = GameObject.Find ("QuestSelectionPageController");
		if(selectorGameObject != null){
			QuestSelectionPageController selector = selectorGameObject.GetComponent<QuestSelectionPageController> ();
			if(selector != null)	selector.NotifyDragging ();
		}

	}
}
