/*
 * Shows one quest step entry in a list. Init runs lazily from Update and again after each
 * re-enable. It derives the new and cleared state, rank, stamina cost, difficulty and the
 * obtainable items from StepData, and sets the marks, background and labels from them. It then
 * rebuilds the item icons under the GetItems grid. The boss button opens the boss info popup for
 * this StepData on the scene's QuestSelectionPageController. A coroutine activates the button 0.3
 * seconds after each Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SubQuestBaseController : UIControllerBase {
    public UILabel StoryNameLabel;
    public UILabel APLabel;
    public UILabel DiffcultLabel;
    public UILabel ItemLabel;
    public UISprite BGSprite;
    public UISprite ClearSprite;
    public UISprite RankSprite;
    public UISprite NewSprite;
    public GameObject BossButton;

    /// <summary>
    /// S is value 0 and also the fallback for any unrecognised rank string.
    /// </summary>
    public enum Ranking
    {
        S = 0,
        A,
        B,
        C,
        D,
    }

    /// <summary>
    /// StoryName is not taken from StepData and must be assigned directly before Init runs.
    /// </summary>
    public string StoryName = null;
    public int AP = 0;
    public int Diffcult = 0;
    public bool Finished = false;
    public bool IsNew = false;
    public Ranking Rank = Ranking.S;
    public string RankSSpriteName;
    public string RankASpriteName;
    public string RankBSpriteName;
    public string RankCSpriteName;
    public string RankDSpriteName;
    /// <summary>
    /// Chooses the background and item label text; Free quests also mark items that are already
    /// obtained.
    /// </summary>
    public EquestType eQuestType;
    public UIGrid GetItems;
    public GameObject ItemIcon;

    public bool _init = false;
    public QuestStepDataModel StepData;

    /// <summary>
    /// Cleared and refilled from StepData on every Init.
    /// </summary>
    List<ItemIconData> _itemIcons = new List<ItemIconData>();

    private void Awake()
    {
        if(BossButton != null)
        {
            // Registered by method name, so OnBossButtonClicked must keep that exact name.
            RegistUIButton(BossButton, "OnBossButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }

    private void Update()
    {
        if (_init == false)
        {
            Init();
        }
    }

    void OnDisable()
    {
        _init = false;
    }

    public void OnBossButtonClicked()
    {
        Debug.Log("OnBossButtonClicked");

        // The page is found by GameObject name; if the object or its component is missing, the
        // click only logs.
        var questSelectObj = GameObject.Find("QuestSelectionPageController");
        if (questSelectObj != null)
        {
            var questSelectionView = questSelectObj.GetComponent<QuestSelectionPageController>();

            if (questSelectionView != null)
            {
                questSelectionView.ShowBossInfoPopup(StepData);

            }
        }
    }

    public void SetBossSpriteEnable(bool enable)
    {
        BossButton.SetActive(enable);
    }

    public IEnumerator SetBossSpriteEnableWithDelay(bool enable)
    {
        // Waits 0.3 seconds of scaled time, then activates the button and enables the first
        // UISprite on it or its children.
        yield return new WaitForSeconds(0.3f);

        BossButton.SetActive(enable);
        BossButton.GetComponentInChildren<UISprite>().enabled = true;
    }

    public void Init()
    {
        // Set first so Update does not call Init again, even if a later step throws.
        _init = true;

        _itemIcons.Clear();

        if (StepData != null)
        {
            // Status 1 is new, 2 is open but not cleared and 3 is cleared; any other value keeps
            // the previous IsNew and Finished.
            switch (StepData.stepStatus)
            {
                case 1:
                    IsNew = true;
                    Finished = false;
                    break;
                case 2:
                    IsNew = false;
                    Finished = false;
                    break;
                case 3:
                    IsNew = false;
                    Finished = true;
                    break;
            }

            // Letters A to D match in either case; anything else, including S, maps to Ranking.S.
            if (StepData.stepRank.Equals("A") || StepData.stepRank.Equals("a"))
            {
                Rank = Ranking.A;
            }
            else if (StepData.stepRank.Equals("B") || StepData.stepRank.Equals("b"))
            {
                Rank = Ranking.B;
            }
            else if (StepData.stepRank.Equals("C") || StepData.stepRank.Equals("c"))
            {
                Rank = Ranking.C;
            }
            else if (StepData.stepRank.Equals("D") || StepData.stepRank.Equals("d"))
            {
                Rank = Ranking.D;
            }
            else
            {
                Rank = Ranking.S;
            }
            
            AP = StepData.useStamina;
            Diffcult = StepData.difficulty;

            // An obtainable item counts as achieved when an obtained item has the same
            // dropItemMstId, e.g. obtainable 101 and 102 with obtained 102 marks only 102.
            foreach (var iconData in StepData.obtainableItem)
            {
                // 獲得済みアイテムか
                bool haveIt = false;
                foreach (var alreadyGetItem in StepData.obtainedItem)
                {
                    if (iconData.dropItemMstId == alreadyGetItem.dropItemMstId)
                    {
                        haveIt = true;
                        break;
                    }
                }
                _itemIcons.Add(new ItemIconData(iconData, haveIt));
            }
        }

        // When StepData is null, Finished and Rank keep their previous or inspector values.
        if (Finished)
        {
            switch (Rank)
            {
                case Ranking.S:
                    RankSprite.spriteName = RankSSpriteName;
                    break;
                case Ranking.A:
                    RankSprite.spriteName = RankASpriteName;
                    break;
                case Ranking.B:
                    RankSprite.spriteName = RankBSpriteName;
                    break;
                case Ranking.C:
                    RankSprite.spriteName = RankCSpriteName;
                    break;
                case Ranking.D:
                    RankSprite.spriteName = RankDSpriteName;
                    break;
            }

            RankSprite.enabled = true;
            ClearSprite.enabled = true;
            NewSprite.enabled = false;
        }
        else
        {
            RankSprite.enabled = false;
            ClearSprite.enabled = false;
            if (IsNew)
            {
                NewSprite.enabled = true;
            }
            else
            {
                NewSprite.enabled = false;
            }
        }

        switch (eQuestType)
        {
            case EquestType.Main:
                BGSprite.spriteName = "substory_main_bg";
                ItemLabel.text = "獲得可能アイテム";
                break;
            case EquestType.Unit:
                BGSprite.spriteName = "substory_unit_bg";
                ItemLabel.text = "獲得可能アイテム";
                break;
            case EquestType.Free:
                BGSprite.spriteName = "substory_free_bg";
                // Free quests show obtained over obtainable counts, e.g. 2/5.
                ItemLabel.text = "達成条件アイテム"+"　　　"+ StepData.obtainedItem.Length +"/"+ StepData.obtainableItem.Length;
                break;
            case EquestType.Event:
                BGSprite.spriteName = "substory_event_bg";
                ItemLabel.text = "獲得可能アイテム";
                break;
        }        

        StoryNameLabel.text = StoryName;
        APLabel.text = string.Empty + AP;
        DiffcultLabel.text = string.Empty + Diffcult;

        // Old icons are removed first so repeated Init calls do not pile up.
        GameObjectUtility.ClearChildren(GetItems.gameObject);
        foreach (var data in _itemIcons)
        {
            var obj = GameObjectUtility.AddChild(GetItems.gameObject, ItemIcon);
            var itemIcon = obj.GetComponent<ItemIconController>();

            if (eQuestType == EquestType.Free && data.IsAchieved)
            {
                // Icons are newly created each time, so isGet is only set when needed and never
                // reset.
                itemIcon.isGet = 1;
            }
            itemIcon.CategoryId = data.ItemData.itemType;
            itemIcon.ObjectId = data.ItemData.itemId;
            itemIcon.CardImg = data.ItemData.unitImg;
            itemIcon.Init();
        }

        // Lays out the newly added icons in the grid.
        GetItems.Reposition();

        // Each Init starts another delayed activation, so the boss button ends up active about 0.3
        // seconds later.
        StartCoroutine(SetBossSpriteEnableWithDelay(true));
    }

    private class ItemIconData
    {
        public RewardDataModel ItemData;
        public bool IsAchieved;

        /// <summary>
        /// isAchieved defaults to true when omitted; Init always passes it explicitly.
        /// </summary>
        public ItemIconData(RewardDataModel itemData, bool isAchieved = true)
        {
            ItemData = itemData;
            IsAchieved = isAchieved;
        }
    }
}
